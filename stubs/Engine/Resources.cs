/*
 * Unity engine stand-in: Resources and the asset types. Assets are files under a Resources folder
 * below Application.dataPath, typed by extension: .prefab a GameObject, images a Texture2D with its
 * Sprite, audio an AudioClip, fonts a Font, .controller a RuntimeAnimatorController, text files a
 * TextAsset holding the file's text, a .spriteatlas (a sprite name a line) the sprites packed into
 * one atlas texture, as a packed atlas is built. Art is a blank placeholder: an empty file stands for a
 * prefab, a sprite, a clip or a font, and a prefab's GameObject is a placeholder (see Object.cs).
 * A blank clip lasts one second and a blank animation state one second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text => Encoding.UTF8.GetString(_bytes);
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect => new Rect(0, 0, texture?.width ?? 0, texture?.height ?? 0);
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public sealed class Font : Object { }
    public class RuntimeAnimatorController : Object { }
    public sealed class Material : Object { }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static List<string> _roots;

        /// <summary>Every folder named Resources below the data folder, as Unity merges them.</summary>
        private static List<string> Roots => _roots ??= Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories)
            .Where(d => !d.Replace('\\', '/').Contains("/StreamingAssets/")).OrderBy(d => d.Length).ToList();

        public static Object Load(string path) => LoadAssets(path).FirstOrDefault();
        public static T Load<T>(string path) where T : Object => LoadAssets(path).OfType<T>().FirstOrDefault();

        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), Done = true };

        /// <summary>The assets of a folder, recursively, or of the file at that path.</summary>
        public static Object[] LoadAll(string path)
        {
            var result = new List<Object>();
            foreach (var root in Roots)
            {
                var folder = Path.Combine(root, path);
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                        result.AddRange(AssetFiles.Load(file));
                }
            }
            result.AddRange(LoadAssets(path, true));
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AssetFiles.ClearCache();
            return new AsyncOperation { Done = true };
        }

        /// <summary>
        /// The assets (main first, then sub-assets) of the file whose path without extension matches;
        /// with all, of every such file (LoadAll gives a .png and a .txt of one name together).
        /// </summary>
        private static IEnumerable<Object> LoadAssets(string path, bool all = false)
        {
            if (string.IsNullOrEmpty(path)) yield break;
            foreach (var root in Roots)
            {
                var full = Path.Combine(root, path);
                var dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir)) continue;
                var files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*")
                    .Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && AssetFiles.IsAsset(f))
                    .OrderBy(f => f, StringComparer.Ordinal).ToList();
                foreach (var file in all ? files : files.Take(1))
                    foreach (var asset in AssetFiles.Load(file)) yield return asset;
                if (files.Count > 0 && !all) yield break;
            }
        }
    }
}

namespace UnityStandIn
{
    using UnityEngine;

    /// <summary>Turns an asset file into its objects, typed by extension, and keeps them loaded.</summary>
    internal static class AssetFiles
    {
        private static readonly Dictionary<string, Object[]> _cache = new Dictionary<string, Object[]>();
        private static readonly string[] _images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
        private static readonly string[] _audio = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        private static readonly string[] _fonts = { ".ttf", ".otf", ".fontsettings" };
        private static readonly string[] _texts = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        public static bool IsAsset(string file)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            return _images.Concat(_audio).Concat(_fonts).Concat(_texts).Contains(ext) || ext == ".prefab" || ext == ".controller" || ext == ".overridecontroller" || ext == ".mat" || ext == ".spriteatlas";
        }

        public static void ClearCache()
        {
            lock (_cache) _cache.Clear();
        }

        public static Object[] Load(string file)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(file, out var cached) && cached.All(o => o)) return cached;
                return _cache[file] = Create(Path.GetFileName(file), File.ReadAllBytes(file));
            }
        }

        /// <summary>The objects for a file name and its content; an unknown extension gives none.</summary>
        public static Object[] Create(string fileName, byte[] content)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (ext == ".prefab") return new Object[] { new GameObject(name, true) { IsPlaceholder = true } };
            if (_images.Contains(ext))
            {
                var texture = new Texture2D(0, 0) { name = name };
                return new Object[] { texture, new Sprite { name = name, texture = texture } };
            }
            if (_audio.Contains(ext)) return new Object[] { new AudioClip { name = name } };
            if (_fonts.Contains(ext)) return new Object[] { new Font { name = name } };
            if (ext == ".controller" || ext == ".overridecontroller") return new Object[] { new RuntimeAnimatorController { name = name } };
            if (ext == ".mat") return new Object[] { new Material { name = name } };
            if (_texts.Contains(ext)) return new Object[] { new TextAsset(content) { name = name } };
            if (ext == ".spriteatlas")
            {
                var atlas = new Texture2D(0, 0) { name = "SpriteAtlasTexture-" + name };
                var sprites = Encoding.UTF8.GetString(content).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                return new Object[] { atlas }.Concat(sprites.Select(s => new Sprite { name = s, texture = atlas })).ToArray();
            }
            return new Object[0];
        }
    }
}
