/*
 * Describes one screen window instance for the UI framework. It holds the window's GameObject and
 * UI script, its layer and sorting order, its load state and completion callback, and flags for
 * hiding or destroying earlier windows. The constructor numbers each instance and creates the list
 * of windows it hid. Release destroys the GameObject and drops the callback, the arguments and the
 * UI script reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * 界面基类
 */

public class UIWindow
{
    public string WindowName;
    public GameObject WindowObj;
    public UIBase TargetUIBase;
    public bool IsShowLoading;

    public bool IsHideAllFormerWindow;
    public bool IsHideLastOneFormerWindow;
    public object[] Args;
    
    /// <summary>
    /// Created empty in the constructor, so it is never null on a new window.
    /// </summary>
    public List<UIWindow> HidedWindowList;
    
    //UI窗口层级
    public EWindowType WindowType;
    //窗口深度
    public int SortingOrder;
    
    //窗的加载状态
    public EWindowLoadState LoadState;
    
    //加载完成执行的方法
    public Action OnLoadComplete;

    public bool IsDestroyLastOneFormerWindow;
    public bool IsDestroyAllFormerWindow;

    public EAutoPopupWindow AutoPopupWindow;
    
    //如果已经打开界面,直接返回上一个界面
    public bool BackToDuplicatedWindow;

    public bool ForceNotShowShade;
    
    public float ShadeAlpha = 216.75f;
    
    //给每个界面实例分配一个序号,以防相同的窗口打开多个
    private static int _index;
    public int WindowIndex { get; private set; }
    public UIWindow()
    {
        WindowIndex = ++_index;
        HidedWindowList = new List<UIWindow>();
    }
    
    //释放资源
    public void Release()
    {
        UnityEngine.Object.Destroy(WindowObj);
        OnLoadComplete = null;
        Args = null;
        TargetUIBase = null;
    }
}
