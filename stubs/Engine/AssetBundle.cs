/*
 * Unity engine stand-in: asset bundles. Unity's bundle file format is the engine's own, so a bundle
 * file here is plain text of its own: a JSON object from each asset's file name to its text (empty
 * for blank art), the assets typed by extension as in Resources. The manifest is the asset
 * AssetBundleManifest (a ".manifest" entry, one line per bundle: "name: dep1, dep2" for its direct
 * dependencies) in the bundle named AssetBundles. Caching finds no cached versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        private readonly List<(string name, Object[] objects)> _entries = new List<(string, Object[])>();
        internal static void UnloadAll() => _loaded.Clear();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Load(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        /// <summary>
        /// The request is already done when it is returned, whereas Unity's finishes on a later
        /// frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), Done = true };

        internal static AssetBundle Load(string name, byte[] content)
        {
            if (_loaded.Any(b => b.name == name))
            {
                Debug.LogError($"The AssetBundle '{name}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = name };
            var files = JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(content));
            foreach (var file in files)
            {
                var objects = Path.GetExtension(file.Key) == ".manifest"
                    ? new Object[] { new AssetBundleManifest(file.Value) { name = Path.GetFileNameWithoutExtension(file.Key) } }
                    : AssetFiles.Create(file.Key, Encoding.UTF8.GetBytes(file.Value));
                bundle._entries.Add((Path.GetFileNameWithoutExtension(file.Key), objects));
            }
            _loaded.Add(bundle);
            return bundle;
        }

        /// <summary>The objects of the named file, else the objects of that name (sprites packed in an atlas).</summary>
        private Object[] Entry(string assetName)
        {
            var name = Path.GetFileNameWithoutExtension(assetName);
            return _entries.FirstOrDefault(e => e.name == name).objects ?? LoadAllAssets().Where(o => o.name == name).ToArray();
        }

        public Object LoadAsset(string name) => Entry(name).FirstOrDefault();
        public T LoadAsset<T>(string name) where T : Object => Entry(name).OfType<T>().FirstOrDefault();
        public Object[] LoadAssetWithSubAssets(string name) => Entry(name);
        public Object[] LoadAllAssets() => _entries.SelectMany(e => e.objects).ToArray();

        /// <summary>
        /// These requests come back already done, unlike Unity's, which finish on a later frame.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest { asset = LoadAsset(name), allAssets = Entry(name), Done = true };
        public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest { asset = LoadAllAssets().FirstOrDefault(), allAssets = LoadAllAssets(), Done = true };

        /// <summary>With true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var o in LoadAllAssets()) o.Destroyed = true;
            Destroyed = true;
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public sealed class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> _direct = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            foreach (var line in text.Split('\n').Where(l => l.Contains(':')))
            {
                var parts = line.Split(':');
                _direct[parts[0].Trim()] = parts[1].Split(',').Select(d => d.Trim()).Where(d => d.Length > 0).ToArray();
            }
        }

        public string[] GetDirectDependencies(string assetBundleName) => _direct.TryGetValue(assetBundleName, out var d) ? d : new string[0];

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var queue = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (queue.Count > 0)
            {
                var next = queue.Dequeue();
                if (all.Contains(next) || next == assetBundleName) continue;
                all.Add(next);
                foreach (var d in GetDirectDependencies(next)) queue.Enqueue(d);
            }
            return all.ToArray();
        }
    }

    public struct Hash128
    {
        /// <summary>
        /// Gives one fixed string for every hash, whereas Unity's gives the hex digits of the
        /// hash's own value.
        /// </summary>
        public override string ToString() => "00000000000000000000000000000000";
    }

    public static class Caching
    {
        /// <summary>
        /// Only empties the list, so no version ever counts as cached, whereas Unity fills it with
        /// the cached versions of the bundle.
        /// </summary>
        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions) => outCachedVersions.Clear();
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri), null);
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string _name;
        public AssetBundle assetBundle { get; private set; }
        public DownloadHandlerAssetBundle(string uri) { _name = Path.GetFileName(new Uri(uri).LocalPath); }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            if (bytes.Length > 0) assetBundle = AssetBundle.Load(_name, bytes);
        }

        public static AssetBundle GetContent(UnityWebRequest www) => ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
    }
}
