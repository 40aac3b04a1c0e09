/*
 * Queues asynchronous asset requests and runs at most five at a time as coroutines, tagging each
 * loaded asset with its request's group; subclasses supply the loading itself and the cache
 * lookups. Freeing works through CachedAssetInfo: a group release or the periodic check finds
 * entries no longer needed, queues their names, and DelayRelease frees them in batches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public abstract class BaseResourceLoader : MonoBehaviour
{
    /// <summary>
    /// LoopLoadAsset starts a queued request only while fewer than this many are running.
    /// </summary>
    private const int MAX_ASSET_LOAD_COUNT = 5; // 最大同时加载的资源数量
    /// <summary>
    /// DelayRelease acts only when more names than this are queued; with two or fewer, they stay
    /// queued until more are added.
    /// </summary>
    private const int MAX_RELEASE_LIST_COUNT = 2; // 资源释放列表的最大长度
    private const int MAX_RELEASE_COUNT_PER_FRAME = 5; // 每帧释放的最大数量。

    private readonly Queue<AssetReqInfo> _assetRequestQueue = new Queue<AssetReqInfo>();
    protected List<string> _delayReleaseAssets = new List<string>();
    private int _assetLoadingCount;

    protected abstract IEnumerator DoLoadAtlasAsync(string atlasName, string groupName, Action<bool> onComplete);

    /// <summary>
    /// The loading counter is reset before onFinished runs, so loads it starts are counted; the
    /// periodic release check is scheduled after it.
    /// </summary>
    public void Init(Action onFinished)
    {
        _assetLoadingCount = 0;
        OnInit();
        onFinished?.Invoke(); // 完成就执行回调
        InvokeRepeating(nameof(DoAssetReleaseCheck), 30f, 60f);
    }

    protected virtual void OnInit() { }

    public abstract T LoadAsset<T>(string assetName, UnityEngine.Object referenceObj, string groupName, bool isPermanent) where T : UnityEngine.Object;

    public void LoadAtlasAsync(List<string> atlasNameList, string groupName, Action<bool> onComplete)
    {
        if (atlasNameList == null || atlasNameList.Count <= 0)
        {
            onComplete?.Invoke(false);
            return;
        }

        var totalLoadAssetCount = atlasNameList.Count;
        var loadCompleteCount = 0;
        var allSuccess = true;
        for (var ii = 0; ii < totalLoadAssetCount; ii++)
        {
            // Every atlas coroutine starts at once; onComplete fires once, when the count of
            // finished coroutines reaches the list length, with false if any atlas failed.
            StartCoroutine(DoLoadAtlasAsync(atlasNameList[ii], groupName, (success) =>
            {
                loadCompleteCount++;
                allSuccess &= success;
                if (loadCompleteCount >= totalLoadAssetCount)
                {
                    onComplete?.Invoke(allSuccess);
                }
            }));
        }
    }

    public void LoadAssetAsync(List<string> assetNameList, Action<Dictionary<string, UnityEngine.Object>> onFinished, string groupName, bool isPermanent = false)
    {
        // A null or empty list reports null immediately rather than an empty dictionary.
        if (assetNameList == null || assetNameList.Count <= 0)
        {
            onFinished?.Invoke(null);
            return;
        }

        var totalLoadAssetCount = assetNameList.Count;
        var loadedAssets = new Dictionary<string, UnityEngine.Object>();
        var loadCompleteCount = 0;
        for (var ii = 0; ii < totalLoadAssetCount; ii++)
        {
            var assetName = assetNameList[ii];
            LoadAssetAsync(assetName, (obj) =>
            {
                loadCompleteCount++;
                // Results are keyed by name, so a repeated name yields one entry while the
                // callback still waits for every request; a list a, b, a gives two entries after
                // three completions.
                loadedAssets[assetName] = obj;
                if (loadCompleteCount >= totalLoadAssetCount)
                {
                    onFinished?.Invoke(loadedAssets);
                }
            }, groupName, isPermanent);
        }
    }

    private void LoadAssetAsync(string assetName, Action<UnityEngine.Object> onFinished, string groupName, bool isPermanent = false)
    {
        var req = new AssetReqInfo(assetName, onFinished, false, isPermanent, groupName);
        _assetRequestQueue.Enqueue(req);
        LoopLoadAsset();
    }

    /// <summary>
    /// Starts at most one request per call. With seven requests queued at once, five start and two
    /// wait; each completion frees a slot and calls this again, starting the next.
    /// </summary>
    private void LoopLoadAsset()
    {
        if (_assetRequestQueue.Count <= 0)
            return;
        if (_assetLoadingCount >= MAX_ASSET_LOAD_COUNT)
            return;
        var req = _assetRequestQueue.Dequeue();
        _assetLoadingCount++;
        var groupName = req.GroupName;
        StartCoroutine(DoLoadAssetAsync(req, (cachedAssetInfo, success, obj) =>
        {
            // The slot is freed and the group tag applied before the caller's callback, so the
            // asset already carries the group when the callback sees it; only then does the next
            // request start.
            _assetLoadingCount--;
            if (success)
            {
                ChangeGroup(cachedAssetInfo, true, groupName);
            }
            req.CallBack?.Invoke(obj);
            LoopLoadAsset();
        }));
    }

    protected abstract IEnumerator DoLoadAssetAsync(AssetReqInfo assetReqInfo, Action<CachedAssetInfo, bool, UnityEngine.Object> onFinished);

    protected abstract CachedAssetInfo GetCachedAssetInfo(string assetName);

    protected abstract List<CachedAssetInfo> GetCachedAssetInfoListWithCondition(Func<CachedAssetInfo, bool> condition);

    protected virtual void ChangeReferenceCount(CachedAssetInfo info, int delta)
    {
        if (info == null)
        {
            return;
        }
        info.ReferenceCount += delta;
    }

    protected virtual void ChangeGroup(CachedAssetInfo info, bool addGroup, string groupName)
    {
        if (info == null)
        {
            return;
        }

        if (addGroup)
        {
            info.AddGroupName(groupName);
        }
        else
        {
            info.RemoveGroupName(groupName);
        }
    }

    public void ReleaseAssetWithGroupName(string groupName, bool delay = true)
    {
        // Each entry tagged with the group loses that tag; entries then left unused are freed now
        // or queued, depending on delay.
        var allCachedAssetInfo = GetCachedAssetInfoListWithCondition(item => item.HasCachedTheGroup(groupName));
        if (allCachedAssetInfo == null || allCachedAssetInfo.Count <= 0)
        {
            return;
        }

        var allCount = allCachedAssetInfo.Count;
        for (var ii = 0; ii < allCount; ii++)
        {
            var assetInfo = allCachedAssetInfo[ii];
            ChangeGroup(assetInfo, false, groupName);
            if (assetInfo.IsUnUse())
            {
                // 可以释放资源了。
                if (delay)
                {
                    if (!_delayReleaseAssets.Contains(assetInfo.Name))
                    {
                        _delayReleaseAssets.Add(assetInfo.Name);
                    }
                }
                else
                {
                    ReleaseAssetImmediately(assetInfo.Name);
                }
            }
        }
        DelayRelease();
    }

    private void DoAssetReleaseCheck()
    {
        LogUtil.Log("资源释放检测");
        // Queues every currently unused entry, skipping names already queued, then lets
        // DelayRelease work through them before Unity unloads unreferenced assets and a garbage
        // collection runs.
        var allCachedAssetInfo = GetCachedAssetInfoListWithCondition(item => item.IsUnUse());
        if (allCachedAssetInfo == null || allCachedAssetInfo.Count <= 0)
        {
            return;
        }

        var allCount = allCachedAssetInfo.Count;
        for (var ii = 0; ii < allCount; ii++)
        {
            var assetInfo = allCachedAssetInfo[ii];
            if (!_delayReleaseAssets.Contains(assetInfo.Name))
            {
                _delayReleaseAssets.Add(assetInfo.Name);
            }
        }
        DelayRelease();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    private void DelayRelease()
    {
        var allDelayReleaseAssetsCount = _delayReleaseAssets.Count;
        // Releases up to five names from the front, removes them, and calls itself again a second
        // later while the queue is above two. Eight names are released as 5, then 3, after which
        // the empty queue ends the chain.
        if (allDelayReleaseAssetsCount > MAX_RELEASE_LIST_COUNT)
        {
            var canDoReleaseCount = 0;
            for (int i = 0; i < MAX_RELEASE_COUNT_PER_FRAME; i++)
            {
                if (i >= allDelayReleaseAssetsCount)
                {
                    break;
                }
                if (allDelayReleaseAssetsCount > 0)
                {
                    var assetName = _delayReleaseAssets[i];
                    ReleaseAssetImmediately(assetName);
                    canDoReleaseCount++;
                }
            }
            _delayReleaseAssets.RemoveRange(0, canDoReleaseCount);
            // 一秒之内都算是每帧了
            DOVirtual.DelayedCall(1f, DelayRelease);
        }
    }

    /// <summary>
    /// A null cache lookup is ignored.
    /// </summary>
    private void ReleaseAssetImmediately(string assetName)
    {
        var cachedAssetInfo = GetCachedAssetInfo(assetName);
        cachedAssetInfo?.Release();
    }
}
