/// <summary>
/// AB相关信息
/// </summary>
public class LoadBundleInfo
{
    public SingleBundleInfo BundleInfo; // AB信息
    public string LoadUrl; // 路径类型，重新加载资源的时候需要。由于连接数量限制，全部保存还比较浪费内存，只保存路径的“类型”
    /// <summary>
    /// Stores both values as given, without checks.
    /// </summary>
    public LoadBundleInfo(SingleBundleInfo bundleInfo, string loadUrl)
    {
        BundleInfo = bundleInfo;
        LoadUrl = loadUrl;
    }

    /// <summary>
    /// Produces the bundle info's own text followed by LoadUrl.
    /// </summary>
    public override string ToString()
    {
        return BundleInfo + ",LoadUrl = " + LoadUrl;
    }
}
