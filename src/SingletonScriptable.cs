/*
 * Creates one ScriptableObject per T on first access through instance or Init, calling AfterCreate
 * right after creation. Init only forces that creation early, and subclasses must implement
 * OnDestroy.
 */
using UnityEngine;

/// <summary>
/// 单例实现 ScriptableObject 继承此类，实现之后是单例的
/// </summary>
public abstract class SingletonScriptable<T> : ScriptableObject where T : SingletonScriptable<T>
{
    private static T _instance;

    public static T instance
    {
        get
        {
            // Unity's null comparison also matches a destroyed instance, which is then recreated.
            if (_instance == null)
            {
                _instance = CreateInstance<T>();

                _instance.AfterCreate();
            }

            return _instance;
        }
    }

    public static void Init()
    {
        if (_instance == null)
        {
            _instance = CreateInstance<T>();

            _instance.AfterCreate();
        }
    }

    protected virtual void AfterCreate()
    {
    }

    /// <summary>
    /// 物体销毁时调用的事件
    /// </summary>
    protected abstract void OnDestroy();
}
