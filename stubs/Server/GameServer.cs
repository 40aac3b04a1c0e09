/*
 * Game server stand-in: an HttpListener on 127.0.0.1 speaking the
 * game's wire format. A POST carries {"data": packed request JSON} and is answered 200 with the
 * packed reply JSON; packed is GZip, then Base64 with '+', '/', '=' swapped for '.', '{', '}'
 * (Util.GZipCompressString). POST /router answers the routes the server was started with as
 * {"status": 0, "router_list": [{"key": protoId, "url": url}]}; any other POST answers
 * {"status": 0}. A GET serves a file from the files folder and refuses paths outside it. Every
 * POST is kept in Received (path and request JSON) for whoever wants to see what came in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

/// <summary>
/// Start opens the listener and runs an accept loop that gives each request its own task, so
/// requests are handled concurrently; this is why Received is filled under a lock and read as a
/// copy. A POST whose body does not parse or unpack is logged and answered 400. The loop ends once
/// the listener stops, which Dispose does.
/// </summary>
public sealed class GameServer : IDisposable
{
    public const string RouterPath = "/router";

    private readonly HttpListener _listener = new HttpListener();
    private readonly string _filesFolder;
    private readonly List<KeyValuePair<string, string>> _routes;
    private readonly List<(string Path, string Json)> _received = new List<(string, string)>();

    /// <summary>Port 0 takes a free port.</summary>
    public GameServer(int port = 5180, string filesFolder = null, IEnumerable<KeyValuePair<string, string>> routes = null)
    {
        Port = port != 0 ? port : FreePort();
        _filesFolder = filesFolder != null ? Path.TrimEndingDirectorySeparator(Path.GetFullPath(filesFolder)) : null;
        _routes = (routes ?? Enumerable.Empty<KeyValuePair<string, string>>()).ToList();
        _listener.Prefixes.Add(Url);
    }

    public int Port { get; }
    public string Url => "http://127.0.0.1:" + Port + "/";
    public Action<string> Log = _ => { };

    /// <summary>The POSTs received so far, in arrival order.</summary>
    public IReadOnlyList<(string Path, string Json)> Received
    {
        get { lock (_received) return _received.ToList(); }
    }

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public GameServer Start()
    {
        _listener.Start();
        Task.Run(AcceptLoop);
        return this;
    }

    public void Stop()
    {
        if (_listener.IsListening) _listener.Stop();
        _listener.Close();
    }

    public void Dispose() => Stop();

    private async Task AcceptLoop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var path = context.Request.Url.AbsolutePath;
        try
        {
            if (context.Request.HttpMethod == "POST") Answer(context.Response, 200, Pack(Reply(path, context.Request)));
            else if (context.Request.HttpMethod == "GET") ServeFile(context.Response, Uri.UnescapeDataString(path));
            else Answer(context.Response, 405, "");
        }
        catch (Exception e)
        {
            Log(context.Request.HttpMethod + " " + path + ": bad request, " + e.Message);
            Answer(context.Response, 400, "");
        }
    }

    private string Reply(string path, HttpListenerRequest request)
    {
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        var json = Unpack(JsonNode.Parse(body)["data"].GetValue<string>());
        lock (_received) _received.Add((path, json));
        Log("POST " + path + " " + json);

        var reply = new JsonObject { ["status"] = 0 };
        if (path == RouterPath)
            reply["router_list"] = new JsonArray(_routes.Select(r => (JsonNode)new JsonObject { ["key"] = r.Key, ["url"] = r.Value }).ToArray());
        return reply.ToJsonString();
    }

    private void ServeFile(HttpListenerResponse response, string path)
    {
        var file = _filesFolder != null ? Path.GetFullPath(Path.Combine(_filesFolder, path.TrimStart('/'))) : null;
        if (file == null || !(file + Path.DirectorySeparatorChar).StartsWith(_filesFolder + Path.DirectorySeparatorChar))
        {
            Log("GET " + path + ": refused");
            Answer(response, 403, "");
        }
        else if (!File.Exists(file))
        {
            Log("GET " + path + ": not found");
            Answer(response, 404, "");
        }
        else
        {
            Log("GET " + path);
            Answer(response, 200, File.ReadAllBytes(file));
        }
    }

    private static void Answer(HttpListenerResponse response, int status, string text) => Answer(response, status, Encoding.UTF8.GetBytes(text));

    private static void Answer(HttpListenerResponse response, int status, byte[] bytes)
    {
        response.StatusCode = status;
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    /// <summary>GZip, then Base64 with '+', '/', '=' swapped for '.', '{', '}'.</summary>
    public static string Pack(string json)
    {
        var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            gzip.Write(bytes, 0, bytes.Length);
        }
        return Convert.ToBase64String(output.ToArray()).Replace('+', '.').Replace('/', '{').Replace('=', '}');
    }

    public static string Unpack(string packed)
    {
        var bytes = Convert.FromBase64String(packed.Replace('.', '+').Replace('{', '/').Replace('}', '='));
        using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
        using var reader = new StreamReader(gzip, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}
