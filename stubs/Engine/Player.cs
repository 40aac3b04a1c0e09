/*
 * Unity engine stand-in: the player loop that the host drives. RunFrame(deltaTime) runs one frame:
 * Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then
 * the deferred destroys. MonoBehaviour messages are found by name, as Unity finds them. Tests call
 * Reset() between runs and step time exactly with RunFrame.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Player
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly FrameContext _context = new FrameContext();
        private static bool _inFrame;
        private static bool _endOfFramePhase;

        /// <summary>Exceptions thrown by scripts during messages, coroutines and invokes; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Whether Debug output is also written to the console.</summary>
        public static bool EchoLogs = true;
        public static bool IsQuit { get; private set; }
        internal static bool QuitRequested;

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        #region frame

        public static void RunFrame(float deltaTime)
        {
            if (IsQuit) return;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            _inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                UnityEngine.SceneManagement.SceneManager.CompletePendingLoad();
                _context.RunPending();
                RunStarts();
                // FixedUpdate runs exactly once per frame in this stub, where Unity runs it zero
                // or more times per frame according to the fixed timestep.
                Broadcast("FixedUpdate");
                Broadcast("Update");
                RunInvokes();
                RunCoroutines(false);
                Broadcast("LateUpdate");
                // OnGUI is sent once per frame in this stub, where Unity calls it several times
                // per frame, once for each GUI event such as layout, repaint and input.
                Broadcast("OnGUI");
                _endOfFramePhase = true;
                RunCoroutines(true);
                _endOfFramePhase = false;
                RunDestroys();
            }
            finally
            {
                _inFrame = false;
                Input.EndFrame();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            if (QuitRequested) Shutdown();
        }

        /// <summary>Runs frames of the given length until the time has passed.</summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            var end = Time.time + seconds - deltaTime / 2;
            do RunFrame(deltaTime); while (Time.time < end && !IsQuit);
        }

        /// <summary>A mouse release in the next frame, at a screen point.</summary>
        public static void MouseUp(Vector2 position, int button = 0)
        {
            Input.MousePosition = position;
            Input.Held[button] = false;
            Input.Up[button] = true;
        }

        /// <summary>The mouse button held down from the next frame on, at a screen point.</summary>
        public static void MouseHeld(Vector2 position, int button = 0)
        {
            Input.MousePosition = position;
            Input.Held[button] = true;
        }

        /// <summary>A key pressed in the next frame.</summary>
        public static void KeyDown(KeyCode key) => Input.KeysDown.Add(key);

        /// <summary>Sends a message such as OnApplicationFocus or OnApplicationPause to every active behaviour.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (!mb.Destroyed && mb.gameObject.activeInHierarchy)
                {
                    var m = FindMessage(mb.GetType(), message);
                    if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : args);
                }
            }
        }

        private static void RunStarts()
        {
            List<MonoBehaviour> pending;
            while ((pending = _behaviours.Where(b => b.EnabledCalled && !b.StartCalled && !b.Destroyed).ToList()).Count > 0)
            {
                foreach (var mb in pending)
                {
                    if (mb.StartCalled || !mb.EnabledCalled || mb.Destroyed) continue;
                    mb.StartCalled = true;
                    Send(mb, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb.EnabledCalled && mb.StartCalled && !mb.Destroyed) Send(mb, message);
            }
        }

        private static void Shutdown()
        {
            SendToAll("OnApplicationQuit");
            foreach (var go in _objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            IsQuit = true;
        }

        /// <summary>Destroys every object and clears the loop, the time, the input and the settings cache.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            Exceptions.Clear();
            IsQuit = QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            Screen.SetResolution(1080, 1920, true);
            PlayerPrefs.Reload();
            UnityEngine.SceneManagement.SceneManager.Reset();
            AssetBundle.UnloadAll();
        }

        #endregion

        #region messages

        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (_messages)
            {
                if (_messages.TryGetValue((type, name), out var found)) return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                }
                _messages[(type, name)] = found;
                return found;
            }
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMessage(mb.GetType(), message);
            if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { null });
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        #endregion

        #region objects

        internal static void Register(GameObject go) => _objects.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => _objects.Where(g => !g.Destroyed).ToList();

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
                UpdateEnabledState(mb);
            }
        }

        /// <summary>Awake on the first activation, then OnEnable or OnDisable as active-and-enabled changes.</summary>
        internal static void UpdateEnabledState(MonoBehaviour mb)
        {
            if (mb.Destroyed || mb.gameObject.IsAsset) return;
            var active = mb.gameObject.activeInHierarchy;
            if (active && !mb.AwakeCalled)
            {
                mb.AwakeCalled = true;
                Send(mb, "Awake");
                if (mb.Destroyed) return;
                active = mb.gameObject.activeInHierarchy;
            }
            var shouldBeEnabled = active && mb.enabled && mb.AwakeCalled;
            if (shouldBeEnabled && !mb.EnabledCalled)
            {
                mb.EnabledCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!shouldBeEnabled && mb.EnabledCalled)
            {
                mb.EnabledCalled = false;
                Send(mb, "OnDisable");
            }
            if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb, c => true);
        }

        internal static void HierarchyActiveChanged(GameObject go)
        {
            foreach (var c in go.Components.ToArray())
            {
                if (c is MonoBehaviour mb) UpdateEnabledState(mb);
            }
            foreach (var child in go.transform.Children.ToArray()) HierarchyActiveChanged(child.gameObject);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.KeepOnLoad = true;
        }

        /// <summary>Destroys the root objects that are not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in _objects.Where(g => g.transform.parent == null && !g.KeepOnLoad && !g.Destroyed).ToList()) DestroyNow(go);
        }

        internal static void Destroy(Object obj, float delay, bool immediate)
        {
            if (!Object.Alive(obj)) return;
            if (immediate) DestroyObject(obj);
            else _destroyQueue.Add((obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            var due = _destroyQueue.Where(d => d.at <= Time.time).ToList();
            _destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) DestroyObject(d.obj);
        }

        private static void DestroyObject(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go) DestroyNow(go);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.EnabledCalled) { mb.EnabledCalled = false; Send(mb, "OnDisable"); }
                if (mb.AwakeCalled) Send(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
                _behaviours.Remove(mb);
            }
            c.Destroyed = true;
            c.gameObject.Components.Remove(c);
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.Destroyed) return;
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (var g in all)
                foreach (var mb in g.Components.OfType<MonoBehaviour>().ToList())
                    if (mb.EnabledCalled && !mb.Destroyed) { mb.EnabledCalled = false; Send(mb, "OnDisable"); }
            foreach (var g in all)
                foreach (var mb in g.Components.OfType<MonoBehaviour>().ToList())
                    if (mb.AwakeCalled && !mb.Destroyed) Send(mb, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.Components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, x => true);
                        CancelInvoke(mb, null);
                        _behaviours.Remove(mb);
                    }
                    c.Destroyed = true;
                }
                g.Destroyed = true;
                _objects.Remove(g);
            }
            go.transform.parent?.Children.Remove(go.transform);
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.Children.ToList()) CollectTree(child.gameObject, all);
        }

        #endregion

        #region instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = original.CloneAsset();
                asset.Destroyed = false;
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>()) RemapFields(c, map);
            foreach (var go in map.Values.OfType<GameObject>())
                foreach (var mb in go.Components.OfType<MonoBehaviour>().ToList())
                    _behaviours.Add(mb);
            clone.transform.SetParent(parent, worldPositionStays);
            HierarchyActiveChanged(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false)
            {
                IsPlaceholder = source.IsPlaceholder, ActiveSelf = source.ActiveSelf, layer = source.layer, tag = source.tag
            };
            map[source] = go;
            map[source.transform] = go.transform;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            to.pivot = from.pivot;
            to.sizeDelta = from.sizeDelta;
            to.AnchoredPosition = from.AnchoredPosition;
            to.LocalZ = from.LocalZ;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (var c in source.Components.Where(c => !(c is Transform) && !c.Destroyed))
            {
                var copy = (Component)c.CloneAsset();
                copy.Attach(go);
                if (copy is MonoBehaviour mb) mb.AwakeCalled = mb.StartCalled = mb.EnabledCalled = false;
                go.Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.Children.Where(t => !t.gameObject.Destroyed))
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>References inside the copied hierarchy point at the copies; runtime event listeners are not copied.</summary>
        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (value is UnityEngine.Events.UnityEventBase && !f.IsInitOnly) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner, Routine = routine };
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in _coroutines.Where(c => c.Owner == (object)owner && which(c)).ToList())
            {
                c.Done = true;
                _coroutines.Remove(c);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c.Done) continue;
                var ready = endOfFrame
                    ? c.Wait == Coroutine.EndOfFrame
                    : c.Wait == null && c.YieldFrame < Time.frameCount
                      || c.Wait is WaitForSeconds w && Time.time >= c.ResumeAt
                      || c.Wait is AsyncOperation op && op.isDone && c.YieldFrame < Time.frameCount;
                if (ready) Step(c);
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                bool more;
                try
                {
                    more = c.Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                }
                if (c.Done) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                c.YieldFrame = Time.frameCount;
                c.Wait = null;
                switch (c.Routine.Current)
                {
                    case WaitForSeconds w:
                        c.Wait = w;
                        c.ResumeAt = Time.time + w.Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.Wait = Coroutine.EndOfFrame;
                        if (_endOfFramePhase || !_inFrame) c.YieldFrame = -1;
                        return;
                    case Coroutine other:
                        if (other.Done) continue;
                        c.Wait = other;
                        return;
                    case IEnumerator nested:
                        var child = new Coroutine { Owner = c.Owner, Routine = nested };
                        _coroutines.Add(child);
                        c.Wait = child;
                        Step(child);
                        if (child.Done) continue;
                        return;
                    case AsyncOperation op:
                        c.Wait = op;
                        return;
                    default:
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            _coroutines.Remove(c);
            foreach (var parent in _coroutines.Where(p => p.Wait == c).ToList()) Step(parent);
        }

        #endregion

        #region invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
            => _invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => _invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));

        private static void RunInvokes()
        {
            foreach (var entry in _invokes.ToArray())
            {
                if (!_invokes.Contains(entry) || entry.At > Time.time) continue;
                if (entry.Repeat > 0) entry.At += entry.Repeat;
                else _invokes.Remove(entry);
                if (entry.Owner.Destroyed) continue;
                var m = FindMessage(entry.Owner.GetType(), entry.Method);
                if (m == null) Debug.LogError($"Trying to Invoke method: {entry.Owner.GetType().Name}.{entry.Method} couldn't be called.");
                else Call(entry.Owner, m, null);
            }
        }

        #endregion

        /// <summary>Runs async continuations on the main thread between frames, as Unity's context does.</summary>
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));
            /// <summary>
            /// The callback runs at once on the calling thread in this stub, where Unity's context,
            /// when called off the main thread, queues the callback and blocks until the main
            /// thread has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void RunPending()
            {
                var count = _queue.Count;
                while (count-- > 0 && _queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Report(e); }
                }
            }
        }
    }
}
