/*
 * Gives each subclass T one static instance: the first object to run Awake claims it and survives
 * scene loads, while later ones only log a warning and keep running.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// 泛型单例
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    private static T _instance;

    public static T instance => _instance;

    protected virtual void Awake()
    {
        if (_instance) //判断有没有设置过_instance，有设置过就说明这是重复创建的单例类
        {
            Debug.LogWarning("已经存在相同的单例脚本:" + _instance.name);
            return;
        }
        
        _instance = (T)this;

        //切换场景的时候不会被回收
        DontDestroyOnLoad(this.gameObject);
    }
}
