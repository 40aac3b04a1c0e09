/*
 * Unity engine stand-in: the built-in components the scripts touch, plainly. Nothing is drawn or
 * heard: renderers keep their sorting order and colour, an AudioSource plays by the clock (a blank
 * clip lasts one second), an Animator's state runs for one second per pass, a Camera maps a
 * screen-space canvas's world positions to the same screen points, and Physics.OverlapBox tests
 * the boxes of active BoxColliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Returns the position unchanged, whereas Unity projects it through the camera into pixel
        /// coordinates.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            public bool loop { get; set; }
            public float duration { get; set; }
            public float startDelayMultiplier { get; set; }
            public float startLifetimeMultiplier { get; set; }
        }

        public struct EmissionModule
        {
            public bool enabled { get; set; }
        }

        /// <summary>
        /// Modules are plain structs stored by value here, so a change made to a copy read from
        /// main is lost unless it is assigned back; Unity's module structs write through to the
        /// system.
        /// </summary>
        public MainModule main { get; set; } = new MainModule { duration = 5f, startLifetimeMultiplier = 5f, loop = true };
        public EmissionModule emission { get; set; } = new EmissionModule { enabled = true };
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Stays playing once started, whereas Unity's stops when a system that does not loop ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public struct AnimatorStateInfo
    {
        internal string Name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => Name == name;
    }

    public sealed class Animator : Behaviour
    {
        private string _state;
        private float _start;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            _state = stateName;
            _start = Time.time - normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { Name = _state, normalizedTime = _state == null ? 0 : (Time.time - _start) * speed };
    }

    /// <summary>Plays by the clock: time runs from Play, and a clip that is not looped stops at its length.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _start;
        private float _pausedAt = -1;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        private float Length => clip != null ? clip.length : 0f;
        private float Elapsed => (_pausedAt >= 0 ? _pausedAt : Time.realtimeSinceStartup) - _start;
        public bool isPlaying => _playing && _pausedAt < 0 && (loop || Elapsed < Length);

        public float time
        {
            get
            {
                if (!_playing || Length <= 0) return 0;
                var t = Math.Max(0, Elapsed);
                return loop ? t % Length : Math.Min(t, Length);
            }
            set => _start = Time.realtimeSinceStartup - value;
        }

        public void Play() => PlayDelayed(0);

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            _playing = true;
            _pausedAt = -1;
            _start = Time.realtimeSinceStartup + delay;
        }

        public void Pause()
        {
            if (_playing && _pausedAt < 0) _pausedAt = Time.realtimeSinceStartup;
        }

        public void UnPause()
        {
            if (_pausedAt < 0) return;
            _start += Time.realtimeSinceStartup - _pausedAt;
            _pausedAt = -1;
        }

        public void Stop()
        {
            _playing = false;
            _pausedAt = -1;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The enabled BoxColliders of active objects in the mask whose axis-aligned boxes overlap the query box.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1)
        {
            // The orientation is ignored and collider rotation is not applied; Unity tests rotated
            // boxes of every collider type.
            return Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).Where(c =>
            {
                var scale = c.transform.lossyScale;
                var half = Vector3.Scale(c.size, scale) / 2;
                var mid = c.transform.position + Vector3.Scale(c.center, scale);
                return Math.Abs(mid.x - center.x) <= Math.Abs(half.x) + halfExtents.x
                       && Math.Abs(mid.y - center.y) <= Math.Abs(half.y) + halfExtents.y
                       && Math.Abs(mid.z - center.z) <= Math.Abs(half.z) + halfExtents.z;
            }).Cast<Collider>().ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>Scenes are not written: a load unloads the root objects not kept by DontDestroyOnLoad and completes on a later frame.</summary>
    public static class SceneManager
    {
        private static readonly List<string> _build = new List<string> { "" };
        private static readonly Queue<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> _pending = new Queue<(string, LoadSceneMode, AsyncOperation, int)>();
        private static Scene _active;

        public static Scene GetActiveScene() => _active;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            _pending.Enqueue((sceneName, mode, op, Time.frameCount));
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(_build[sceneBuildIndex], mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);

        internal static void CompletePendingLoad()
        {
            if (_pending.Count == 0 || _pending.Peek().frame >= Time.frameCount) return;
            var (name, mode, op, _) = _pending.Dequeue();
            if (mode == LoadSceneMode.Single) Player.UnloadScene();
            if (!_build.Contains(name)) _build.Add(name);
            // An additive load also becomes the active scene here, which Unity's additive load
            // does not do.
            _active = new Scene { name = name, buildIndex = _build.IndexOf(name) };
            op.Done = true;
        }

        internal static void Reset()
        {
            _pending.Clear();
            _active = new Scene { name = "", buildIndex = 0 };
        }
    }
}
