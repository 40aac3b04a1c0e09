/*
 * Front end for resource loading. Init picks a loader component from GameManager's
 * ResourceLoadType and initializes it, then loads the permanent atlas list and after that the
 * permanent asset list; onFinished runs only once all three steps are done. The public API
 * forwards to the chosen loader, so it can be used only after Init has created it.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

[AutoCreateOnGameStart]
public class ResourceManager : SingletonBehaviour<ResourceManager>
{
    private BaseResourceLoader _resourceLoader;
    private BaseResourceLoader _forceResourceLoader;


    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(Action onFinished)
    {
        var resourceLoadType = GameManager.instance.ResourceLoadType;
        // The null check lets Init run again without adding a second loader component; the
        // loader's own Init still runs on every call.
        if (_resourceLoader == null)
        {
            switch (resourceLoadType)
            {
                case EResourceLoadType.Resources:
                    _resourceLoader = gameObject.AddComponent<ResourceLoader>();
                    break;
                case EResourceLoadType.AssetBundle:
                    _resourceLoader = gameObject.AddComponent<AssetBundleLoader>();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        _resourceLoader.Init(() =>
        {
            InitPermanentAtlas(() =>
            {
                LoadPermanentRes(onFinished);
            });
        });
    }

    private void InitPermanentAtlas(Action onComplete)
    {
        List<string> permanentAtlasList = new List<string>() {
            "common_icon_asset",
        };

        // The success flag is ignored, so startup continues even if the atlas load fails.
        LoadAtlasAsync(permanentAtlasList, "permanentAtlasList", (success) =>
        {
            onComplete?.Invoke();
        });
    }

    
    private void LoadPermanentRes(Action onComplete)
    {
        List<string> permanentList = new List<string>()
        {
            //窗口
            "Commonpanel_Controller",
        };

        // Loaded as permanent in group permanentRes; only completion matters here, so the returned
        // dictionary is not used.
        LoadAssetAsync(permanentList, (dic) =>
        {
            onComplete?.Invoke();
        },"permanentRes",isPermanent:true);
    }

    #region api

    /// <summary>
    /// 缓存文件到列表，保证uiFile都先缓存到了字典
    /// </summary>
    public  void LoadAssetAsync(List<string> assetNameList, Action<Dictionary<string, Object>> onFinished,string groupName = "",bool isPermanent = false)
    {
        _resourceLoader.LoadAssetAsync(assetNameList, onFinished, groupName, isPermanent);
    }

    public T LoadAsset<T>(string assetName, Object referenceObj = null, string groupName = "",bool isPermanent = false) where T : Object
    {
        return _resourceLoader.LoadAsset<T>(assetName, referenceObj, groupName, isPermanent);
    }

    public  void LoadAtlasAsync(List<string> atlasNameList, string groupName, Action<bool> onComplete)
    {
        _resourceLoader.LoadAtlasAsync(atlasNameList, groupName, onComplete);
    }

    public  void ReleaseAssetWithGroupName(string groupName, bool delay = true)
    {
        _resourceLoader.ReleaseAssetWithGroupName(groupName, delay);
    }
    #endregion
}
