/*
 * One AssetBundle's entry in ABconfig.json (a value of AllBundleInfo.BundleInfoList). Two entries
 * are equal when name and md5 match, which is how the loaders tell an updated bundle from the one
 * shipped in StreamingAssets. The fields are public so Newtonsoft.Json reads and writes them by
 * name.
 */

/// <summary>
/// 单个AB信息
/// </summary>
[System.Serializable]
public class SingleBundleInfo
{
    public string bundleName; // AB的名称
    public string md5; // AB文件的md5，内容改变时会变

    /// <summary>
    /// Compares name and md5 ordinally; null or any other type is never equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as SingleBundleInfo;
        if (other == null)
        {
            return false;
        }

        return string.Equals(bundleName, other.bundleName) && string.Equals(md5, other.md5);
    }

    public override int GetHashCode()
    {
        return System.HashCode.Combine(bundleName, md5);
    }

    public override string ToString()
    {
        return "bundleName = " + bundleName + ",md5 = " + md5;
    }
}
