/*
 * Base of the native platform bridges (AndroidPlatformSender, IOSPlatformSender). The six call
 * methods reach native code either on the default target (the current activity on Android) or on
 * an object of a named class, with or without a typed result; each platform supplies them.
 */
using UnityEngine;

/// <summary>
/// 平台消息发送基类
/// </summary>
public abstract class PlatformSender
{
    #region 调用默认对象的方法

    public abstract T DefaultCallMethod<T>(string methodName, params object[] args);

    public abstract void DefaultCallMethod(string methodName, params object[] args);

    #endregion

    #region 调用指定类的方法

    public abstract T CallMethod<T>(string classPath, string methodName, params object[] args);

    public abstract void CallMethod(string classPath, string methodName, params object[] args);

    public abstract void CallStaticMethod(string classPath, string methodName, params object[] args);

    public abstract T CallStaticMethod<T>(string classPath, string methodName, params object[] args);

    #endregion

    /// <summary>
    /// 获取系统版本，默认返回引擎报告的操作系统描述
    /// </summary>
    public virtual string GetSystemVersion()
    {
        return SystemInfo.operatingSystem;
    }
}
