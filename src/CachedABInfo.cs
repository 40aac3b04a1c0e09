/*
 * Cache entry for an asset bundle and the assets taken from it; releasing it destroys those
 * assets, unloads the bundle along with its loaded objects, then resets the base state.
 */
using UnityEngine;
using System.Collections.Generic;

// 资源缓存信息
public class CachedABInfo : CachedAssetInfo
{
    public AssetBundle AB { get; set; }
    public LoadBundleInfo LoadInfo; // AB相关信息，如果获取AB出现问题，可以重新获取，所以一定要记录下相关信息
    public Dictionary<string, AssetInfo> AssetDic = new Dictionary<string, AssetInfo>(); // key-资源名，value-AssetInfo

    public override void Release()
    {
        foreach (var assetInfo in AssetDic)
        {
            Object.DestroyImmediate(assetInfo.Value.AssetObject, true);
        }

        AssetDic.Clear();

        if (AB != null)
        {
            AB.Unload(true);
        }
        else
        {
            LogUtil.LogError($"AB释放错误,{Name}已经是null!");
        }

        AB = null;
        base.Release();
    }
}
