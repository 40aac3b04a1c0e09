/*
 * The platform SDK through AndroidPlatformSender and the device stand-in: sign-in accepts,
 * billing answers unpaid, and the answers come back as SDK_CALL_BACK_* messages. An ad that the
 * ad service can't show reports a failure.
 */
using System.Collections.Generic;
using Xunit;

public class SdkTests : GameTest
{
    /// <summary>
    /// Type and data of each listened message, in the order dispatched.
    /// </summary>
    private readonly List<(string Type, object Data)> _heard = new List<(string, object)>();

    private static SDKManager Sdk => SDKManager.instance;

    private void Listen(params string[] types)
    {
        // Adds one listener per type; each listened message appends to _heard.
        foreach (var type in types) MessageDispatcher.AddListener(type, m => _heard.Add((m.Type, m.Data)));
    }

    [Fact]
    public void SignInLogsInSetsRoleLogsOutAndQuits()
    {
        StartGame();
        Listen(DispatcherName.SDK_CALL_BACK_LOGIN_SDK, DispatcherName.SDK_CALL_BACK_LOG_OUT, DispatcherName.SDK_CALL_BACK_QUIT_GAME);
        Assert.False(Sdk.IsLoginedAuthentication);
        Sdk.Login("u1");
        Assert.True(Sdk.IsLoginedAuthentication);
        Sdk.CreateRole("1", "p1", 1);
        Sdk.SetRole("2", "p1", 2);
        Sdk.Logout("u1");
        Assert.False(Sdk.IsLoginedAuthentication);
        Sdk.QuitGame("u1");
        // The role calls send none of the listened messages, so only the login, logout and quit
        // answers are heard, in that order.
        Assert.Equal(new (string, object)[]
        {
            (DispatcherName.SDK_CALL_BACK_LOGIN_SDK, null),
            (DispatcherName.SDK_CALL_BACK_LOG_OUT, "success"),
            (DispatcherName.SDK_CALL_BACK_QUIT_GAME, "success"),
        }, _heard);
    }

    [Fact]
    public void AnAdThatCannotShowReportsAFailure()
    {
        StartGame();
        // Clears TGSDK's private static _initialized flag, so the ad service can't show and
        // PlayAds takes its failure path.
        typeof(Together.TGSDK).GetField("_initialized", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        var failed = 0;
        TGSDKManager.instance.PlayAds(TGSDKSceneId.SCENE_OPEN_CHEATING, null, () => failed++);
        // The failure callback has run once by the time PlayAds returns.
        Assert.Equal(1, failed);
    }

    [Fact]
    public void BillingAnswersUnpaid()
    {
        StartGame();
        Listen(DispatcherName.SDK_CALL_BACK_PAY);
        Assert.False(Sdk.CanPay("6"));
        Assert.Equal(0, Sdk.GetMaxAmount());
        Assert.Equal(0, Sdk.GetLeftAmount());
        Sdk.Pay("p1", "Coins", "6", "f1", "s1", "Server 1", "u1", "Player", "3", "0");
        // Paying sends exactly one pay answer, "failed".
        Assert.Equal((DispatcherName.SDK_CALL_BACK_PAY, (object)"failed"), Assert.Single(_heard));
    }
}
