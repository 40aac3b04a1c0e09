/*
 * Compares a server AssetBundle version file with the locally kept one and downloads the bundles
 * whose entries differ. DoCheckUpdate fetches and parses the server file, seeds the persistent
 * copy from the packaged one when it is missing, and passes GetChangedBundleInfo's result to the
 * caller. DownloadUpdateAsync queues one request per changed bundle. LoopDownload starts
 * DoDownloadUpdate coroutines up to MAX_DOWNLOAD_THREAD_COUNT, and each finished download calls it
 * again to drain the queue. Successful downloads are recorded in _allBundleInfo, which
 * SaveDownloadConfig writes to the persistent file. SetAbServerUrl must be called first, as every
 * URL is built from _abServerUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 资源更新管理器，这里是通过检查AssetBundle的版本文件里的md5值来判断是否更新的
/// </summary>
[AutoCreateOnGameStart]
public class ResourceUpdateManager : SingletonBehaviour<ResourceUpdateManager>
{
    private string _abServerUrl;//AssetBundle下载地址
    /// <summary>
    /// Limits how many DoDownloadUpdate coroutines LoopDownload lets run at once; at 1 the queue is
    /// downloaded one bundle after another.
    /// </summary>
    private const int MAX_DOWNLOAD_THREAD_COUNT = 1;//最大下载数量

    /// <summary>
    /// Stays null until the first successful download loads it from the persistent version file, so
    /// SaveDownloadConfig writes nothing for a batch in which no bundle succeeded.
    /// </summary>
    private AllBundleInfo _allBundleInfo;//所有资源包的更新信息
    private bool _haveSaveBundleConfig = false;
    private int _downloadingCount;

    protected override void Awake()
    {
        base.Awake();
    }

    public void SetAbServerUrl(string url)
    {
        _abServerUrl = url;
    }

    /// <summary>
    /// 检测是否需要更新
    /// onFinished gets the changed bundles, or null when the check fails.
    /// </summary>
    public void CheckUpdateAsync(Action<Dictionary<string, SingleBundleInfo>> onFinished)
    {
        StartCoroutine(DoCheckUpdate(onFinished));
    }

    /// <summary>
    /// Every failure path calls onFinished with null and stops, so callers can tell a failed check
    /// (null) from an up-to-date one (an empty dictionary).
    /// </summary>
    private IEnumerator DoCheckUpdate(Action<Dictionary<string, SingleBundleInfo>> onFinished)
    {
        string abConfigUrl = _abServerUrl + "/" + PathTool.ABConfigName; //ab配置文件的URL

        UnityWebRequest request = UnityWebRequest.Get(abConfigUrl);
        request.timeout = 10;
        yield return request.SendWebRequest();

        if (request.error != null)
        {
            LogUtil.LogError("下载AssetBundle版本文件时发生错误，url:" + abConfigUrl + ",error:" + request.error);
            request.Dispose();
            onFinished?.Invoke(null);
            yield break;
        }

        string abConfigText = request.downloadHandler.text;

        request.Dispose();

        LogUtil.Log("下载AssetBundle的版本文件:" + "\n" + abConfigText);

        AllBundleInfo updateAllBundleInfo = JsonHelper.DeserializeObject<AllBundleInfo>(abConfigText);
        if (updateAllBundleInfo == null)
        {
            LogUtil.LogError("下载AssetBundle版本文件解析出来是空值！");
            onFinished?.Invoke(null);
            yield break;
        }

        // The packaged copy must exist; without it there is no baseline to seed the persistent
        // copy from.
        string localText = FileHelper.ReadStringFromFileRuntime(PathTool.ABConfigPath_WWW, false);
        if (string.IsNullOrEmpty(localText))
        {
            LogUtil.LogError(PathTool.ABConfigPath_WWW + "文件夹没有ABconfig.json文件！");
            onFinished?.Invoke(null);
            yield break;
        }

        string persistentConfigText = FileHelper.ReadStringFromFileRuntime(PathTool.ABConfigPath_Persistent_WWW);

        // First run: the persistent copy is missing, so the packaged text is written to
        // ABConfigPath_Persistent for later runs and is also used as this run's baseline.
        if (string.IsNullOrEmpty(persistentConfigText))
        {
            FileHelper.WriteStringToFile(PathTool.ABConfigPath_Persistent, localText);
            persistentConfigText = localText;
        }

        AllBundleInfo persistentAllBundleInfo = JsonHelper.DeserializeObject<AllBundleInfo>(persistentConfigText);
        if (persistentAllBundleInfo == null)
        {
            LogUtil.LogError("缓存文件夹下ABconfig.json文件格式错误！");
            onFinished?.Invoke(null);
            yield break;
        }

        LogUtil.Log("本地AssetBundle版本文件：" + "\n" + JsonHelper.SerializeObject(persistentAllBundleInfo));

        //对比前后两次资源包的版本信息，得到变化的资源包信息
        Dictionary<string, SingleBundleInfo> changedDic =
            this.GetChangedBundleInfo(updateAllBundleInfo.BundleInfoList, persistentAllBundleInfo.BundleInfoList);

        foreach (var kv in changedDic)
        {
            List<Hash128> hashList = new List<Hash128>();
            Caching.GetCachedVersions(kv.Value.bundleName, hashList);

            foreach (var hash in hashList)
            {
                LogUtil.Log($"AB:{kv.Value.bundleName},hash128:{hash}");
            }
        }
        
        LogUtil.Log($"需要更新的资源有{changedDic.Count}个，列表如下:");
        foreach (var kv in changedDic)
        {
            LogUtil.Log(kv.Value);
        }

        onFinished?.Invoke(changedDic);
    }

    /// <summary>
    /// 得到和本地两次AssetBundle的版本信息有发生变化的资源信息
    /// </summary>
    /// <param name="serverBundleInfos"></param>
    /// <param name="localBundleInfos"></param>
    /// <returns></returns>
    private Dictionary<string, SingleBundleInfo> GetChangedBundleInfo(
        Dictionary<string, SingleBundleInfo> serverBundleInfos,
        Dictionary<string, SingleBundleInfo> localBundleInfos)
    {
        // Keeps server entries that are missing locally or whose SingleBundleInfo.Equals fails;
        // bundles present only locally are ignored. Example: server {a:v2, b:v1, c:v1} and local
        // {a:v1, b:v1} give {a:v2, c:v1}. Results are keyed by bundleName, so two server entries
        // sharing a bundleName would make Add throw.
        Dictionary<string, SingleBundleInfo> changedDic = new Dictionary<string, SingleBundleInfo>();

        foreach (var kv in serverBundleInfos)
        {
            SingleBundleInfo info;
            if (localBundleInfos.TryGetValue(kv.Value.bundleName, out info))
            {
                if (!kv.Value.Equals(info))
                {
                    changedDic.Add(kv.Value.bundleName,kv.Value);
                }
            }
            else
            {
                changedDic.Add(kv.Value.bundleName,kv.Value);
            }
        }

        return changedDic;
    }

    /// <summary>
    /// 下载指定ＩＤ的ＡＳＳＥＴ　ＢＵＮＤＬＥ　文件
    /// </summary>
    /// <param name="changedDic">改变的单个资源</param>
    /// <param name="progress"></param>
    /// <param name="onFinished">s是否成功</param>
    public void DownloadUpdateAsync(Dictionary<string, SingleBundleInfo> changedDic
        , Action<float> progress
        , Action<bool> onFinished)
    {
        if (changedDic == null || changedDic.Count <= 0)
        {
            onFinished?.Invoke(true);
            return;
        }

        _haveSaveBundleConfig = false;

        // These counters are captured by every per-bundle callback below, so they are shared
        // across the batch; coroutines run on Unity's main thread, so the updates do not race.
        var totalDownloadCount = changedDic.Count;
        var downloadCompleteCount = 0;
        bool error = false;
       
        //下载变量列表
        foreach (var e in changedDic)
        {
            DownloadUpdateAsync(e.Value, delegate(bool success)
            {
                downloadCompleteCount++;
                if (!success)
                {
                    error = true;
                }

                // Failed downloads count as completed too. Example: with 3 bundles, progress is
                // 2/3 ≈ 0.667 after the second callback.
                progress?.Invoke(downloadCompleteCount / (float)totalDownloadCount);

                // Fires once, after the last bundle, and reports success only if none failed. The
                // config is saved after onFinished returns, updated only for the bundles that
                // succeeded.
                if (downloadCompleteCount >= totalDownloadCount)
                {
                    onFinished?.Invoke(!error);
                    SaveDownloadConfig(); //保存更新过的资源包信息
                }
            });
        }
    }

    /// <summary>
    /// Wraps one bundle in a queued request; LoopDownload starts it at once if a slot is free,
    /// otherwise a finishing download starts it later.
    /// </summary>
    private void DownloadUpdateAsync(SingleBundleInfo info, Action<bool> onFinished)
    {
        DownloadRequestInfo req = new DownloadRequestInfo()
        {
            Info = info,
            HandleComplete = onFinished,
        };
        _downloadRequestList.Enqueue(req);

        LoopDownload();
    }

    /// <summary>
    /// 循环下载请求
    /// </summary>
    private void LoopDownload()
    {
        if (_downloadRequestList.Count <= 0)
        {
            return;
        }

        if (_downloadingCount >= MAX_DOWNLOAD_THREAD_COUNT)
        {
            return;
        }

        var req = _downloadRequestList.Dequeue();
        StartCoroutine(DoDownloadUpdate(req));
    }

    /// <summary>
    /// Whatever the outcome, _downloadingCount is lowered, HandleComplete gets the result and
    /// LoopDownload is called, so one failed bundle never stalls the queue.
    /// </summary>
    private IEnumerator DoDownloadUpdate(DownloadRequestInfo req)
    {
        _downloadingCount++;

        var abName = req.Info.bundleName;
        var abInfo = req.Info;

        // The name comes from the server's version file, so it must resolve inside the save folder
        // before it is requested or written; a name such as "../x" is rejected.
        if (!IsPathInsideFolder(PathTool.DownloadAssetBundlePath_Save, abName))
        {
            LogUtil.LogError("AssetBundle名称无效，bundleName:" + abName);

            _downloadingCount--;
            req.HandleComplete?.Invoke(false);
            LoopDownload();
            yield break;
        }

        LogUtil.Log(string.Format("开始下载AssetBundle的信息：{0}", abInfo));

        string abUrl = _abServerUrl + "/" + abName;

        var request = UnityWebRequest.Get(abUrl);
        request.timeout = 3600;
        request.SendWebRequest();

        while (!request.isDone && string.IsNullOrEmpty(request.error))
        {
            LogUtil.Log(string.Format("abName = {0},downloadProgress = {1}", abName, request.downloadProgress));
            req.HandleProgress?.Invoke(abName, request.downloadProgress);
            yield return null;
        }

        _downloadingCount--;

        if (!string.IsNullOrEmpty(request.error))
        {
            LogUtil.LogError("下载AssetBundle失败，url:" + abUrl + ",error:" + request.error);

            request.Dispose();
            req.HandleComplete?.Invoke(false);
            LoopDownload();
            yield break;
        }

        FileHelper.CheckExistDirectory(PathTool.DownloadAssetBundlePath_Save, true);
        FileHelper.WriteBytesToFile(PathTool.DownloadAssetBundlePath_Save + "/" + abInfo.bundleName,
            request.downloadHandler.data);

        request.Dispose();

        // Loaded on first use; DoCheckUpdate seeds this file when it is missing, so running the
        // check first is what makes it present here.
        if (_allBundleInfo == null)
        {
            string persistentConfigText = FileHelper.ReadStringFromFileRuntime(PathTool.ABConfigPath_Persistent_WWW);
            _allBundleInfo = JsonHelper.DeserializeObject<AllBundleInfo>(persistentConfigText);
        }

        // Adds or replaces this bundle's entry, so the saved file moves forward only for bundles
        // that actually downloaded.
        _allBundleInfo.BundleInfoList[abInfo.bundleName] = abInfo;

        LogUtil.Log("成功下载AssetBundle，url:" + abUrl);

        req.HandleComplete?.Invoke(true);
        LoopDownload();
    }

    /// <summary>
    /// Resolves both paths and requires the target to lie strictly below the folder. Example with
    /// folder "/data/ab": "ui/main" gives "/data/ab/ui/main" and passes; "../x" gives "/data/x" and
    /// fails; "." resolves to the folder itself and fails the length test. Empty names and
    /// exceptions from GetFullPath return false.
    /// </summary>
    private static bool IsPathInsideFolder(string folder, string relativePath)
    {
        if (string.IsNullOrEmpty(relativePath))
        {
            return false;
        }

        try
        {
            // Trimming and re-adding one separator makes the prefix end in a separator, so
            // "/data/abc/x" cannot match the folder "/data/ab".
            string baseFull = Path.GetFullPath(folder + "/")
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string targetFull = Path.GetFullPath(folder + "/" + relativePath);
            return targetFull.Length > baseFull.Length
                   && targetFull.StartsWith(baseFull, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void OnDestroy()
    {
        // Saves updates not yet written, such as those of an unfinished batch; SaveDownloadConfig
        // does nothing while _allBundleInfo is null.
        if (!_haveSaveBundleConfig)
        {
            SaveDownloadConfig();
        }
    }

    private void SaveDownloadConfig()
    {
        if (_allBundleInfo != null)
        {
            var configText = JsonHelper.SerializeObject(_allBundleInfo);
            FileHelper.WriteStringToFile(PathTool.ABConfigPath_Persistent, configText);
            _haveSaveBundleConfig = true;
        }
    }

    private Queue<DownloadRequestInfo> _downloadRequestList = new Queue<DownloadRequestInfo>();
}
