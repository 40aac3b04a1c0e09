/*
 * Base for single-instance windows that persist across scenes. Show activates the object, takes
 * the top sorting order for WindowType from UIController and runs OnShow. Close deactivates it,
 * runs OnClose and then fires HandleClose once.
 */
using System;
using UnityEngine;

/// <summary>
/// 单例窗口
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonWindow<T> : MonoBehaviour where T : SingletonWindow<T>
{
    private static T _instance;

    public static T instance => _instance;

    public int SortingOrder { get; private set; }

    /// <summary>
    /// Defaults to Tips; a subclass changes it before Show to land in another layer.
    /// </summary>
    protected EWindowType WindowType = EWindowType.Tips;

    protected virtual void Awake()
    {
        if (_instance) //判断有没有设置过_instance，有设置过就说明这是重复创建的单例类
        {
            Debug.LogWarning("已经存在相同的单例脚本！");
            return;
        }

        _instance = this as T;

        //切换场景的时候不会被回收
        DontDestroyOnLoad(this.gameObject);
    }

    public bool IsShow()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        SortingOrder = UIController.instance.SetMaximumSortingOrder(WindowType, gameObject);

        this.OnShow();
    }

    /// <summary>
    /// 以指定的层级显示窗口
    /// </summary>
    /// <param name="sortingOrder"></param>
    public void Show(int sortingOrder)
    {
        this.gameObject.SetActive(true);
        // The SortingOrder property is left unchanged by this overload.
        this.SetSortingOrder(sortingOrder);

        this.OnShow();
    }

    public void SetSortingOrder(int sortingOrder)
    {
        Util.SetCanvasSortingOrder(gameObject, sortingOrder);
    }

    protected virtual void OnShow()
    {
    }

    public Action HandleClose;

    public void Close()
    {
        if (!_instance.gameObject.activeInHierarchy)
        {
            return;
        }
        
        this.gameObject.SetActive(false);

        this.OnClose();

        // Cleared before invoking, so a handler fires once and may register a new one without it
        // being wiped.
        var temp = HandleClose;
        HandleClose = null;
        temp?.Invoke();
    }

    protected virtual void OnClose()
    {
    }
}
