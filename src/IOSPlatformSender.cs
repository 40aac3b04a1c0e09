/*
 * Gives PlatformSender's iOS overrides bodies that all throw NotImplementedException. Through this
 * sender, every default, instance or static native call, and the system-version query, fails at
 * run time and returns nothing.
 */
using System;

public class IOSPlatformSender : PlatformSender
{
    /// <summary>
    /// Callers that can run on iOS must catch NotImplementedException or avoid these methods.
    /// </summary>
    public override T DefaultCallMethod<T>(string methodName, params object[] args)
    {
        throw new NotImplementedException();
    }

    public override void DefaultCallMethod(string methodName, params object[] args)
    {
        throw new NotImplementedException();
    }

    public override T CallMethod<T>(string classPath, string methodName, params object[] args)
    {
        throw new NotImplementedException();
    }

    public override void CallMethod(string classPath, string methodName, params object[] args)
    {
        throw new NotImplementedException();
    }

    public override void CallStaticMethod(string classPath, string methodName, params object[] args)
    {
        throw new NotImplementedException();
    }

    public override T CallStaticMethod<T>(string classPath, string methodName, params object[] args)
    {
        throw new NotImplementedException();
    }

    public override string GetSystemVersion()
    {
        throw new NotImplementedException();
    }
}
