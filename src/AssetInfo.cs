/// <summary>
/// assetBundle资源信息
/// </summary>
using UnityEngine;

public class AssetInfo
{
    public string AssetName; // 资源名
    public Object AssetObject;   // 资源
    public ABAssetLoadState LoadState; // 资源加载状态

    /// <summary>
    /// Arguments arrive as object, state, name, unlike the field order; each is stored unchanged.
    /// </summary>
    public AssetInfo(Object assetObject, ABAssetLoadState assetState, string assetName)
    {
        AssetObject = assetObject;
        LoadState = assetState;
        AssetName = assetName;
    }
}
