/*
 * Unity engine stand-in: UnityWebRequest doing the real request. A file:// URL reads the file, and
 * http:// goes through HttpClient on a worker thread, so a request completes on its own even while
 * the main thread polls isDone (FileHelper.LoadFileRuntime does).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        private static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private volatile bool _isDone;

        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone => _isDone;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// Only 0 or 1 in this stub, where Unity reports the fraction of the response body received
        /// so far.
        /// </summary>
        public float downloadProgress => _isDone ? 1f : 0f;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) ReadFile();
            else Task.Run(SendHttpAsync);
            return new UnityWebRequestAsyncOperation(this);
        }

        private void ReadFile()
        {
            var path = new Uri(url).LocalPath;
            if (File.Exists(path)) Complete(File.ReadAllBytes(path), 0, Result.Success, null);
            else Complete(new byte[0], 0, Result.ConnectionError, "Cannot connect to destination host");
        }

        private async Task SendHttpAsync()
        {
            using var cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (_headers.TryGetValue("Content-Type", out var type)) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in _headers)
                {
                    if (h.Key != "Content-Type") message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await _client.SendAsync(message, cancel.Token).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                var code = (int)response.StatusCode;
                if (code >= 400) Complete(body, code, Result.ProtocolError, $"HTTP/1.1 {code} {response.ReasonPhrase}");
                else Complete(body, code, Result.Success, null);
            }
            catch (OperationCanceledException)
            {
                Complete(new byte[0], 0, Result.ConnectionError, "Request timeout");
            }
            catch (Exception)
            {
                Complete(new byte[0], 0, Result.ConnectionError, "Cannot connect to destination host");
            }
        }

        private void Complete(byte[] data, long code, Result outcome, string message)
        {
            downloadHandler?.Receive(data);
            responseCode = code;
            result = outcome;
            error = message;
            _isDone = true;
        }

        /// <summary>
        /// Does nothing in this stub, where Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone => webRequest.isDone;
    }

    public abstract class DownloadHandler : IDisposable
    {
        private byte[] _data = new byte[0];
        public byte[] data => _data;
        public string text => Encoding.UTF8.GetString(_data);
        internal virtual void Receive(byte[] bytes) => _data = bytes;
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
