/*
 * Callback that HttpWrapper registers per proto id and calls with the server's reply.
 */

/// <summary>
/// Http请求回调
/// </summary>
public delegate void HttpRequestCallback(HttpResponseMsg msg);
