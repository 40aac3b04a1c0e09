/*
 * Sends game requests to the server as HTTP POSTs and hands the replies back on the main loop.
 * HttpRequest builds an HttpRequestMsg and either queues it or sends it at once. LoopRequest sends
 * queued messages one at a time in order and resends the head until it succeeds, and DoRequest
 * waits 5 s before any repeat. DoRequest refreshes the common fields, finds the URL by proto id,
 * posts gzip-compressed JSON, and turns a 200 reply into an entry in _responseQueue. Update then
 * passes one response per frame to the callback registered for its proto id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One outgoing call. Data is the request body, ResponseType is the type the reply is deserialized
/// into, and State is read by LoopRequest to choose between dequeue and resend.
/// </summary>
public class HttpRequestMsg
{
    public string ProtoId;
    public object Data;
    public Type ResponseType;
    public EHttpRequestState State;
    public bool IsShowLoading;

    private static int _commonIndex;
    /// <summary>
    /// Taken from a counter shared by all instances, so the first message gets 1 and each new one
    /// is one higher; DoRequest compares it to detect a resend of the same message.
    /// </summary>
    public int Index { get; }
    public HttpRequestMsg()
    {
        Index = ++_commonIndex;
    }
}

public class HttpResponseMsg
{
    public string ProtoId;
    public EHttpResultCode Code;
    public object Data;
}

[AutoCreateOnGameStart]
public class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    public const string PROTO_ID_ROUTER = "GetRouter";
    
    /// <summary>
    /// Maps proto id to URL; it holds only the router entry until SetProtoId2UrlDic swaps in a full
    /// map.
    /// </summary>
    private Dictionary<string, string> _protoId2UrlDic = new Dictionary<string, string>();

    private string _routerUrl;

    protected override void Awake()
    {
        base.Awake();
        
        // Kept in _routerUrl so SetProtoId2UrlDic can put the router entry back after replacing
        // the map.
        _routerUrl = FileHelper.ReadGameConfig("RouterUrl");
        
        LogUtil.Log("_routerUrl = " + _routerUrl);
        
        _protoId2UrlDic.Add(PROTO_ID_ROUTER, _routerUrl);
        
        InitHttpRequestCallbacks();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the proto id already has a callback.
    /// </summary>
    private void RegisterHttpRequestCallbacks(string protoId, HttpRequestCallback callback)
    {
        _httpRequestCallbacks.Add(protoId, callback);
    }
    
    private void InitHttpRequestCallbacks()
    {
        RegisterHttpRequestCallbacks(PROTO_ID_ROUTER, msg =>
        {
            SetProtoId2UrlDic(((Proto_GetRouterResp)msg.Data).GetProtoId2UrlDic());
            MessageDispatcher.SendMessage(DispatcherName.GET_ROUTER_CALLBACK);
        });
    }

    private bool CheckHasNetwork()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// TResp must derive from ProtoResponseBase, because DoRequest casts the deserialized reply to
    /// that type. A null req becomes a plain ProtoReqBase carrying only the common fields.
    /// </summary>
    public void HttpRequest<TResp>(string protoId, ProtoReqBase req = null, bool enQueue = true, bool isShowLoading = false)
    {
        // Blocked sends are dropped, not queued, so they do not go out after BlockSendMsg(false).
        if (_blockSendMsg)
        {
            return;
        }

        // The request is dropped when GameManager reports no network; the reachability check below
        // only logs a warning.
        if (!GameManager.instance.HasNetwork)
        {
            return;
        }

        HttpRequestMsg requestMsg = new HttpRequestMsg();
        requestMsg.ProtoId = protoId;
        
        if (req == null)
        {
            req = new ProtoReqBase();
        }
        
        requestMsg.Data = req;
        requestMsg.ResponseType = typeof(TResp);
        requestMsg.State = EHttpRequestState.None;
        requestMsg.IsShowLoading = isShowLoading;

        if (!CheckHasNetwork())
        {
            LogUtil.LogWarning("无网络连接!");
        }
        
        // Queued requests go out strictly one after another and are resent until they succeed. The
        // other path starts DoRequest at once with no completion callback, so it runs alongside
        // the queue and is never resent.
        if (enQueue)
        {
            _requestQueue.Enqueue(requestMsg);
            LoopRequest();
        }
        else
        {
            StartCoroutine(DoRequest(requestMsg));
        }
    }

    /// <summary>
    /// newRequest is true after a fresh enqueue or a dequeue, and false when resending a head that
    /// did not succeed.
    /// </summary>
    private void LoopRequest(bool newRequest = true)
    {
        // Returns when the queue is empty, or when a fresh call finds the head already started.
        // Example: the head is Requesting and a second request is enqueued; this call returns, and
        // the second request waits its turn instead of the head being sent twice.
        if (_requestQueue.Count <= 0 || (_requestQueue.Peek().State != EHttpRequestState.None && newRequest))
        {
            return;
        }

        // The head is peeked, not dequeued, so it stays queued until its reply counts as Success.
        HttpRequestMsg requestMsg = _requestQueue.Peek();
        
        StartCoroutine(DoRequest(requestMsg, () =>
        {
            // ClearQueue may have emptied the queue while this request was in flight; then nothing
            // is dequeued or resent, even when a newer request heads the queue by now.
            if (_requestQueue.Count <= 0 || _requestQueue.Peek() != requestMsg)
            {
                return;
            }
            
            // Only Success moves on to the next message. NoURL, TimeOut and Failed all resend the
            // same message, and DoRequest delays that resend by 5 s.
            if (requestMsg.State == EHttpRequestState.Success)
            {
                _requestQueue.Dequeue();
                LoopRequest();
            }
            else
            {
                LoopRequest(false);
            }
        }));
    }
    
    /// <summary>
    /// Re-runs InitProto on the body before each send, so client_time, user_id and the other common
    /// fields are current even on a resend. Data must be a ProtoReqBase, or the cast throws.
    /// </summary>
    private void FormatHttpRequestMsg(HttpRequestMsg requestMsg)
    {
        if (requestMsg == null)
        {
            return;
        }
        
        ((ProtoReqBase)requestMsg.Data).InitProto();
    }

    /// <summary>
    /// Index of the last message DoRequest started; -1 never matches, because indexes start at 1.
    /// </summary>
    private int _lastRequestIndex = -1;
    private IEnumerator DoRequest(HttpRequestMsg requestMsg, Action onComplete = null)
    {
        // A repeat of the same message waits 5 s first. If a different request starts in between,
        // the index changes and the next resend goes out without the wait.
        if (_lastRequestIndex == requestMsg.Index)
        {
            yield return new WaitForSeconds(5f);
        }
        else
        {
            _lastRequestIndex = requestMsg.Index;
        }
        
        FormatHttpRequestMsg(requestMsg);
        // A missing entry leaves url null, and the request ends as NoURL without any network call.
        _protoId2UrlDic.TryGetValue(requestMsg.ProtoId, out string url);
        if (string.IsNullOrEmpty(url))
        {
            LogUtil.LogError("http请求失败,protoId 没有对应的 Url,requestMsg.ProtoId = " + requestMsg.ProtoId);
            requestMsg.State = EHttpRequestState.NoURL;
            onComplete?.Invoke();
            yield break;
        }

        // The request JSON is logged uncompressed, then gzip-compressed into a string and sent as
        // the data field of a JSON object.
        string dataStr = JsonHelper.SerializeObject(requestMsg.Data);
        
        LogUtil.Log("ProtoId = " + requestMsg.ProtoId + ",RequestUrl = " + url + ",dataStr = " + dataStr);

        dataStr = Util.GZipCompressString(dataStr);
        
        UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
        // Timeout is in seconds; when it expires, the request reports the error that the timeout
        // branch below matches.
        request.timeout = 10;

        var pair = new { data = dataStr };
        var pairStr = JsonHelper.SerializeObject(pair);
        request.uploadHandler = new UploadHandlerRaw(Util.GetBytes(pairStr));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        // Set before the send, so a LoopRequest call during the flight sees the head as already
        // started.
        requestMsg.State = EHttpRequestState.Requesting;

        if (requestMsg.IsShowLoading)
        {
            Permanent_CircleLoading.instance.Show();
        }
        
        yield return request.SendWebRequest();

        LogUtil.Log("request.responseCode: " + request.responseCode);

        // Only status 200 counts as a reply. Its body is gzip-compressed text, which is
        // decompressed before it is deserialized into ResponseType.
        if (request.responseCode == 200)
        {
            LogUtil.Log("ProtoId = " + requestMsg.ProtoId + ",responseMsgData = " + request.downloadHandler.text);
            HttpResponseMsg responseMsg = new HttpResponseMsg();
            responseMsg.ProtoId = requestMsg.ProtoId;
            
            string respContent = Util.GZipDecompressString(request.downloadHandler.text);
            LogUtil.Log("ProtoId = " + requestMsg.ProtoId + ",responseContent = " + respContent);
            responseMsg.Data = JsonHelper.DeserializeObject(respContent, requestMsg.ResponseType);

            ProtoResponseBase resp = (ProtoResponseBase) responseMsg.Data;
            // If deserializing gave null, the code is Failed.
            if (resp != null)
            {
                // Status 0 maps to Success and any other status to OK; in both cases the request
                // itself is marked Success and is not resent.
                responseMsg.Code = resp.status == 0 ? EHttpResultCode.Success : EHttpResultCode.OK;
            }
            else
            {
                responseMsg.Code = EHttpResultCode.Failed;
            }
            
            // The reply is handled later from Update, not inside this coroutine.
            _responseQueue.Enqueue(responseMsg);
            requestMsg.State = EHttpRequestState.Success;
        }
        else if (request.isNetworkError || request.isHttpError)
        {
            LogUtil.LogError("request.error:" + request.error + ",protoId = " + requestMsg.ProtoId);    
            
            // Matched on the exact error text; any other network or HTTP error becomes Failed, and
            // in both cases a queued request is resent.
            if (request.error == "Request timeout")
            {
                requestMsg.State = EHttpRequestState.TimeOut;
                MessageDispatcher.SendMessage(null, DispatcherName.REQUEST_TIME_OUT, requestMsg);
            }
            else
            {
                requestMsg.State = EHttpRequestState.Failed;
            }
        }
        request.Dispose();

        // The router request completes one frame later than other requests.
        if (requestMsg.ProtoId == PROTO_ID_ROUTER)
        {
            yield return null;
        }

        if (requestMsg.IsShowLoading)
        {
            Permanent_CircleLoading.instance.Close();
        }

        // Runs on every outcome, so LoopRequest always gets to choose between dequeue and resend.
        onComplete?.Invoke();
    }

    /// <summary>
    /// Drops pending requests and undelivered replies; a request already in flight still completes.
    /// </summary>
    public void ClearQueue()
    {
        _requestQueue.Clear();
        _responseQueue.Clear();
    }

    private Queue<HttpRequestMsg> _requestQueue = new Queue<HttpRequestMsg>();
    private Queue<HttpResponseMsg> _responseQueue = new Queue<HttpResponseMsg>();
    private readonly Dictionary<string, HttpRequestCallback> _httpRequestCallbacks = new Dictionary<string, HttpRequestCallback>();

    private void Update()
    {
        ReceiveMsg();
    }

    private void ReceiveMsg()
    {
        // While blocked, replies stay queued and are delivered once unblocked.
        if (_blockReceiveMsg)
        {
            return;
        }
        
        // At most one reply is delivered per frame, in arrival order.
        if (_responseQueue.Count > 0)
        {
            HttpResponseMsg response = _responseQueue.Dequeue();
            if (_httpRequestCallbacks.TryGetValue(response.ProtoId, out var callback))
            {
                callback?.Invoke(response);
            }
            else
            {
                LogUtil.LogWarning("没有对应的请求回调,msg.ProtoId = " + response.ProtoId);
            }
        }
    }

    private bool _blockReceiveMsg;
    private bool _blockSendMsg;
    
    public void BlockReceiveMsg(bool isTrue)
    {
        _blockReceiveMsg = isTrue;
    }
    
    public void BlockSendMsg(bool isTrue)
    {
        _blockSendMsg = isTrue;
    }

    /// <summary>
    /// Replaces the whole map, then writes the router URL back through the indexer, which
    /// overwrites any router entry the new map had. Example: keys Login and Shop give a map of
    /// Login, Shop and GetRouter.
    /// </summary>
    private void SetProtoId2UrlDic(Dictionary<string, string> dic)
    {
        LogUtil.Log("SetProtoId2UrlDic!!!");
        _protoId2UrlDic = dic;
        _protoId2UrlDic[PROTO_ID_ROUTER] = _routerUrl;
    }

    /// <summary>
    /// Returns null for an unknown proto id.
    /// </summary>
    public string GetProtoUrl(string protoId)
    {
        _protoId2UrlDic.TryGetValue(protoId, out string url);
        return url;
    }
}
