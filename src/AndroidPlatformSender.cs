/*
 * Calls Java methods from Unity on Android, either on the current activity or on an object of a
 * named class, passing the arguments through and returning a typed result where one is asked for.
 */
using UnityEngine;

public class AndroidPlatformSender : PlatformSender
{
    public override T DefaultCallMethod<T>(string methodName, params object[] args)
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The activity is fetched anew on every call rather than cached.
        var androidJavaObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        return androidJavaObject.Call<T>(methodName, args);
    }

    public override void DefaultCallMethod(string methodName, params object[] args)
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var androidJavaObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        androidJavaObject.Call(methodName, args);
    }

    public override T CallMethod<T>(string classPath, string methodName, params object[] args)
    {
        // Builds a new instance with the class's no-argument constructor on each call; args go
        // only to the method.
        AndroidJavaObject jo = new AndroidJavaObject(classPath);
        return jo.Call<T>(methodName, args);
    }

    public override void CallMethod(string classPath, string methodName, params object[] args)
    {
        AndroidJavaObject jo = new AndroidJavaObject(classPath);
        jo.Call(methodName, args);
    }

    public override void CallStaticMethod(string classPath, string methodName, params object[] args)
    {
        // Static calls here also construct an instance first, so the class needs a public
        // no-argument constructor.
        AndroidJavaObject jo = new AndroidJavaObject(classPath);
        jo.CallStatic(methodName, args);
    }

    public override T CallStaticMethod<T>(string classPath, string methodName, params object[] args)
    {
        AndroidJavaObject jo = new AndroidJavaObject(classPath);
        return jo.CallStatic<T>(methodName, args);
    }
}
