// Stand-in for the game engine's (UnityEngine) Transform and RectTransform: parent/child
// hierarchy with sibling order, local and world position, rotation and scale, and the UI rect
// layout (anchors, pivot, sizeDelta, anchoredPosition) that the scripts read and write.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        protected Vector3 localPos;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTr;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// With worldPositionStays, this stub keeps only the world position and rotation and leaves
        /// localScale unchanged, unlike Unity, which also changes the local scale to keep the world
        /// scale.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Quaternion worldRot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentTr?.children.Remove(this);
            if (parentTr == null) Engine.Unroot(gameObject);
            parentTr = p;
            if (p != null) { p.children.Add(this); gameObject.scene = p.gameObject.scene; }
            else Engine.Register(gameObject);
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRot;
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive) Engine.DeactivateTree(gameObject);
            else if (!wasActive && isActive) Engine.ActivateTree(gameObject);
        }

        public void SetAsLastSibling() { if (parentTr != null) { parentTr.children.Remove(this); parentTr.children.Add(this); } else Engine.MoveRootLast(gameObject); }
        /// <summary>
        /// On a root object this does nothing in this stub, unlike Unity, which moves it to the
        /// front of the scene's root objects; SetSiblingIndex below likewise ignores root objects.
        /// </summary>
        public void SetAsFirstSibling() { if (parentTr != null) { parentTr.children.Remove(this); parentTr.children.Insert(0, this); } }
        public void SetSiblingIndex(int i) { if (parentTr != null) { parentTr.children.Remove(this); parentTr.children.Insert(Mathf.Clamp(i, 0, parentTr.children.Count), this); } }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }

        public virtual Vector3 localPosition { get => localPos; set => localPos = value; }

        public Vector3 position
        {
            get => parentTr == null ? localPosition : parentTr.TransformPoint(localPosition);
            set => localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTr == null ? localRotation : parentTr.rotation * localRotation;
            set => localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }

        public Vector3 lossyScale => parentTr == null ? localScale : Vector3.Scale(parentTr.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        /// <summary>Moves along the object's own axes, as the engine does by default.</summary>
        public void Translate(Vector3 d) => position = position + rotation * d;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        Vector2 anchored;

        Rect ParentRect => parentTr is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var aMin = new Vector2(pr.x + pr.width * anchorMin.x, pr.y + pr.height * anchorMin.y);
                var aMax = new Vector2(pr.x + pr.width * anchorMax.x, pr.y + pr.height * anchorMax.y);
                return new Vector2(aMin.x + (aMax.x - aMin.x) * pivot.x, aMin.y + (aMax.y - aMin.y) * pivot.y);
            }
        }

        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }
        public Vector3 anchoredPosition3D { get => new Vector3(anchored.x, anchored.y, localPos.z); set { anchored = value; localPos.z = value.z; } }

        public override Vector3 localPosition
        {
            get { var a = AnchorReference + anchored; return new Vector3(a.x, a.y, localPos.z); }
            set { anchored = new Vector2(value.x, value.y) - AnchorReference; localPos.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                var size = new Vector2(pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect;
            if (axis == Axis.Horizontal) sizeDelta.x = size - pr.width * (anchorMax.x - anchorMin.x);
            else sizeDelta.y = size - pr.height * (anchorMax.y - anchorMin.y);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        /// <summary>The rect in world (screen) space, for hit tests.</summary>
        public Rect WorldRect
        {
            get
            {
                var c = new Vector3[4];
                GetWorldCorners(c);
                float x0 = c[0].x, x1 = c[0].x, y0 = c[0].y, y1 = c[0].y;
                foreach (var p in c) { x0 = Mathf.Min(x0, p.x); x1 = Mathf.Max(x1, p.x); y0 = Mathf.Min(y0, p.y); y1 = Mathf.Max(y1, p.y); }
                return Rect.MinMaxRect(x0, y0, x1, y1);
            }
        }

        public enum Axis { Horizontal, Vertical }
    }
}
