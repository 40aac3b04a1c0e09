/*
 * Common fields sent with every request: user and device ids, client time, package name and app
 * version, platform, device model, and further account and tracking fields. Every request class
 * derives from it. The constructor fills the fields through InitProto, and HttpWrapper calls
 * InitProto again just before each send, so the values reflect send time, not creation time.
 */
using UnityEngine;

public class ProtoReqBase
{
    public string user_id;
    public string device_id;
    public long client_time;
    public string packagename;
    public string appversion;
    public string platform;
    public string adjust_adid;
    public string adjust_gpsadid;
    public string adjust_idfa;
    public string onsignal_playerid;
    public string country;
    public string systemversion;
    public string devicemodle;
    public string social_id;
    public string social_type;
    public string fb_name;
    public string fb_email;
    public string fb_gender;
    public int fb_age;
    public string push_id;
    public string channel;
    public string appname;
    public long timezone_offset;

    public ProtoReqBase()
    {
        InitProto();
    }

    public void InitProto()
    {
        // user_id is set only when the UserDataManager instance exists; otherwise it keeps its
        // earlier value, which is null on a new object.
        if (UserDataManager.instance != null)
        {
            user_id = UserDataManager.instance.UserData.UserId;
        }

        string tempDeviceId = MemoryHelper.GetTempDeviceId();
        // Uses the temporary device id when it is not null or empty, and otherwise falls back to
        // SystemInfo.deviceUniqueIdentifier.
        device_id = !string.IsNullOrEmpty(tempDeviceId) ? tempDeviceId : SystemInfo.deviceUniqueIdentifier;
        client_time = TimeHelper.NowTimestamp;
        packagename = GameManager.instance.PackageName;
        string version_main = FileHelper.ReadGameConfig("MainVersion");
        string version_sub = FileHelper.ReadGameConfig("SubVersion");
        string version_macro = FileHelper.ReadGameConfig("MacroVersion");
        // Joins the three config parts with dots; for example MainVersion 1, SubVersion 4 and
        // MacroVersion 2 give 1.4.2.
        appversion = version_main + "." + version_sub + "." + version_macro;
        // Any runtime platform not listed below leaves platform as an empty string.
        string platformStr = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            platformStr = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platformStr = "ios";
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            platformStr = "windows";
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            platformStr = "osx";
        }
        platform = platformStr;
        adjust_adid = "adjust_adid_test";
        adjust_gpsadid = "adjust_gpsadid_test";
        adjust_idfa = "adjust_idfa_test";
        onsignal_playerid = "onsignal_playerid_test";
        country = "CN";
        systemversion = "Android OS 6.0.1 / API-23";
        devicemodle = SystemInfo.deviceModel;
        fb_email = "fb_email_test";
        fb_name = "0";
        fb_gender = "18";
        fb_age = 1;
        push_id = "push_id";
        channel = "AS";
        timezone_offset = 28800;
    }
}
