/*
 * Reads and writes files as raw bytes, UTF-8 text or protobuf-net records, optionally encrypting
 * the whole byte array with XXTEA under one fixed key. The text and record helpers all pass
 * through the byte read and write methods, so encryption is applied after serializing and removed
 * before parsing. Runtime reads use UnityWebRequest, polled while blocking the caller. The game
 * settings file is read that way once and cached as a string dictionary.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xxtea;
using ProtoBuf;
using UnityEngine.Networking;
using System.Collections.Generic;
using MEC;

public static class FileHelper
{
    /// <summary>
    /// The key is the 16-byte MD5 digest of a fixed string, computed once when the class is first
    /// used. Data written with encode must be read back with decode, or parsing will see
    /// ciphertext.
    /// </summary>
    private static readonly byte[] _key = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));

    /// <summary>
    /// Cache for ReadGameConfig; a count of zero means the settings file has not been loaded.
    /// </summary>
    private static Dictionary<string, string> _configDic = new Dictionary<string, string>();

    #region file operation

    /// <summary>
    /// The ref parameter lets the caller's variable receive the new array returned by the cipher.
    /// </summary>
    public static void Decode(ref byte[] bytes) {
        bytes = XXTEA.Decrypt(bytes, _key);
    }

    public static void Encode(ref byte[] bytes) {
        bytes = XXTEA.Encrypt(bytes, _key);
    }

    /// <summary>
    /// Returns whether the directory existed before the call, so it returns false even after
    /// creating it.
    /// </summary>
    public static bool CheckExistDirectory(string directoryPath, bool createIfNotExist = false) {
        var isExisting = Directory.Exists(directoryPath);
        if (!isExisting && createIfNotExist) {
            Directory.CreateDirectory(directoryPath);
        }
        return isExisting;
    }

    /// <summary>
    /// 对文件进行简单加密，防止被人直接看
    /// </summary>
    public static void WriteStringToFile(string path, string content, bool encode = false)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(content);
        WriteBytesToFile(path, bytes, encode);
    }

    public static void WriteBytesToFile(string path, byte[] bytes, bool encode = false)
    {
        if (encode) {
            Encode(ref bytes);
        }
        // OpenOrCreate does not truncate, so SetLength(0) clears the old contents; without it a
        // shorter write would leave the tail of the previous file.
        using (var fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            fileStream.SetLength(0);
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Flush();
        }
    }

    /// <summary>
    /// 写中文字符到文件
    /// </summary>
    public static void WriteStringToFileAsync(string path, string content, System.Action onComplete = null, bool encode = false)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(content);
        // The returned task is discarded, so this method returns before the write ends, and
        // onComplete is the only signal of completion.
        WriteBytesToFileAsync(path, bytes, onComplete, encode);
    }

    /// <summary>
    /// 异步写文件到磁盘
    /// </summary>
    public static async Task WriteBytesToFileAsync(string path, byte[] bytes, System.Action onComplete = null, bool encode = false)
    {
        LogUtil.Log($"异步调用头部执行，当前线程Id为：{System.Threading.Thread.CurrentThread.ManagedThreadId}");

        if(encode) {
            Encode(ref bytes);
        }

        using (var fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            fileStream.SetLength(0);
            await fileStream.WriteAsync(bytes, 0, bytes.Length);
            fileStream.Flush();
        }

        LogUtil.Log($"异步调用尾部执行，当前线程Id为：{System.Threading.Thread.CurrentThread.ManagedThreadId}");

        // Runs only after the stream has been flushed and closed.
        onComplete?.Invoke();
    }

    /// <summary>
    /// 读磁盘文件
    /// </summary>
    public static string ReadStringFromFile(string path, bool decode = false)
    {
        byte[] bytes = ReadBytesFromFile(path, decode);
        // A missing file and an empty file both give null.
        if (bytes == null || bytes.Length == 0) {
            return null;
        }
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// 读磁盘文件
    /// </summary>
    public static byte[] ReadBytesFromFile(string path, bool decode = false)
    {
        // A missing path is logged and returns null instead of throwing.
        if (!File.Exists(path)) {
            LogUtil.Log("ReadBytesFromFile失败,path = " + path + ",路径不存在");
            return null;
        }

        byte[] bytes = new byte[0];
        using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            // The buffer is sized from the file length so the whole file lands in one array.
            bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, bytes.Length);
        }

        if (decode) {
            Decode(ref bytes);
        }

        return bytes;
    }

    /// <summary>
    /// 读运行时可读取文件
    /// </summary>
    public static byte[] ReadBytesFromFileRuntime(string path, bool decode = false)
    {
        UnityWebRequest request = LoadFileRuntime(path);
        if(request == null) {
            return null;
        }

        byte[] bytes = request.downloadHandler.data;
        request.Dispose();
        if(decode) {
            Decode(ref bytes);
        }

        return bytes;
    }

    /// <summary>
    /// 读运行时可读取文件
    /// </summary>
    public static string ReadStringFromFileRuntime(string path, bool decode = false)
    {
        byte[] bytes = ReadBytesFromFileRuntime(path, decode);
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
    }

    //读运行时可读取的文件
    static UnityWebRequest LoadFileRuntime(string url)
    {
        // Blocks the calling thread, sleeping about 1 ms per poll, until the request is done,
        // reports an error, or 5000 polls pass; the request's own timeout is 5 seconds. The
        // request is returned in every case, so callers get whatever data it holds; they dispose it
        // once read.
        UnityWebRequest request = new UnityWebRequest(url);
        request.timeout = 5;
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SendWebRequest();
        UnityEngine.Debug.Log("url = " + url);
        int timeOut = 0;
        while (!request.isDone && string.IsNullOrEmpty(request.error))
        {
            System.Threading.Thread.Sleep(1);
            timeOut++;

            LogUtil.Log(string.Format("request.downloadProgress = {0}", request.downloadProgress));

            if (timeOut >= 5000)
            {
                LogUtil.LogWarning("LoadFileRuntime 失败.读取超时");
                break;
            }
        }

        if (!string.IsNullOrEmpty(request.error))
        {
            LogUtil.LogWarning("LoadFileRuntime 失败.request.error = " + request.error);
        }

        return request;
    }

    /// <summary>
    /// 读运行时可读取文件(异步)
    /// </summary>
    static void LoadFileRuntimeAsync(string url, System.Action<UnityWebRequest> onComplete)
    {
        // Starts the coroutine on the MEC Timing scheduler and returns at once.
        Timing.RunCoroutine(DoLoadFileRuntimeAsync(url, onComplete));
    }

    /// <summary>
    /// Each poll here also yields a frame, so the 5000 limit counts frames, not milliseconds.
    /// onComplete gets the request after success, error or timeout alike, so it must check
    /// request.error itself.
    /// </summary>
    static IEnumerator<float> DoLoadFileRuntimeAsync(string url, System.Action<UnityWebRequest> onComplete)
    {
        UnityWebRequest request = new UnityWebRequest(url);
        request.timeout = 5;
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SendWebRequest();

        UnityEngine.Debug.Log("url = " + url);

        int polls = 0;
        while (!request.isDone && string.IsNullOrEmpty(request.error))
        {
            System.Threading.Thread.Sleep(1);
            if(++polls >= 5000)
            {
                LogUtil.LogWarning("DoLoadFileRuntimeAsync 失败.读取超时");
                break;
            }

            LogUtil.Log(string.Format("request.downloadProgress = {0}", request.downloadProgress));

            yield return Timing.WaitForOneFrame;
        }
        LogUtil.Log("DoLoadFileAsync success!");
        onComplete?.Invoke(request);
    }

    public static string ReadGameConfig(string key)
    {
        // The file is loaded only while the cache is empty, so a settings file with no entries is
        // reloaded on every call.
        if(_configDic.Count == 0)
        {
            //读runtime里的gameConfing配置
            UnityWebRequest request = LoadFileRuntime(PathTool.GameConfigPath_Load);
            if (request == null) {
                return null;
            }

            // The settings must be a flat JSON object of string keys mapped to string values; a
            // missing or empty file leaves the cache empty.
            _configDic = JsonHelper.DeserializeObject<Dictionary<string, string>>(request.downloadHandler.text) ?? new Dictionary<string, string>();
            request.Dispose();
        }

        string val;
        // A missing key is logged and returns null, because TryGetValue leaves val at its default.
        if(!_configDic.TryGetValue(key, out val)) {
            UnityEngine.Debug.Log("gameconfig文件没有" + key + "键值对");
        }

        return val;
    }

    #endregion

    #region proto buffer
    public static void WritePbToFile<T>(T pb, string path, bool encode) {
        // Serializing into memory first lets the record be encrypted and written as one array.
        using (MemoryStream ms = new MemoryStream()) {
            Serializer.Serialize(ms, pb);
            ms.Flush();
            byte[] bytes = ms.ToArray();
            WriteBytesToFile(path, bytes, encode);
        }
    }

    public static void WritePbToFileAsync<T>(T pb, string path, System.Action onComplete, bool encode)
    {
        LogUtil.Log($"同步调用头部执行，当前线程Id为：{System.Threading.Thread.CurrentThread.ManagedThreadId}");

        using (MemoryStream ms = new MemoryStream())
        {
            Serializer.Serialize(ms, pb);
            ms.Flush();

            // ToArray copies the buffer, so disposing the stream does not affect the pending
            // write, which goes on after this method returns.
            byte[] bytes = ms.ToArray();
            WriteBytesToFileAsync(path, bytes, onComplete, encode);
        }

        LogUtil.Log($"同步调用尾部执行，当前线程Id为：{System.Threading.Thread.CurrentThread.ManagedThreadId}");

    }

    public static T ReadPbFromFileRuntime<T>(string path, bool decode)
    {
        byte[] bytes = ReadBytesFromFileRuntime(path, decode);
        // An empty result yields default(T), which is null for classes, rather than a message with
        // all default fields, even though such a message can serialize to zero bytes.
        if(bytes == null || bytes.Length == 0) {
            return default(T);
        }

        T pb;
        using (MemoryStream ms = new MemoryStream(bytes)) {
            pb = Serializer.Deserialize<T>(ms);
        }

        return pb;
    }

    public static T ReadPbFromFile<T>(string path, bool decode)
    {
        byte[] bytes = ReadBytesFromFile(path, decode);
        if (bytes == null || bytes.Length == 0) {
            // Missing and empty files both yield default(T).
            LogUtil.Log("ReadPbFromFile empty!,path = " + path);
            return default(T);
        }

        T pb;
        using (MemoryStream ms = new MemoryStream(bytes)) {
            pb = Serializer.Deserialize<T>(ms);
        }

        return pb;
    }
    #endregion
}
