// Stand-in for Unity's Transform and RectTransform: hierarchy, local/world position, rotation and scale, sibling order; RectTransformUtility.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each transform stores only local position, rotation and scale, its parent and its child
    /// list. World values are computed on every read by walking up the parents, and world setters
    /// convert back through the parent's inverse. Reparenting keeps world position, rotation and
    /// scale unless told otherwise, then refreshes the object through Lifecycle.
    /// </summary>
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        internal void CopyFrom(Transform t)
        {
            lp = t.lp; lr = t.lr; ls = t.ls; parentField = t.parentField;
            children.AddRange(t.children);
            foreach (var c in children) c.parentField = this;
            if (parentField != null) parentField.children[parentField.children.IndexOf(t)] = this;
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        internal Vector3 TransformPoint(Vector3 p) { var v = lp + lr * Vector3.Scale(ls, p); return parentField == null ? v : parentField.TransformPoint(v); }
        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = parentField == null ? w : parentField.InverseTransformPoint(w);
            v = Quaternion.Inverse(lr) * (v - lp);
            return new Vector3(ls.x != 0 ? v.x / ls.x : 0, ls.y != 0 ? v.y / ls.y : 0, ls.z != 0 ? v.z / ls.z : 0);
        }
        internal Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 position
        {
            get => parentField == null ? lp : parentField.TransformPoint(lp);
            set => lp = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? lr : parentField.rotation * lr;
            set => lr = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentField == null ? ls : Vector3.Scale(parentField.lossyScale, ls);

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentNoRefresh(p, worldPositionStays);
            if (!destroyed) Lifecycle.Refresh(go);
        }
        internal void SetParentNoRefresh(Transform p, bool worldPositionStays)
        {
            if (p == parentField || p == this) return;
            Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
            if (p == null && parentField != null) go.scene = root.go.scene;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ps.x != 0 ? sc.x / ps.x : sc.x, ps.y != 0 ? sc.y / ps.y : sc.y, ps.z != 0 ? sc.z / ps.z : sc.z);
            }
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, unlike Unity, which also reorders root objects
            // among the scene's roots.
            if (parentField == null) return;
            var list = parentField.children; list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo) => Apply(Quaternion.Euler(eulers), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => Apply(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Apply(Quaternion q, Space s) { if (s == Space.Self) lr = lr * q; else rotation = q * rotation; }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        internal Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            localPoint = rect.InverseTransformPoint(world);
            // Always returns true, and the camera is always mapped as orthographic, whereas Unity
            // returns false when the screen point cannot be projected onto the rectangle's plane.
            return true;
        }
    }
}
