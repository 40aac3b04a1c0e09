/*
 * Unity engine stand-in: the object model. Object (a destroyed one equals null and is false in
 * `if (obj)`), GameObject with its components and active state, Component, Behaviour and
 * MonoBehaviour (messages found by name, coroutines, Invoke). Instantiate clones a hierarchy;
 * Destroy takes effect at the end of the frame. A GameObject loaded from a blank prefab is a
 * placeholder: its clones and their descendants are placeholders too, on which Transform.Find
 * creates the named children and GetComponent<T> adds a missing T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        private static int _nextId;
        private readonly int _instanceId = ++_nextId;
        private string _name = "";
        internal bool Destroyed;

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => _instanceId;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => _instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Assets (clips, textures...) are copied; a GameObject or component copies the whole hierarchy.</summary>
        protected internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            typeof(Object).GetField(nameof(_instanceId), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++_nextId);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        /// <summary>
        /// This overload and the one above skip the null check, so a null original fails with a
        /// NullReferenceException inside Player.Instantiate, where Unity throws ArgumentException.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Player.Instantiate(original, parent, worldPositionStays);

        public static Object Instantiate(Object original)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Player.Instantiate(original, null, false);
        }

        public static void Destroy(Object obj, float t = 0f) => Player.Destroy(obj, t, false);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed either way,
        /// where Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Player.Destroy(obj, 0, true);
        public static void DontDestroyOnLoad(Object target) => Player.DontDestroyOnLoad(target);
        public static T[] FindObjectsOfType<T>() where T : Object
            => Player.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        internal bool IsAsset;
        internal bool IsPlaceholder;
        internal bool KeepOnLoad;

        public Transform transform { get; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            IsAsset = isAsset;
            // Every GameObject gets a RectTransform in this stub, where Unity gives a plain
            // Transform to objects outside a UI hierarchy.
            transform = new RectTransform();
            transform.Attach(this);
            Components.Add(transform);
            if (!isAsset) Player.Register(this);
        }

        public bool activeSelf => ActiveSelf;
        public bool activeInHierarchy => ActiveSelf && !IsAsset && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (ActiveSelf == value) return;
            var before = activeInHierarchy;
            ActiveSelf = value;
            if (before != activeInHierarchy) Player.HierarchyActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // DisallowMultipleComponent is not checked in this stub, so a second copy is added,
            // where Unity refuses it and logs an error.
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("Cannot add component " + type);
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponents(req.m_Type0).Length == 0 && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Components.Add(component);
            Player.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var found = Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
            if (found == null && IsPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
                found = AddComponent(type);
            return found;
        }

        public T[] GetComponents<T>() => Components.Where(c => c is T && !c.Destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => Components.Where(c => type.IsInstanceOfType(c) && !c.Destroyed).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too in this stub, where Unity's GetComponentInParent
            // by default returns only components on active GameObjects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponents<T>();
                if (c.Length > 0) return c[0];
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var received = false;
            foreach (var c in Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                var m = Player.FindMessage(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Player.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>Finds an active object by name, or by path from a root object when the name holds '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/');
                var first = path.Split('/')[0];
                foreach (var root in Player.SceneObjects().Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
                {
                    var t = root.transform.Find(path.Substring(first.Length).TrimStart('/'));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Player.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;
        internal void Attach(GameObject go) => _gameObject = go;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
        /// <summary>
        /// Any string is compared in this stub, where Unity reports an error for a tag that is not
        /// defined.
        /// </summary>
        public bool CompareTag(string t) => _gameObject.tag == t;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Player.UpdateEnabledState(mb);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool AwakeCalled;
        internal bool StartCalled;
        internal bool EnabledCalled;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => Player.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Player.CancelInvoke(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Awake and OnEnable are invoked directly rather than through Player.Call, so an
            // exception in either escapes as a TargetInvocationException, where Unity logs it and
            // still returns the instance.
            Player.FindMessage(type, "Awake")?.Invoke(so, null);
            Player.FindMessage(type, "OnEnable")?.Invoke(so, null);
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
