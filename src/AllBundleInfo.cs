/**
 * AB信息
 */
using System.Collections.Generic;

[System.Serializable]
public class AllBundleInfo
{
    public Dictionary<string, SingleBundleInfo> BundleInfoList; // 所有AB信息，key-AB的名称，value-AB信息

    /// <summary>
    /// BundleInfoList starts as a new empty dictionary rather than null.
    /// </summary>
    public AllBundleInfo()
    {
        BundleInfoList = new Dictionary<string, SingleBundleInfo>();
    }
}
