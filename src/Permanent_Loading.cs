/*
 * Runs a full-screen loading window that shows a random tip icon and reports completion after a
 * fixed delay. OnShow resets LoadingComplete, cancels any pending completion, picks an icon,
 * raises the icon's canvas above the window and schedules OnLoadingComplete. That callback sets
 * LoadingComplete and fires HandleLoadingComplete. OnClose clears the flag, drops the callback and
 * cancels the timer, so a window closed early never reports completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Permanent_Loading : SingletonWindow<Permanent_Loading>, ISingletonWindow
{
    /// <summary>
    /// Cleared in OnClose, so a caller has to assign it again for each showing.
    /// </summary>
    public Action HandleLoadingComplete;

    private const float SHOW_TIME = 2f; // 演示2秒 || 加载界面时间

    public bool LoadingComplete { get; private set; }

    private GameObject _frameEffectObj;

    private readonly List<string> _iconList = new List<string>()
    {
        "bombs_and_elimination",
        "bombs_and_total_elimination",
        "full_screen_emptying",
        "make_a_big_bomb",
        "make_a_super_bomb",
        "mobile_elimination",
        "synthesize_another_bomb",
        "synthetic_cross_elimination",
        "synthetic_horizontal_and_vertical_bomb",
        "synthetic_vertical",
        "total_elimination_of_synthesis"
    };
    
    #region UI控件
    public Image Img_Bg_Light;
    public Image Img_Bg_Dark;
    public Image Img_Frame;
    public Image Img_Icon;
    #endregion

    protected override void OnShow()
    {
        //更改UI排序顺序提高Loading图层
        LogUtil.Log("Permanent_Loading--Show");
        LoadingComplete = false;
        // Cancelling first means a repeated Show restarts the two-second count instead of queuing
        // a second completion.
        CancelInvoke(nameof(OnLoadingComplete));
        RandomIcon();

        // The icon gets its own canvas two orders above the window, so it draws over the window's
        // other images.
        Util.SetCanvasSortingOrder(Img_Icon.gameObject, SortingOrder + 2, true);
        Invoke(nameof(OnLoadingComplete), SHOW_TIME);
    }

    private void RandomIcon()
    {
        int count = _iconList.Count;
        // The integer Random.Range excludes its upper bound. With the 11 names listed, index runs
        // from 0 to 10.
        int index = Random.Range(0, count);
        string iconName = _iconList[index];
        SpriteLoader.instance.LoadSprite(Img_Icon, iconName, true);
    }
    
    private void LoadBg(bool isLight)
    {
        Img_Bg_Light.gameObject.SetActive(isLight);
        Img_Bg_Dark.gameObject.SetActive(!isLight);
    }

    private void OnLoadingComplete()
    {
        LogUtil.Log("OnLoadingComplete");
        LoadingComplete = true;
        // The flag is set before the callback fires, so a handler that reads LoadingComplete sees
        // true.
        HandleLoadingComplete?.Invoke();
    }

    protected override void OnClose()
    {
        LoadingComplete = false;
        HandleLoadingComplete = null;
        CancelInvoke(nameof(OnLoadingComplete));
    }

    public void OnLoadedUIObj()
    {
        WindowType = EWindowType.Loading;
    }

    public void OnRelease()
    {
    }
    
    #region AutoSupport

    protected override void Awake()
    {
        base.Awake();
    
        Img_Bg_Light = transform.Find("Img_Bg_Light").GetComponent<Image>();
        Img_Bg_Dark = transform.Find("Img_Bg_Dark").GetComponent<Image>();
        Img_Frame = transform.Find("Top/Img_Frame").GetComponent<Image>();
        Img_Icon = transform.Find("Top/Img_Icon").GetComponent<Image>();
        OnLoadedUIObj();
    }
    
    private void OnDestroy()
    {
        OnRelease();
        
        Img_Bg_Light = null;
        Img_Bg_Dark = null;
        Img_Frame = null;
        Img_Icon = null;
    }

    #endregion
}
