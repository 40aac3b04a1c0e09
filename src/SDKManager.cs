/*
 * Forwards game requests to a native SDK through _platformSender, each as a named method call, and
 * turns the SDK's string replies, received by the private Callback methods, into MessageDispatcher
 * messages. Each public call checks _platformSender first. When it is null, the call answers at
 * once with the matching message or a default value, so listeners are not left waiting.
 * IsLoginedAuthentication is raised by a login reply with a "success" status and cleared by any
 * logout reply.
 */
using UnityEngine;

/// <summary>
/// 游戏SDK管理器
/// </summary>
[AutoCreateOnGameStart]
public class SDKManager : SingletonBehaviour<SDKManager>
{
    /// <summary>
    /// 是否自己做账号登陆系统(现没有使用sdk自带的账号登陆系统)
    /// </summary>
    public bool IsSelfLogin { get; private set; }

    /// <summary>
    /// 接入SDK的平台类型（0：没有连接SDK，1：安卓，2：IOS）
    /// </summary>
    public int SdkPlatform { get;  private set; }

    public bool IsLoginedAuthentication { get; private set; }

    private PlatformSender _platformSender;

    protected override void Awake()
    {
        base.Awake();

        // The Android sender is created on every platform.
        _platformSender  = new AndroidPlatformSender();
    }

    public void Login(string userId)
    {
        if (_platformSender == null)
        {
            MessageDispatcher.SendMessage(DispatcherName.SDK_CALL_BACK_LOGIN_SDK);
            return;
        }

        _platformSender.DefaultCallMethod("login", userId);
    }

    /// <summary>
    /// The reply is split on '|' with the status first. Example: "success|abc" sets
    /// IsLoginedAuthentication, while "failed" leaves it unchanged, as any other status does.
    /// </summary>
    private void LoginCallback(string result)
    {
        LogUtil.Log("接收到安卓端登陆回调消息,result = " + result);

        string[] arr = result.Split('|');
        string code = arr[0];
        if (code.Equals("success"))
        {
            IsLoginedAuthentication = true;
        }

        if (arr.Length > 1)
        {
            string token = arr[1];
        }

        // Sent whatever the status; listeners check IsLoginedAuthentication for the outcome.
        MessageDispatcher.SendMessage(DispatcherName.SDK_CALL_BACK_LOGIN_SDK);
    }

    public void Pay(string productId, string productName, string price, string flowId, string serverId, string serverName, string playerId, string playerName, string playerLevel, string vipLevel)
    {
        // The price must be an integer string: int.Parse throws on "9.99" before the sender check,
        // while the native call still receives the original string.
        int priceValue = int.Parse(price);
        if (_platformSender == null)
        {
            // Without a sender the pay listeners receive "failed" at once.
            MessageDispatcher.SendMessage(null, DispatcherName.SDK_CALL_BACK_PAY, "failed");
            return;
        }

        _platformSender.DefaultCallMethod("pay", productId, productName, price, flowId, serverId, serverName,
            playerId, playerName, playerLevel, vipLevel);
    }

    private void PayCallback(string value)
    {
        LogUtil.Log("接收到安卓端支付回调消息,value = " + value);
        
        MessageDispatcher.SendMessage(null,DispatcherName.SDK_CALL_BACK_PAY, value);
    }

    /// <summary>
    /// 判断是否有足够的额度充值
    /// </summary>
    public bool CanPay(string price)
    {
        // Without a sender the limit queries answer false or 0 rather than throwing.
        if (_platformSender == null)
        {
            return false;
        }

        return _platformSender.DefaultCallMethod<bool>("canPay", price);
    }

    /// <summary>
    /// 获取充值总额度
    /// </summary>
    public int GetMaxAmount()
    {
        if (_platformSender == null)
        {
            return 0;
        }

        return _platformSender.DefaultCallMethod<int>("getMaxAmount");
    }

    /// <summary>
    /// 获取剩余的额度
    /// </summary>
    public int GetLeftAmount()
    {
        if (_platformSender == null)
        {
            return 0;
        }

        return _platformSender.DefaultCallMethod<int>("getLeftAmount");
    }

    public void SetRole(string playerLevel, string playerName, int levelId)
    {
        // The null-conditional call does nothing when there is no sender, and no message is sent.
        _platformSender?.DefaultCallMethod("setRole", playerLevel, playerName, levelId);
    }

    public void CreateRole(string playerLevel, string playerName, int levelId)
    {
        _platformSender?.DefaultCallMethod("createRole", playerLevel, playerName, levelId);
    }


    /// <summary>
    /// 登出游戏(账号登出，此方法要结合loginOut才能生效)
    /// </summary>
    public void Logout(string playerId)
    {
        if (_platformSender == null)
        {
            MessageDispatcher.SendMessage(null,DispatcherName.SDK_CALL_BACK_LOG_OUT, null);
            return;
        }

        _platformSender.DefaultCallMethod("loginOut", playerId);
    }

    private void LogoutCallback(string value)
    {
        LogUtil.Log("接收到安卓端登出游戏回调消息,attachJson = " + value);
        
        // Cleared whatever the reply says.
        IsLoginedAuthentication = false;

        MessageDispatcher.SendMessage(null,DispatcherName.SDK_CALL_BACK_LOG_OUT, value);
    }

    /// <summary>
    /// 退出游戏（play_loader里面使用）
    /// </summary>
    public void QuitGame(string playerId = "")
    {
        LogUtil.Log("QuitGame!!!SDKManager!");
        
        if (_platformSender == null)
        {
            MessageDispatcher.SendMessage(null, DispatcherName.SDK_CALL_BACK_QUIT_GAME, null);
            return;
        }

        _platformSender.DefaultCallMethod("quitGame", playerId);
    }

    private void QuitGameCallback(string value)
    {
        LogUtil.Log("接收到安卓端退出游戏回调消息,value = " + value);

        MessageDispatcher.SendMessage(null, DispatcherName.SDK_CALL_BACK_QUIT_GAME, value);
    }

    private void OnDestroy()
    {
        // Destroying the manager sends a quitGame call with an empty player id.
        QuitGame();
    }
}
