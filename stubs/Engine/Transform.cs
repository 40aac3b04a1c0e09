/*
 * Unity engine stand-in: Transform and RectTransform. Every transform is a RectTransform, as on a
 * UI canvas: anchoredPosition is kept and localPosition follows from the parent's rect, anchors and
 * pivot with Unity's formulas. A root's parent rect is the screen, so a root sits at the screen's
 * centre and positions under a screen-space canvas are screen points. Find on a placeholder
 * creates the named children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        internal Vector2 AnchoredPosition;
        internal float LocalZ;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];
        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            var wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Player.HierarchyActiveChanged(gameObject);
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>A path of child names joined by '/'; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var segment in path.Split('/'))
            {
                if (segment.Length == 0) continue;
                var next = current.Children.FirstOrDefault(c => c.name == segment && !c.gameObject.Destroyed);
                if (next == null && current.gameObject.IsPlaceholder)
                {
                    var created = new GameObject(segment) { IsPlaceholder = true };
                    created.transform.SetParent(current, false);
                    next = created.transform;
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            result.AddRange(t.gameObject.GetComponents<T>());
            foreach (var child in t.Children.ToList()) Collect(child, includeInactive, result);
        }

        #region position

        public virtual Vector3 localPosition
        {
            get => new Vector3(AnchoredPosition.x, AnchoredPosition.y, LocalZ);
            set { AnchoredPosition = new Vector2(value.x, value.y); LocalZ = value.z; }
        }

        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation; Unity's lossyScale also takes
        /// parent rotations into account, so the two differ under a rotated parent with uneven
        /// scale, and TransformPoint and InverseTransformPoint, which use this value, differ with
        /// it.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        #endregion
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 anchoredPosition { get => AnchoredPosition; set => AnchoredPosition = value; }

        /// <summary>A root rect covers the screen, so positions on a screen-space canvas are screen points.</summary>
        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, Screen.width, Screen.height);

        public Rect rect
        {
            get
            {
                var size = _sizeDelta + Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The point the anchored position is measured from, in the parent's space.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var anchor = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
                return pr.position + Vector2.Scale(pr.size, anchor);
            }
        }

        public override Vector3 localPosition
        {
            get { var p = AnchorReference + AnchoredPosition; return new Vector3(p.x, p.y, LocalZ); }
            set { AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference; LocalZ = value.z; }
        }

        public Vector2 offsetMin
        {
            get => AnchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var offset = value - offsetMin;
                _sizeDelta -= offset;
                AnchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => AnchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var offset = value - offsetMax;
                _sizeDelta += offset;
                AnchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }
    }
}
