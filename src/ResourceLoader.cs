/*
 * Loads assets from Unity's Resources folder for BaseResourceLoader. OnInit reads a JSON map from
 * asset name to Resources path and creates one cache entry per name, so lookups succeed only for
 * names in that map. Synchronous, asynchronous and atlas loads all fill the same cache entries:
 * they set AssetObject and LoadState, refresh the access time and join groups through ChangeGroup.
 * The overrides supply the base class with its loading coroutines and cache queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

//使用resources加载资源

class ResourceLoader : BaseResourceLoader
{
    /// <summary>
    /// Maps each asset name to its Resources-relative load path; filled from the map file in
    /// OnInit.
    /// </summary>
    private Dictionary<string, string> _assetName2pathDic = new Dictionary<string, string>();
    /// <summary>
    /// Holds one entry per mapped name, created in OnInit; later code changes the entries' contents
    /// but adds no entries.
    /// </summary>
    private Dictionary<string, CachedResourceAssetInfo> _cachedAssetDic = new Dictionary<string, CachedResourceAssetInfo>();
    protected override void OnInit()
    {
        // If the map asset is missing, Resources.Load returns null and reading .text throws.
        string txt = Resources.Load<TextAsset>(PathTool.ResourceMapName).text;
        _assetName2pathDic = JsonHelper.DeserializeObject<Dictionary<string, string>>(txt);
        foreach (var item in _assetName2pathDic)
        {
            var assetName = item.Key;
            // TryGetValue leaves cachedAssetInfo null when the name is absent, so entries that
            // already exist are kept if OnInit runs again.
            _cachedAssetDic.TryGetValue(assetName, out var cachedAssetInfo);
            if (cachedAssetInfo == null)
            {
                CachedResourceAssetInfo newCachedAssetInfo = new CachedResourceAssetInfo();
                newCachedAssetInfo.Name = assetName;
                _cachedAssetDic[assetName] = newCachedAssetInfo;
            }
        }

    }

    /// <summary>
    /// After one end-of-frame wait, loads every asset in the atlas folder and stores each one in
    /// the cache entry matching its name, marked Loaded and added to groupName. Assets without an
    /// entry are logged and skipped. success is true for any non-empty name, even if the folder
    /// yields no assets.
    /// </summary>
    protected override IEnumerator DoLoadAtlasAsync(string atlasName, string groupName, Action<bool> onComplete)
    {
        yield return new WaitForEndOfFrame();
        LogUtil.Log("开始加载atlas:" + atlasName);
        bool success = false;
        if (!string.IsNullOrEmpty(atlasName))
        {
            var spriteAssetList = Resources.LoadAll(PathTool.SpriteAssetFolderPath_Relative + atlasName);
            for (var i = 0; i < spriteAssetList.Length; i++)
            {
                var spriteAsset = spriteAssetList[i];
                var info = GetCachedAssetInfo(spriteAsset.name) as CachedResourceAssetInfo;
                if(info == null)
                {
                    LogUtil.LogError("加载图集图片失败,atlasName = " + atlasName + ",spriteName = " + spriteAsset.name);
                    continue;
                }
                
                info.AssetObject = spriteAsset;
                info.LoadState = AssetLoadState.Loaded;
                info.ResetAccessTime();
                ChangeGroup(info, true, groupName);
            }
            LogUtil.Log("成功加载atlas:" + atlasName);
            success = true;
        }
        else
        {
            LogUtil.LogWarning("加载atlas失败,atlas名字不能为空!");
        }
        onComplete?.Invoke(success);
    }

    public override T LoadAsset<T>(string assetName, Object referenceObj, string groupName, bool isPermanent)
    {
        // Synchronous path: the asset is loaded from Resources on first use and then served from
        // the cache.
        var assetInfo = GetCachedAssetInfo(assetName) as CachedResourceAssetInfo;
        if (assetInfo == null)
        {
            LogUtil.LogError("加载资源失败,assetName = " + assetName);
            return null;
        }

        if (assetInfo.AssetObject == null)
        {
            assetInfo.AssetObject = Resources.Load(GetAssetLoadPath(assetName));
            if (assetInfo.AssetObject == null)
                return null;
        }

        // The access time, referenceObj, group and permanence are recorded before the type check
        // below, so they stay applied even when it returns null.
        assetInfo.ResetAccessTime();
        if (referenceObj != null)
        {
            assetInfo.AddReferenceObj(referenceObj);
        }

        // The group is added only once per asset.
        if (!string.IsNullOrEmpty(groupName) && !assetInfo.HasCachedTheGroup(groupName))
        {
            ChangeGroup(assetInfo, true, groupName);
        }

        // The |= keeps an earlier true, so a later call passing false does not clear permanence.
        assetInfo.IsPermanent |= isPermanent;

        if (assetInfo.AssetObject is T == false)
        {
            LogUtil.LogError(string.Format("加载资源失败,assetName = {0},type = {1},T = {2}", assetName, assetInfo.AssetObject.GetType(), typeof(T)));
            return null;
        }
        else
        {
            return (T)assetInfo.AssetObject;
        }
    }

    /// <summary>
    /// Only a request that finds the entry in state None starts Resources.LoadAsync and sets
    /// Loading; other requests wait for that shared result. onFinished is called on every path,
    /// with (null, false, null) on failure.
    /// </summary>
    protected override IEnumerator DoLoadAssetAsync(AssetReqInfo assetReqInfo, Action<CachedAssetInfo, bool, Object> onFinished)
    {
        Object assetObj = null;
        CachedAssetInfo info = null;

        string assetName = assetReqInfo.AssetName;
        bool success = false;

        string assetLoadPath = GetAssetLoadPath(assetName);
        if (!string.IsNullOrEmpty(assetLoadPath))
        {
            var cachedInfo = GetCachedAssetInfo(assetName) as CachedResourceAssetInfo;
            if (cachedInfo != null)
            {
                if (cachedInfo.LoadState == AssetLoadState.None)
                {
                    cachedInfo.LoadState = AssetLoadState.Loading;
                    var request = Resources.LoadAsync(assetLoadPath);
                    yield return request;
                    if (request.isDone && request.asset != null)
                    {
                        cachedInfo.AssetObject = request.asset;
                        cachedInfo.LoadState = AssetLoadState.Loaded;
                    }
                    else
                    {
                        // Resetting to None lets a later request retry the load.
                        cachedInfo.LoadState = AssetLoadState.None;
                        LogUtil.LogError("加载资源失败，“" + assetLoadPath + "”不存在");
                    }
                }
                // For example, two coroutines ask for the same asset: the first sets Loading and
                // yields on the request, while the second skips the load and waits here frame by
                // frame until the state becomes Loaded or None.
                while (cachedInfo.LoadState == AssetLoadState.Loading)
                {
                    yield return null;
                }

                if (cachedInfo.LoadState == AssetLoadState.Loaded)
                {
                    assetObj = cachedInfo.AssetObject;
                    info = cachedInfo;
                    success = true;
                    cachedInfo.ResetAccessTime();
                }
                else
                {
                    LogUtil.LogError("加载资源失败，“" + assetLoadPath + "”不存在");
                }
            }
            else
            {
                LogUtil.LogError("加载资源失败，“" + assetLoadPath + "”不存在");
            }
        }
        onFinished?.Invoke(info, success, assetObj);
    }

    /// <summary>
    /// A null or empty name returns null without logging. An unknown name logs an error and also
    /// returns null, because TryGetValue leaves the out value null.
    /// </summary>
    protected override CachedAssetInfo GetCachedAssetInfo(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
            return null;
        CachedResourceAssetInfo cachedInfo;
        if(!_cachedAssetDic.TryGetValue(assetName,out cachedInfo))
        {
            LogUtil.LogError("获取资源失败，“" + assetName + "”不存在");
        }
        return cachedInfo;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the cache dictionary.
    /// </summary>
    protected override List<CachedAssetInfo> GetCachedAssetInfoListWithCondition(Func<CachedAssetInfo, bool> condition)
    {
        List<CachedAssetInfo> ls = new List<CachedAssetInfo>();
        AOTSafe.Foreach(_cachedAssetDic, item =>
        {
            if (condition(item.Value))
            {
                ls.Add(item.Value);
            }
        });
        return ls;
    }

    private string GetAssetLoadPath(string assetName)
    {
        // On a miss this logs a warning and returns null; DoLoadAssetAsync treats null or empty as
        // not found. LoadAsset reaches this only after a cache hit, and cache entries come from
        // the same map, so there the name is always found.
        if (!_assetName2pathDic.TryGetValue(assetName, out var path))
        {
            LogUtil.LogWarning("获取路径失败，资源“" + assetName + "”在映射表" + PathTool.ResourceMapName + "不存在");
        }
        return path;
    }
}
