/*
 * Resolves game assets to AssetBundles and loads them, synchronously or as coroutines, keeping one
 * cache entry per bundle. OnInit must run first: it picks the shipped or the downloaded bundle
 * config, creates an entry with a load path for each bundle, then loads the dependency manifest
 * and the asset-to-bundle map through LoadAsset itself. A request turns an asset name into a
 * bundle name through that map, loads the bundle after its dependencies, and stores each loaded
 * asset in the entry's AssetDic. Reference counts, groups and permanence set on a bundle are
 * pushed to every bundle the manifest lists as its dependency.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

// AB资源加载方式
class AssetBundleLoader : BaseResourceLoader
{
    // abName与CachedABInfo的映射缓存
    private Dictionary<string, CachedABInfo> _cachedABDic = new Dictionary<string, CachedABInfo>();

    // AssetName与ABName的映射
    private Dictionary<string, string> _asset2ABDic = new Dictionary<string, string>();

    // bundle依赖文件
    private AssetBundleManifest _assetBundleManifest;

    protected override void OnInit()
    {
        var streamingAssetsABconfigPath = PathTool.ABConfigPath_WWW;
        var persistentABconfigPath = PathTool.ABConfigPath_Persistent_WWW;
        var streamAssetsStr = FileHelper.ReadStringFromFileRuntime(streamingAssetsABconfigPath);
        AllBundleInfo streamingAssetsInfo = JsonHelper.DeserializeObject<AllBundleInfo>(streamAssetsStr);

        var persistentStr = FileHelper.ReadStringFromFileRuntime(persistentABconfigPath);

        // With no downloaded config the shipped text is parsed a second time, so both infos
        // describe the same bundles.
        if (string.IsNullOrEmpty(persistentStr))
            persistentStr = streamAssetsStr;
        AllBundleInfo persistentInfo = JsonHelper.DeserializeObject<AllBundleInfo>(persistentStr);
        AllBundleInfo targetABInfo = GameManager.instance.IgnoreAssetBundleUpdate ? streamingAssetsInfo : persistentInfo;
        if (targetABInfo == null)
        {
            LogUtil.LogError($"目标路径无ABConfig文件,streamingAssetsABconfigPath = {streamingAssetsABconfigPath},persistentABconfigPath = {persistentABconfigPath}");
            return;
        } 

        foreach (var kvPair in targetABInfo.BundleInfoList)
        {
            SingleBundleInfo bundleInfo = kvPair.Value;
            var bundleName = bundleInfo.bundleName;

            // A bundle missing from the shipped config leaves streamBundleInfo null here.
            streamingAssetsInfo.BundleInfoList.TryGetValue(bundleName, out SingleBundleInfo streamBundleInfo);

            var streamBundlePath = PathTool.AssetBundlePath + "/" + bundleName;
            var persistentBundlePath = PathTool.DownloadAssetBundlePath_Save + "/" + bundleName;
            
            // A bundle whose info equals its shipped entry is read from the streaming path; any
            // other bundle is read from the download folder, and that case is logged.
            var bundleLoadPath = bundleInfo.Equals(streamBundleInfo) ? streamBundlePath : persistentBundlePath;
            LoadBundleInfo loadInfo = new LoadBundleInfo(bundleInfo, bundleLoadPath);
            if (bundleLoadPath == persistentBundlePath)
                LogUtil.Log($"属于更新资源.loadInfo = {loadInfo}");
            // An existing entry keeps its loaded bundle and state; only its load info and name are
            // replaced.
            _cachedABDic.TryGetValue(bundleName, out CachedABInfo cachedABInfo)  ;
            if (cachedABInfo != null)
            {
                cachedABInfo.LoadInfo = loadInfo;
                cachedABInfo.Name = bundleName;
            }
            else
            {
                CachedABInfo info = new CachedABInfo();
                info.LoadInfo = loadInfo;
                info.Name = bundleName;
                _cachedABDic[bundleName] = info;
            }
        }

        // The manifest loads first, while _assetBundleManifest is still null, so its own bundle
        // loads without a dependency lookup; the map bundle that follows can then resolve its
        // dependencies. Both are loaded as permanent, each under a group named after itself.
        _assetBundleManifest = this.LoadAsset<AssetBundleManifest>("AssetBundleManifest", null, "AssetBundleManifest", true); // 加载依赖资源
        var abMapTextAsset = this.LoadAsset<TextAsset>(PathTool.Asset2abMapName, null, PathTool.Asset2abMapName, true); // 加载映射表
        var abJson = abMapTextAsset.text;
        _asset2ABDic = JsonHelper.DeserializeObject<Dictionary<string, string>>(abJson);
    }

    /// <summary>
    /// atlasName is used directly as a bundle name, with no map lookup. Every asset in that bundle
    /// is loaded at once and stored under its own name, so a later request that maps to this bundle
    /// finds them cached; two assets with the same name keep the later one.
    /// </summary>
    protected override IEnumerator DoLoadAtlasAsync(string atlasName, string groupName,System.Action<bool> onComplete)
    {
        LogUtil.Log("开始加载atlas:" + atlasName);
        if (string.IsNullOrEmpty(atlasName))
        {
            onComplete?.Invoke(false);
            yield break;
        }
        yield return LoadSingleABAsync(atlasName);
        var cachedABInfo = GetCachedABInfo(atlasName);
        if(cachedABInfo == null || cachedABInfo.AB == null)
        { 
            onComplete?.Invoke(false);
            yield break;
        }
        ChangeGroup(cachedABInfo, true, groupName);
        cachedABInfo.ResetAccessTime();
        AssetBundleRequest abReq = cachedABInfo.AB.LoadAllAssetsAsync();
        yield return abReq;
        foreach (var asset in abReq.allAssets)
        {
            AssetInfo assetInfo = new AssetInfo(asset, ABAssetLoadState.Loaded, asset.name);
            cachedABInfo.AssetDic[asset.name] = assetInfo;
        }
        LogUtil.Log("成功加载atlas:" + atlasName);
        onComplete?.Invoke(true);
    }

    /// <summary>
    /// Loads the bundle and its dependency tree from file when it is not in memory, then loads the
    /// asset once and caches it in AssetDic by name. Each call refreshes the access time; a
    /// reference object, group and permanence are recorded on the bundle entry, not on the asset.
    /// Any lookup or bundle failure is logged and returns default.
    /// </summary>
    public override T LoadAsset<T>(string assetName, Object referenceObj = null, string groupName = null, bool isPermanent = false)
    { 
        // 根据assetName获取bundle名称
        var cachedInfo = GetCachedAssetInfo(assetName);
        if (cachedInfo == null)
        {
            LogUtil.LogError("加载资源失败,assetName = " + assetName);
            return default(T);
        }
        var cachedABInfo = (CachedABInfo)cachedInfo;
        if (cachedABInfo.AB == null)
        {
            cachedABInfo.AB = LoadSingleAB(cachedABInfo.Name);
            if (cachedABInfo.AB == null)
            {
                LogUtil.LogError("加载资源失败,assetName = " + assetName);
                return default(T);
            }
            cachedABInfo.LoadState = AssetLoadState.Loaded;
        }
        // The cache key is the asset name alone, so a second call with the same name returns the
        // object cached by the first.
        cachedABInfo.AssetDic.TryGetValue(assetName, out AssetInfo info);
        if (info == null)
        {
            info = new AssetInfo(cachedABInfo.AB.LoadAsset<T>(assetName), ABAssetLoadState.Loaded, assetName);
            cachedABInfo.AssetDic[assetName] = info;
        }
        cachedABInfo.ResetAccessTime();

        if (referenceObj != null)
            cachedABInfo.AddReferenceObj(referenceObj);

        if (!string.IsNullOrEmpty(groupName) && !cachedABInfo.HasCachedTheGroup(groupName))
        {
            ChangeGroup(cachedABInfo, true, groupName);
        }
        // Permanence can be set here but never cleared; a false argument leaves an earlier true in
        // place.
        cachedABInfo.IsPermanent |= isPermanent;

        return (T)info.AssetObject;
    }


    /// <summary>
    /// 加载单个ab以及依赖的ab资源
    /// </summary>
    /// <param name="abName"></param>
    /// <returns></returns>
    private AssetBundle LoadSingleAB(string abName)
    {
        var info = GetCachedABInfo(abName);
        if (info == null)
            return null;

        // An already loaded bundle ends the recursion here, so a bundle shared by several parents
        // is read from file once.
        if (info.AB != null)
        {
            return info.AB;
        }

        // Direct dependencies load before this bundle, each recursing into its own, so the whole
        // tree is in memory first.
        if(_assetBundleManifest != null)
        { 
            string[] dependences = _assetBundleManifest.GetDirectDependencies(abName);
            if (dependences.Length != 0)
            {
                LoadDependentAB(abName);
            }
        }
        info.AB = AssetBundle.LoadFromFile(info.LoadInfo.LoadUrl); // stored on the entry, so a dependency loaded here is not loaded twice
        if (info.AB != null)
            info.LoadState = AssetLoadState.Loaded;
        return info.AB;
    }

    /// <summary>
    /// 加载依赖的ab包
    /// </summary>
    /// <param name="abName"></param>
    private void LoadDependentAB(string abName)
    {
        if(_assetBundleManifest == null)
            return;

        string[] dependences = _assetBundleManifest.GetDirectDependencies(abName);
        LogUtil.Log($"资源{abName}的依赖数量为:{dependences.Length}");
        foreach (string dependency in dependences)
        {
            LogUtil.Log("资源" + abName + "的依赖有:" + dependency);
        }
        // A dependency that fails returns null and is ignored; the remaining dependencies and the
        // parent bundle still load.
        foreach (string d in dependences)
        {
            LoadSingleAB(d);
        }
    }

    protected override CachedAssetInfo GetCachedAssetInfo(string assetName)
    {
        if (_cachedABDic.TryGetValue(assetName, out CachedABInfo abInfo)) return abInfo; // the release queue holds bundle names
        // A name that is not a bundle name is mapped through _asset2ABDic; a name that is both
        // resolves to the bundle, and an unmapped one gives null after GetABName has logged it.
        string bundleName = GetABName(assetName);
        if (string.IsNullOrEmpty(bundleName))
            return null;
        return GetCachedABInfo(bundleName);
    }

    protected override List<CachedAssetInfo> GetCachedAssetInfoListWithCondition(System.Func<CachedAssetInfo, bool> condition)
    {
        List<CachedAssetInfo> ls = new List<CachedAssetInfo>();
        AOTSafe.Foreach(_cachedABDic, (item) =>
        { 
            if(condition.Invoke(item.Value))
                ls.Add(item.Value);
        });
        return ls;
    }




    private CachedABInfo GetCachedABInfo(string abName)
    {

        if (!_cachedABDic.TryGetValue(abName, out CachedABInfo info))
        { 
            LogUtil.LogError("获取bundle失败，“" + abName + "”不存在");
            return null;
        }

        return info;
    }


    private string GetABName(string assetName)
    {
        // These two names must resolve before _asset2ABDic is filled in OnInit: the manifest lives
        // in the bundle named "AssetBundles", and the map bundle carries the map's own name.
        if (assetName == "AssetBundleManifest")
        {
            return "AssetBundles";
        }
        else if (assetName == PathTool.Asset2abMapName)
        {
            return PathTool.Asset2abMapName;
        }
        _asset2ABDic.TryGetValue(assetName, out string abName);
        if (string.IsNullOrEmpty(abName))
        {
            LogUtil.LogError("获取AB名字失败,资源“" + assetName + "”在映射表" + PathTool.Asset2abMapName + "不存在" );
        }
        return abName;
    }


    #region 异步加载

    /// <summary>
    /// Coroutine form of LoadAsset: maps the asset to its bundle, waits for LoadSingleABAsync, then
    /// loads the asset asynchronously. Each path calls onFinished once; failures pass a null info
    /// and a null object.
    /// </summary>
    protected override IEnumerator DoLoadAssetAsync(AssetReqInfo assetReqInfo, System.Action<CachedAssetInfo, bool, Object> onFinished)
    {
        System.Action<Object, CachedAssetInfo, bool> handleCallback = (obj, info, success) =>
         {
             onFinished?.Invoke(info, success, obj);
         };

        string abName = GetABName(assetReqInfo.AssetName);
        if (string.IsNullOrEmpty(abName))
        {
            handleCallback(null, null, false);
            yield break;
        }

        yield return LoadSingleABAsync(abName);

        CachedABInfo cachedABInfo = GetCachedABInfo(abName);
        if(cachedABInfo == null || cachedABInfo.AB == null)
        {
            handleCallback(null, null, false);
            yield break;
        }

        cachedABInfo.AssetDic.TryGetValue(assetReqInfo.AssetName, out AssetInfo assetInfo);
        if(assetInfo == null)
        {
            // The placeholder in Loading state is added before the first yield, so another request
            // for the same asset meanwhile finds it and waits in the branch below instead of
            // loading it again.
            assetInfo = new AssetInfo(null, ABAssetLoadState.Loading, assetReqInfo.AssetName);
            cachedABInfo.AssetDic.Add(assetReqInfo.AssetName, assetInfo);
            var req = cachedABInfo.AB.LoadAssetAsync(assetReqInfo.AssetName);
            yield return req;
            if (!req.isDone || req.asset == null)
            {
                // LoadFailed is set on the object before it leaves AssetDic, so waiters already
                // holding this AssetInfo see the failure, while later requests start a fresh load.
                assetInfo.LoadState = ABAssetLoadState.LoadFailed;
                cachedABInfo.AssetDic.Remove(assetReqInfo.AssetName);
                LogUtil.LogWarning("加载资源失败,abName = " + abName + ",AssetName = " + assetReqInfo.AssetName);
                handleCallback(null, null, false);
                yield break;
            }
            assetInfo.LoadState = ABAssetLoadState.Loaded;
            assetInfo.AssetObject = req.asset;
        }
        else if(assetInfo.LoadState == ABAssetLoadState.Loading)
        {
            // Polls once per frame until the loading coroutine marks the shared entry Loaded or
            // LoadFailed.
            while (assetInfo.LoadState == ABAssetLoadState.Loading)
                yield return null;
            if(assetInfo.LoadState == ABAssetLoadState.LoadFailed)
            {
                LogUtil.LogWarning("加载资源失败,abName = " + abName + ",AssetName = " + assetReqInfo.AssetName);
                handleCallback(null, null, false);
                yield break;
            }
        }

        cachedABInfo.ResetAccessTime();
        // The walk runs only while the bundle is not yet permanent, so it happens once per bundle;
        // GetAllDependencies includes indirect dependencies.
        if (assetReqInfo.IsPermanent && !cachedABInfo.IsPermanent && _assetBundleManifest != null)
        {
            // 如果我是永驻的，我的依赖只要没加载，全部设置为永驻，减少切场景时卸载依赖带来的性能消耗
            cachedABInfo.IsPermanent = true;
            var dependencies = _assetBundleManifest.GetAllDependencies(cachedABInfo.Name);
            foreach (var dependency in dependencies)
            {
                var info = GetCachedABInfo(dependency);
                if (info != null)
                {
                    info.IsPermanent = true;
                }
            }
        }

        handleCallback(assetInfo.AssetObject, cachedABInfo, true);
    }






    /// <summary>
    /// Applies delta through the base class, then adds it straight to every bundle in the full
    /// dependency list. Example: if A depends on B and B on C, a +1 on A raises B and C by one
    /// each, besides what the base class does to A; a shared dependency sums the counts of all its
    /// parents.
    /// </summary>
    protected override void ChangeReferenceCount(CachedAssetInfo info, int delta)
    {
        base.ChangeReferenceCount(info, delta);
        if (_assetBundleManifest == null)
            return;
        var abCachedInfo = (CachedABInfo)info;
        var dependencies = _assetBundleManifest.GetAllDependencies(abCachedInfo.Name);
        foreach (var dependency in dependencies)
        {
            var depInfo = GetCachedABInfo(dependency);
            if (depInfo != null)
            {
                depInfo.ReferenceCount += delta;
            }
        }
    }

    /// <summary>
    /// Groups propagate like reference counts: the group is added to or removed from the bundle and
    /// all its direct and indirect dependencies.
    /// </summary>
    protected override void ChangeGroup(CachedAssetInfo info, bool addGroup, string groupName)
    {
        base.ChangeGroup(info, addGroup, groupName);
        if(_assetBundleManifest == null)
            return;
        var abCachedInfo = (CachedABInfo)info;
        var dependencies = _assetBundleManifest.GetAllDependencies(abCachedInfo.Name);
        foreach (var dependency in dependencies)
        {
            var depInfo = GetCachedABInfo(dependency);
            if(depInfo != null)
            {
                if (addGroup)
                    depInfo.AddGroupName(groupName);
                else
                    depInfo.RemoveGroupName(groupName);
            }
        }
    }


    /// <summary>
    /// Reports nothing back, so callers re-read the entry and check AB for null. It waits out
    /// another coroutine's load, returns early for a Loaded bundle, loads direct dependencies
    /// first, and marks the entry Loading only while its own file request runs.
    /// </summary>
    private IEnumerator LoadSingleABAsync(string abName)
    {
        if (!_cachedABDic.TryGetValue(abName, out CachedABInfo cachedInfo))
        {
            LogUtil.LogError("加载AssetBundle失败，AB“" + abName + "”不存在");
            yield break;
        }
        if (cachedInfo.LoadState == AssetLoadState.Loading)
            LogUtil.Log("bundle正在加载中，abName = " + abName);

        while (cachedInfo.LoadState == AssetLoadState.Loading)
            yield return null;

        if (_delayReleaseAssets.Contains(abName))
        {
            // 有可能bundle之前是unload的依赖项，现在又要继续用，先不卸载
            _delayReleaseAssets.Remove(abName);
            yield break;
        }

        if (cachedInfo.LoadState == AssetLoadState.Loaded) // 状态已经是加载好了的，直接返回即可
            yield break;

        if (_assetBundleManifest != null)
        {
            string[] dependences = _assetBundleManifest.GetDirectDependencies(abName);
            if (dependences.Length != 0)
            {
                yield return LoadDependentABAsync(abName);
            }
        }
        AssetBundle bundle = null;
        // Re-checked after the dependency wait: only an entry still in None starts a file request.
        if (cachedInfo.LoadState == AssetLoadState.None)
        {
            cachedInfo.LoadState = AssetLoadState.Loading;
            AssetBundleCreateRequest bundleReq = AssetBundle.LoadFromFileAsync(cachedInfo.LoadInfo.LoadUrl);
            yield return bundleReq;
            if (!bundleReq.isDone || bundleReq.assetBundle == null)
            {
                LogUtil.LogError("加载bundle失败，abName：" + abName);
                // Resetting to None lets a later call retry the file and releases any coroutine
                // waiting in the Loading loop.
                cachedInfo.LoadState = AssetLoadState.None;
                yield break;
            }
            bundle = bundleReq.assetBundle;
            cachedInfo.LoadState = AssetLoadState.Loaded;
        }

        cachedInfo.AB = bundle;
    }


    /// <summary>
    /// 加载依赖的ab包
    /// </summary>
    /// <param name="abName"></param>
    /// <returns></returns>
    private IEnumerator LoadDependentABAsync(string abName)
    {
        if(_assetBundleManifest == null)
            yield break;
        string[] dependences = _assetBundleManifest.GetDirectDependencies(abName);
        if (dependences.Length == 0)
            yield break;
        StringBuilder dependencyLog = new StringBuilder($"资源{abName}的依赖有:");
        foreach (var d in dependences)
        {
            dependencyLog.Append($"{d},");
        }
        // Each dependency coroutine finishes before the next starts, so dependencies load one at a
        // time in manifest order; a failed one does not stop the rest.
        foreach (string d in dependences)
        {
            yield return StartCoroutine(LoadSingleABAsync(d));
        }
    }


    #endregion



}
