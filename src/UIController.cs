/*
 * The window stack every page goes through. ShowWindow loads the prefab named after the window
 * (resource group = window name), puts it full size under the root canvas, adds the UIBase
 * subclass of the same name, sorts it above the open windows of its layer and pushes it; the
 * window below loses focus or, if the new window asks for it, is hidden until the new one closes.
 * ReturnBack closes windows from the top and gives the new top its focus back; ChangeWindow
 * replaces the top window. Singleton windows are not in the stack, they only take a sorting order
 * from SetMaximumSortingOrder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 界面管理器
/// </summary>
[Controller]
public class UIController : SingletonBehaviour<UIController>
{
    /// <summary>
    /// 同一层级内，后打开的窗口比之前最上面的窗口高出的层级
    /// </summary>
    private const int SORTING_ORDER_INTERVAL = 50;

    /// <summary>
    /// 当前场景类型
    /// </summary>
    public ESceneType CurrentSceneType { get; set; } = ESceneType.Launch;

    /// <summary>
    /// 打开的窗口，最后一个在最上面
    /// </summary>
    private readonly List<UIWindow> _windowList = new List<UIWindow>();

    /// <summary>
    /// Filled on the first BlockInteract call; if no EventSystem exists at that moment it stays
    /// null and the next call tries again.
    /// </summary>
    private EventSystem _eventSystem;

    #region 打开界面

    /// <summary>
    /// 打开界面，界面加载完成并初始化后调用onComplete
    /// </summary>
    /// <param name="windowName">预制体名字，也是界面脚本的类名</param>
    /// <param name="args">传给InitData的参数，null时传空数组</param>
    /// <param name="onComplete"></param>
    public void ShowWindow(string windowName, object[] args = null, Action onComplete = null)
    {
        // A null or empty name is only logged; nothing is loaded and onComplete is not called.
        if (string.IsNullOrEmpty(windowName))
        {
            LogUtil.LogError("打开界面失败,windowName为空");
            return;
        }

        // The window record is not in _windowList until its asset has loaded, so until then
        // ReturnBack, GetCurrentUIManager and the sorting-order lookup do not count it.
        var window = new UIWindow();
        window.WindowName = windowName;
        // InitData always gets an array, empty when the caller passed null.
        window.Args = args ?? new object[0];
        window.OnLoadComplete = onComplete;
        window.LoadState = EWindowLoadState.Loading;

        // The load group is named after the window, which is the name ReleaseWindowAsset later
        // releases.
        ResourceManager.instance.LoadAssetAsync(new List<string> { windowName }, dic =>
        {
            OnWindowAssetLoaded(window, dic);
        }, windowName);
    }

    /// <summary>
    /// 关闭最上面的界面（不恢复下面的界面），再打开新界面
    /// </summary>
    public void ChangeWindow(string windowName, object[] args = null, Action onComplete = null)
    {
        // On an empty stack this only opens the new window. CloseTopWindow reactivates the windows
        // the old top had hidden, but unlike ReturnBack nothing here calls Reshow or Refocus on
        // the window below.
        if (_windowList.Count > 0)
        {
            CloseTopWindow();
        }

        ShowWindow(windowName, args, onComplete);
    }

    /// <summary>
    /// Failures (no prefab, no UIBase class of that name) are logged, nothing is pushed and
    /// onComplete is not called.
    /// </summary>
    private void OnWindowAssetLoaded(UIWindow window, Dictionary<string, UnityEngine.Object> dic)
    {
        var windowName = window.WindowName;

        GameObject prefab = null;
        // An asset that is not a GameObject counts as a missing prefab.
        if (dic != null && dic.TryGetValue(windowName, out var asset))
        {
            prefab = asset as GameObject;
        }

        if (prefab == null)
        {
            LogUtil.LogError("打开界面失败,没有找到预制体,windowName = " + windowName);
            FailLoadWindow(window);
            return;
        }

        var uiType = GetUIBaseType(windowName);
        if (uiType == null)
        {
            LogUtil.LogError("打开界面失败,没有找到界面脚本,windowName = " + windowName);
            FailLoadWindow(window);
            return;
        }

        var windowObj = CreateWindowObj(prefab, windowName);
        // The window script is added at runtime to the new instance, and the WindowType and hide
        // flags read below come from that fresh component.
        var uiBase = (UIBase)windowObj.AddComponent(uiType);

        window.WindowObj = windowObj;
        window.TargetUIBase = uiBase;
        window.WindowType = uiBase.WindowType;
        window.IsHideAllFormerWindow = uiBase.IsHideAllFormerWindow;
        window.IsHideLastOneFormerWindow = uiBase.IsHideLastOneFormerWindow;

        // 层级要在入场动画（遮黑按SortingOrder设置层级）之前设置好
        window.SortingOrder = GetMaximumSortingOrder(window.WindowType);
        // The script gets the same order that was written into the canvas, so it knows where it
        // sits.
        uiBase.SortingOrder = window.SortingOrder;
        Util.SetCanvasSortingOrder(windowObj, window.SortingOrder);

        // Must run before the Add below; otherwise the new window would be the last entry and
        // would hide itself or take its own focus away. For the same reason the sorting order
        // above is computed before the window is pushed, so it does not count itself.
        HideOrLoseFocusFormerWindows(window);

        _windowList.Add(window);
        window.LoadState = EWindowLoadState.Loaded;

        uiBase.DoAutoLoadUIObj();
        uiBase.InitData(window.Args);

        // The callback is cleared before it runs, so it can only run once.
        var onLoadComplete = window.OnLoadComplete;
        window.OnLoadComplete = null;
        onLoadComplete?.Invoke();
    }

    private void FailLoadWindow(UIWindow window)
    {
        // The window was never pushed, so resetting it and releasing its group is all there is to
        // undo.
        window.LoadState = EWindowLoadState.None;
        window.OnLoadComplete = null;
        ReleaseWindowAsset(window.WindowName);
    }

    /// <summary>
    /// 实例化界面并铺满根画布（与GameManager.LoadSplash相同）
    /// </summary>
    private GameObject CreateWindowObj(GameObject prefab, string windowName)
    {
        var windowObj = Instantiate(prefab);
        windowObj.name = windowName;

        // After parenting, scale and position are reset, and anchors 0..1 with zero offsets
        // stretch the window over the whole root canvas.
        windowObj.transform.SetParent(GameManager.instance.RootCanvas.transform);
        windowObj.transform.localScale = Vector3.one;
        windowObj.transform.localPosition = Vector3.zero;
        windowObj.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);
        windowObj.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
        windowObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        windowObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        windowObj.SetActive(true);
        return windowObj;
    }

    /// <summary>
    /// 界面脚本：Assembly-CSharp里与窗口同名的非抽象UIBase子类
    /// </summary>
    private static Type GetUIBaseType(string windowName)
    {
        // Assembly.GetType needs the full type name, so a script inside a namespace is only found
        // if windowName includes that namespace.
        var type = typeof(UIBase).Assembly.GetType(windowName);
        if (type == null || type.IsAbstract || !typeof(UIBase).IsAssignableFrom(type))
        {
            return null;
        }

        return type;
    }

    /// <summary>
    /// 新界面打开时处理之前的界面：默认最上面的界面失去焦点；新界面要求时隐藏最上面或全部界面，
    /// 并记录在新界面的HidedWindowList里，新界面关闭时再显示
    /// </summary>
    private void HideOrLoseFocusFormerWindows(UIWindow newWindow)
    {
        // With nothing open there is nothing to hide or unfocus.
        var count = _windowList.Count;
        if (count == 0)
        {
            return;
        }

        var lastWindow = _windowList[count - 1];
        if (!newWindow.IsHideAllFormerWindow && !newWindow.IsHideLastOneFormerWindow)
        {
            lastWindow.TargetUIBase.LoseFocus();
            return;
        }

        // IsHideAllFormerWindow wins over IsHideLastOneFormerWindow. Example: open [A,B,C] and
        // hide all gives hideCount 3, i runs 2,1,0, C gets HideAndLoseFocus, then B and A get
        // Hide.
        var hideCount = newWindow.IsHideAllFormerWindow ? count : 1;
        for (var i = count - 1; i >= count - hideCount; i--)
        {
            var formerWindow = _windowList[i];
            // 已经被别的界面隐藏的不再记录，否则会被提前显示出来
            if (!formerWindow.WindowObj.activeSelf)
            {
                // The top window still loses focus even though it was already hidden.
                if (formerWindow == lastWindow)
                {
                    formerWindow.TargetUIBase.LoseFocus();
                }
                continue;
            }

            if (formerWindow == lastWindow)
            {
                formerWindow.TargetUIBase.HideAndLoseFocus();
            }
            else
            {
                formerWindow.TargetUIBase.Hide();
            }

            // The object is deactivated only after its Hide or HideAndLoseFocus call.
            formerWindow.WindowObj.SetActive(false);
            newWindow.HidedWindowList.Add(formerWindow);
        }
    }

    #endregion

    #region 关闭界面

    /// <summary>
    /// 关闭最上面depth个界面，然后新的最上面的界面重新显示并获得焦点
    /// </summary>
    /// <param name="depth">关闭的界面数量，超过打开的数量时全部关闭</param>
    /// <param name="onComplete"></param>
    /// <param name="callLifeTimeMethod">是否调用新的最上面界面的Reshow等生命周期方法</param>
    public void ReturnBack(int depth = 1, Action onComplete = null, bool callLifeTimeMethod = true)
    {
        // Example: depth 5 with 3 open is cut to 3, so everything closes and no window is reshown.
        if (depth > _windowList.Count)
        {
            LogUtil.LogWarning(string.Format("ReturnBack,depth = {0},只打开了{1}个界面", depth, _windowList.Count));
            depth = _windowList.Count;
        }

        // A depth of zero or less closes nothing but still runs onComplete.
        if (depth <= 0)
        {
            onComplete?.Invoke();
            return;
        }

        // Example: 4 open, depth 2 gives newTopIndex 1, the second window from the bottom.
        var newTopIndex = _windowList.Count - depth - 1;
        var newTopWindow = newTopIndex >= 0 ? _windowList[newTopIndex] : null;
        // 在关闭之前记录，关闭时被隐藏的界面会重新显示
        var wasHidden = newTopWindow != null && !newTopWindow.WindowObj.activeSelf;

        // Each close reactivates the windows the closed one had hidden, which is why wasHidden is
        // read before this loop.
        for (var i = 0; i < depth; i++)
        {
            CloseTopWindow();
        }

        if (newTopWindow != null)
        {
            ReshowWindow(newTopWindow, wasHidden, callLifeTimeMethod);
        }

        onComplete?.Invoke();
    }

    /// <summary>
    /// 回退到指定界面：关闭它上面的所有界面。A name that is not open is logged and only onComplete
    /// runs; with the name open twice, the upper one is the target.
    /// </summary>
    public void ReturnBack(string windowName, Action onComplete = null, bool callLifeTimeMethod = true)
    {
        // The search runs from the top. A match at index i leaves the i+1 lowest windows open, so
        // the depth is Count-1-i; if the target is already on top, the depth is 0 and only
        // onComplete runs.
        for (var i = _windowList.Count - 1; i >= 0; i--)
        {
            if (_windowList[i].WindowName == windowName)
            {
                ReturnBack(_windowList.Count - 1 - i, onComplete, callLifeTimeMethod);
                return;
            }
        }

        LogUtil.LogWarning("ReturnBack失败,没有打开界面:" + windowName);
        onComplete?.Invoke();
    }

    /// <summary>
    /// 关闭最上面的界面：释放界面，显示它隐藏的界面，释放资源组
    /// </summary>
    private void CloseTopWindow()
    {
        // Needs at least one open window. ChangeWindow checks the count, and ReturnBack limits
        // depth to the count.
        var index = _windowList.Count - 1;
        var window = _windowList[index];
        // The window leaves the list before ReleaseWindowAsset runs, so that check does not find
        // the window itself and keep its group.
        _windowList.RemoveAt(index);

        window.TargetUIBase.AutoRelease();

        var hidedWindowList = window.HidedWindowList;
        for (var i = 0; i < hidedWindowList.Count; i++)
        {
            var hidedWindow = hidedWindowList[i];
            // A hidden window is only reactivated if it is still in the stack, so one that was
            // already closed stays off.
            if (_windowList.Contains(hidedWindow) && hidedWindow.WindowObj != null)
            {
                hidedWindow.WindowObj.SetActive(true);
            }
        }
        hidedWindowList.Clear();

        window.Release();
        window.LoadState = EWindowLoadState.None;

        ReleaseWindowAsset(window.WindowName);
    }

    /// <summary>
    /// 关闭后成为最上面的界面重新显示
    /// </summary>
    private void ReshowWindow(UIWindow window, bool wasHidden, bool callLifeTimeMethod)
    {
        // The window is reactivated even when callLifeTimeMethod is false; that flag only skips
        // the script calls.
        if (!window.WindowObj.activeSelf)
        {
            window.WindowObj.SetActive(true);
        }

        if (!callLifeTimeMethod)
        {
            return;
        }

        var uiBase = window.TargetUIBase;
        // Reshow always runs first, then ReshowAndRefocus if the window had been hidden, otherwise
        // Refocus.
        uiBase.Reshow();
        if (wasHidden)
        {
            uiBase.ReshowAndRefocus();
        }
        else
        {
            uiBase.Refocus();
        }
    }

    /// <summary>
    /// 释放界面的资源组，同名界面还开着时保留
    /// </summary>
    private void ReleaseWindowAsset(string windowName)
    {
        // Windows with the same name share one group, so the group is released only when the last
        // of them closes.
        for (var i = 0; i < _windowList.Count; i++)
        {
            if (_windowList[i].WindowName == windowName)
            {
                return;
            }
        }

        ResourceManager.instance.ReleaseAssetWithGroupName(windowName);
    }

    #endregion

    #region 查询

    /// <summary>
    /// 最上面界面的脚本，没有打开的界面时返回null
    /// </summary>
    public UIBase GetCurrentUIManager()
    {
        var count = _windowList.Count;
        return count > 0 ? _windowList[count - 1].TargetUIBase : null;
    }

    #endregion

    #region 层级

    /// <summary>
    /// 给obj设置比该层级所有打开的界面都高的层级，并返回这个层级（单例窗口使用，不入栈）
    /// </summary>
    public int SetMaximumSortingOrder(EWindowType windowType, GameObject obj)
    {
        // Singleton windows are not pushed, so two calls for the same layer with no stack change
        // return the same order.
        var sortingOrder = GetMaximumSortingOrder(windowType);
        Util.SetCanvasSortingOrder(obj, sortingOrder);
        return sortingOrder;
    }

    /// <summary>
    /// 该层级没有打开的界面时是层级的基数（如Popup为2000），否则是最高的层级加SORTING_ORDER_INTERVAL
    /// </summary>
    private int GetMaximumSortingOrder(EWindowType windowType)
    {
        // The enum value is the layer's base. Example: Popup windows at 2000 and 2050 give 2100.
        // Once any window of the layer is found, the base no longer acts as a floor.
        var sortingOrder = (int)windowType;
        var hasWindow = false;
        for (var i = 0; i < _windowList.Count; i++)
        {
            var window = _windowList[i];
            if (window.WindowType != windowType)
            {
                continue;
            }

            if (!hasWindow || window.SortingOrder + SORTING_ORDER_INTERVAL > sortingOrder)
            {
                sortingOrder = window.SortingOrder + SORTING_ORDER_INTERVAL;
                hasWindow = true;
            }
        }

        return sortingOrder;
    }

    #endregion

    #region 交互

    /// <summary>
    /// 阻止或恢复点击：关闭或打开EventSystem
    /// </summary>
    public void BlockInteract(bool isBlock)
    {
        // 关闭后EventSystem.current会变成空，所以要保存引用
        if (_eventSystem == null)
        {
            _eventSystem = EventSystem.current;
        }

        // With no EventSystem found, blocking does nothing.
        if (_eventSystem != null)
        {
            _eventSystem.enabled = !isBlock;
        }
    }

    #endregion
}
