/*
 * Unity engine stand-in: UnityEngine.Events, UnityEngine.UI and UnityEngine.EventSystems, plainly.
 * Graphics keep their colour, sprite and text; a Button click goes through ExecuteEvents as in
 * Unity; the raycasters hit the active Graphics whose screen rectangle holds the point, front
 * first; VertexHelper holds a real vertex list for mesh effects. Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void Invoke() { foreach (var call in _calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in _calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped here; Unity's BaseEventData keeps it and reaches the current
        /// input module and selected object through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module { get; set; }
        public int sortingOrder { get; set; }
        public int depth { get; set; }
        public Vector2 screenPosition { get; set; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>
        /// The last EventSystem enabled becomes current here, while in Unity the first one enabled
        /// stays current until another is set.
        /// </summary>
        private void OnEnable() => current = this;

        private void OnDisable()
        {
            // Disabling the current one leaves none here; Unity falls back to the next enabled
            // EventSystem.
            if (current == this) current = null;
        }

        /// <summary>The hits of every active raycaster, front first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<RaycastResult>();
            foreach (var raycaster in FindObjectsOfType<BaseRaycaster>().Where(r => r.IsActive())) raycaster.Raycast(eventData, hits);
            // Keeps one hit per GameObject, ordered by sorting order then depth; Unity keeps every
            // hit, and its comparer also weighs camera, sorting layer and distance.
            raycastResults.AddRange(hits.GroupBy(h => h.gameObject).Select(g => g.First())
                .OrderByDescending(h => h.sortingOrder).ThenByDescending(h => h.depth));
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);

        /// <summary>Calls the handler on each active component of the target that implements it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Player.Report(e); }
            }
            return handlers.Count > 0;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// Takes the sprite's raw pixel size; Unity divides it by the image's pixelsPerUnit and
        /// first sets anchorMax to anchorMin.
        /// </summary>
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Unity also returns false when a parent CanvasGroup blocks interaction; no CanvasGroup is
        /// checked here.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; Unity ignores all but the left button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : Events.UnityEvent<string> { }
        public class OnChangeEvent : Events.UnityEvent<string> { }
        private string _text = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => _text;
            set
            {
                // Stores the value as given; Unity also drops nul characters and applies
                // validation and the character limit.
                if (_text == (value ?? "")) return;
                _text = value ?? "";
                onValueChanged.Invoke(_text);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; } = Vector2.zero;
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    /// <summary>Hits the active raycast-target Graphics below its object whose screen rectangle holds the point.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = new List<Graphic>();
            Collect(transform, graphics);
            for (var i = 0; i < graphics.Count; i++)
            {
                var g = graphics[i];
                var r = g.rectTransform.rect;
                var p = g.transform.position;
                // The screen rectangle is the world position plus the local rect, ignoring the
                // scale, rotation and event camera that Unity's check takes into account.
                var screen = new Rect(p.x + r.x, p.y + r.y, r.width, r.height);
                if (!screen.Contains(eventData.position)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, sortingOrder = SortingOrderOf(g.transform), screenPosition = eventData.position
                });
            }
            resultAppendList.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }

        private static void Collect(Transform t, List<Graphic> graphics)
        {
            if (!t.gameObject.activeInHierarchy) return;
            graphics.AddRange(t.GetComponents<Graphic>().Where(g => g.enabled && g.raycastTarget));
            foreach (Transform child in t) Collect(child, graphics);
        }

        private static int SortingOrderOf(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var canvas = t.GetComponents<Canvas>().FirstOrDefault(c => c.enabled);
                if (canvas != null && (canvas.overrideSorting || t.parent == null)) return canvas.sortingOrder;
            }
            return 0;
        }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper vh);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>A mesh as vertices and triangles; a triangle stream has three vertices per triangle.</summary>
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount => _vertices.Count;

        public void AddVert(UIVertex v) => _vertices.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(_indices.Select(i => _vertices[i]));
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (var v in verts)
            {
                _indices.Add(_vertices.Count);
                _vertices.Add(v);
            }
        }

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        public void Dispose() => Clear();
    }
}
