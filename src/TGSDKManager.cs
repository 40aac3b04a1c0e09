/*
 * Wraps the TGSDK ad SDK. Init initialises it, registers callbacks that mostly log, and preloads
 * ads every 60 seconds. PlayAds stores the caller's three actions in fields that the show, failure
 * and close callbacks invoke. Because the fields hold only the latest PlayAds handlers,
 * overlapping ad requests share them, and Init must run before PlayAds for the callbacks to reach
 * them.
 */
using System;
using Together;
using UnityEngine;

/// <summary>
/// 天果广告SDK功能管理类
/// </summary>
[AutoCreateOnGameStart]
public class TGSDKManager : SingletonBehaviour<TGSDKManager>
{
    /// <summary>
    /// Never cleared after firing, so a later SDK event without a new PlayAds reuses them.
    /// </summary>
    private Action _handlePlayAdsSccuess;
    private Action _handlePlayAdsFailed;
    private Action _handlePlayAdsClosed;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        TGSDK.Initialize("YOUR_TGSDK_APP_ID");
        
        TGSDK.PreloadAdSuccessCallback = (ret) =>
        {
            LogUtil.Log("广告配置数据获取成功!!!");
        };
        
        TGSDK.PreloadAdFailedCallback = (error) =>
        {
            LogUtil.Log("广告配置数据获取失败!!!");
        };
        
        TGSDK.AwardVideoLoadedCallback = (ret) =>
        {
            LogUtil.Log("奖励视频广告已经准备好!!!");
        };
        
        TGSDK.InterstitialVideoLoadedCallback = (ret) =>
        {
            LogUtil.Log("插屏视频广告已经准备好!!!");
        };
        
        TGSDK.InterstitialLoadedCallback = (ret) =>
        {
            LogUtil.Log("静态插屏广告已经准备好!!!");
        };
        
        TGSDK.AdShowSuccessCallback = (scene, name) =>
        {
            LogUtil.Log("广告成功开始播放回调!!!");
            _handlePlayAdsSccuess?.Invoke();
        };
        
        TGSDK.AdShowFailedCallback = (scene, name, error) =>
        {
            LogUtil.Log("广告成功开始播放回调!!!");
            
            _handlePlayAdsFailed?.Invoke();
        };
        
        TGSDK.AdCloseCallback = (scene, name, award) =>
        {
            LogUtil.Log("广告关闭回调，是否奖励则在第三个参数award中!!!");
            
            _handlePlayAdsClosed?.Invoke();
        };
        
        TGSDK.AdClickCallback = (scene, name) =>
        {
            LogUtil.Log("广告被用户点击的回调!!!");
        };

        // Runs PreloadAd at once and then every 60 seconds; each Init call starts another
        // repetition.
        InvokeRepeating("PreloadAd", 0, 60);
    }

    public void PreloadAd()
    {
        TGSDK.PreloadAd();
    }

    /// <summary>
    /// 播放广告
    /// </summary>
    /// <param name="sceneId"></param>
    public void PlayAds(string sceneId, Action onSuccess = null, Action onFailed = null, Action onClosed = null)
    {
        LogUtil.Log("PlayAds," + sceneId);

        if (TGSDK.CouldShowAd(sceneId))
        {
            LogUtil.Log("CouldShowAd," + sceneId);
            
            _handlePlayAdsSccuess = onSuccess;
            _handlePlayAdsFailed = onFailed;
            _handlePlayAdsClosed = onClosed;

            TGSDK.ShowAd(sceneId);
        }
        else
        {
            // When no ad can be shown, onFailed runs synchronously, onClosed is not called, and
            // the stored handlers keep their previous values.
            onFailed?.Invoke();
        }
    }

}
