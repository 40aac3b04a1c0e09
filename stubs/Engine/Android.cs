/*
 * Unity engine stand-in: AndroidJavaClass and AndroidJavaObject, with a device stand-in behind
 * them. The currentActivity of com.unity3d.player.UnityPlayer answers the platform SDK's calls as
 * the phone's Java side would, by sending to the SDKManager object by method name: billing answers
 * unpaid, sign-in accepts. Other classes' calls return their type's default.
 */
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args) { _className = className; }

        public void Call(string methodName, params object[] args) => Call<object>(methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            if (_className != "currentActivity") return default;
            switch (methodName)
            {
                case "login":
                    Answer("LoginCallback", "success|token");
                    break;
                case "pay":
                    Answer("PayCallback", "failed");
                    break;
                case "loginOut":
                    Answer("LogoutCallback", "success");
                    break;
                case "quitGame":
                    Answer("QuitGameCallback", "success");
                    break;
            }
            return default;
        }

        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;

        public T GetStatic<T>(string fieldName)
        {
            if (_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("currentActivity");
            return default;
        }

        /// <summary>UnitySendMessage: a message to a named object's method with one string.</summary>
        private static void Answer(string method, string value)
        {
            var target = GameObject.Find("SDKManager");
            if (target != null) target.SendMessage(method, value);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
