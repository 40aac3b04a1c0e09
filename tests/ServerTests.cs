/*
 * The game's requests against the game server stand-in: the router and a routed request, then
 * HttpWrapper's rules for sending, resending, timing out, blocking and showing the loading circle.
 * The network runs on worker threads, so the tests step frames until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityStandIn;
using Xunit;

public class ServerTests : GameTest
{
    private readonly GameServer _server;
    private readonly List<HttpResponseMsg> _replies = new List<HttpResponseMsg>();

    /// <summary>
    /// Each test gets its own server on a free port, whose route table points Login at its own
    /// /login.
    /// </summary>
    public ServerTests()
    {
        var port = GameServer.FreePort();
        _server = new GameServer(port, null, new Dictionary<string, string> { ["Login"] = $"http://127.0.0.1:{port}/login" }).Start();
    }

    private static HttpWrapper Http => HttpWrapper.instance;

    /// <summary>
    /// Calls a non-public HttpWrapper instance method by name through reflection, on the singleton.
    /// </summary>
    private static object Call(string method, params object[] args) =>
        typeof(HttpWrapper).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Http, args);

    /// <summary>
    /// The wrapper's private request queue; its head holds the request in progress.
    /// </summary>
    private static Queue<HttpRequestMsg> Queued =>
        (Queue<HttpRequestMsg>)typeof(HttpWrapper).GetField("_requestQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Http);

    /// <summary>Starts the game with its router at the server stand-in and a callback for Login replies.</summary>
    private void Start(params string[] args)
    {
        // The router URL is set after StartGame, then the routes are cleared so Login has no URL
        // until the router answers; Login replies are appended to _replies.
        StartGame(args);
        typeof(HttpWrapper).GetField("_routerUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Http, _server.Url + "router");
        SetRoutes();
        Call("RegisterHttpRequestCallbacks", "Login", (HttpRequestCallback)_replies.Add);
    }

    private static void SetRoutes(params (string ProtoId, string Url)[] routes) =>
        Call("SetProtoId2UrlDic", routes.ToDictionary(r => r.ProtoId, r => r.Url));

    /// <summary>
    /// Steps frames until done holds, sleeping a millisecond each time so the network threads get
    /// to run; returns false after the given seconds, so the assert fails instead of hanging.
    /// </summary>
    private static bool StepUntil(Func<bool> done, double seconds = 5)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Player.RunFrame(1f / 60f);
            Thread.Sleep(1);
        }
        return true;
    }

    [Fact]
    public void RouterListsRoutesAndARoutedRequestReachesItsCallback()
    {
        Start();
        var routed = 0;
        MessageDispatcher.AddListener(DispatcherName.GET_ROUTER_CALLBACK, m => routed++);
        Http.HttpRequest<Proto_GetRouterResp>(HttpWrapper.PROTO_ID_ROUTER);
        // Before the router replies, Login has no URL.
        Assert.Null(Http.GetProtoUrl("Login"));
        Assert.True(StepUntil(() => routed == 1));
        Assert.Equal(_server.Url + "login", Http.GetProtoUrl("Login"));

        Http.HttpRequest<Proto_LoginResp>("Login", new Proto_LoginReq { archive = "a1" });
        Assert.True(StepUntil(() => _replies.Count == 1));
        Assert.Equal(EHttpResultCode.Success, _replies[0].Code);
        Assert.IsType<Proto_LoginResp>(_replies[0].Data);
        // Received[0] is the router request and index 1 the login, whose JSON body also carries
        // app version, package name and client time.
        var (path, json) = _server.Received[1];
        var sent = JObject.Parse(json);
        Assert.Equal("/login", path);
        Assert.Equal("a1", (string)sent["archive"]);
        Assert.Equal("1.0.0", (string)sent["appversion"]);
        Assert.Equal("com.product.ysk", (string)sent["packagename"]);
        Assert.True((long)sent["client_time"] > 0);
    }

    [Fact]
    public void QueuedRequestsGoOneAtATimeAndAFailedOneIsResentAfter5s()
    {
        Start();
        // A free port with nothing listening makes Down fail.
        var downPort = GameServer.FreePort();
        SetRoutes(("Down", $"http://127.0.0.1:{downPort}/down"), ("Login", _server.Url + "login"));
        Http.HttpRequest<ProtoResponseBase>("Down");
        Http.HttpRequest<ProtoResponseBase>("Login");
        Assert.True(StepUntil(() => Queued.Peek().State == EHttpRequestState.Failed));

        // 4.5 s of game time is under the 5 s resend delay: Down is still failed and the server
        // has received nothing, so Login was not sent past it.
        Player.RunFor(4.5f);
        Assert.Equal(EHttpRequestState.Failed, Queued.Peek().State);
        Assert.Empty(_server.Received);

        // Once something listens on the down port, Down is resent and succeeds, then Login goes
        // through.
        using var late = new GameServer(downPort).Start();
        Assert.True(StepUntil(() => _replies.Count == 1));
        Assert.Equal("/down", Assert.Single(late.Received).Path);
        Assert.Equal("/login", Assert.Single(_server.Received).Path);
    }

    [Fact]
    public void ARequestClearedInFlightLeavesTheNextQueuedOneQueued()
    {
        Start();
        SetRoutes(("Login", _server.Url + "login"));
        Http.HttpRequest<ProtoResponseBase>("Login");
        // Clearing while Login is in flight still delivers its reply, and the later Nowhere
        // request stays queued with no URL to send to.
        Http.ClearQueue();
        Http.HttpRequest<ProtoResponseBase>("Nowhere");
        Assert.True(StepUntil(() => _replies.Count == 1));
        Assert.Equal("Nowhere", Assert.Single(Queued).ProtoId);
    }

    [Fact]
    public void ProtoIdWithoutUrlEndsAsNoUrl()
    {
        Start();
        Http.HttpRequest<ProtoResponseBase>("Nowhere");
        Assert.Equal(EHttpRequestState.NoURL, Queued.Peek().State);
    }

    [Fact]
    public void TimeOutSendsRequestTimeOut()
    {
        Start();
        // Accepts connections but never answers, so the request runs into its timeout.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            SetRoutes(("Slow", $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/slow"));
            HttpRequestMsg timedOut = null;
            MessageDispatcher.AddListener(DispatcherName.REQUEST_TIME_OUT, m => timedOut = (HttpRequestMsg)m.Data);
            // Sent outside the queue; up to 15 s is allowed for the timeout to fire.
            Http.HttpRequest<ProtoResponseBase>("Slow", enQueue: false);
            Assert.True(StepUntil(() => timedOut != null, 15));
            Assert.Equal(("Slow", EHttpRequestState.TimeOut), (timedOut.ProtoId, timedOut.State));
        }
        finally
        {
            // Stopped even when an assert fails.
            silent.Stop();
        }
    }

    [Fact]
    public void BlockSendDropsRequestsAndBlockReceiveHoldsReplies()
    {
        Start();
        SetRoutes(("Login", _server.Url + "login"));
        // While sending is blocked a request is dropped, not queued.
        Http.BlockSendMsg(true);
        Http.HttpRequest<ProtoResponseBase>("Login");
        Assert.Empty(Queued);
        Http.BlockSendMsg(false);

        // With receiving blocked the request leaves the queue and reaches the server, but its
        // reply is held, then handed over within one frame of unblocking.
        Http.BlockReceiveMsg(true);
        Http.HttpRequest<ProtoResponseBase>("Login");
        Assert.True(StepUntil(() => Queued.Count == 0));
        Player.RunFor(0.5f);
        Assert.Empty(_replies);
        Http.BlockReceiveMsg(false);
        Player.RunFrame(1f / 60f);
        Assert.Single(_replies);
        Assert.Single(_server.Received);
    }

    [Fact]
    public void LoadingCircleShowsDuringARequest()
    {
        Start();
        SetRoutes(("Login", _server.Url + "login"));
        // The loading circle shows as soon as the request is made and hides once the reply is in.
        Http.HttpRequest<ProtoResponseBase>("Login", isShowLoading: true);
        Assert.True(Permanent_CircleLoading.instance.IsShow());
        Assert.True(StepUntil(() => _replies.Count == 1));
        Assert.False(Permanent_CircleLoading.instance.IsShow());
    }

    [Fact]
    public void WithoutNetworkRequestsAreDropped()
    {
        // Started with HasNetwork=false, even the router request is not queued.
        Start("HasNetwork=false");
        Http.HttpRequest<Proto_GetRouterResp>(HttpWrapper.PROTO_ID_ROUTER);
        Assert.Empty(Queued);
    }

    public override void Dispose()
    {
        // Stops the server before the base cleanup.
        _server.Stop();
        base.Dispose();
    }
}
