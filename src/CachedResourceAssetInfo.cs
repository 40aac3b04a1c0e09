/*
 * Cache entry that drops its loaded object reference on release.
 */
using UnityEngine;

public class CachedResourceAssetInfo : CachedAssetInfo
{
    public Object AssetObject { get; set; } // Resources.Load出来的资源

    public override void Release()
    {
        AssetObject = null;
        base.Release();
    }
}
