// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, sibling order, local and
// world position / rotation / scale composed through the parents).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal Transform() { }

        internal void TakeOver(Transform old)
        {
            (parentT, children, lp, lr, ls) = (old.parentT, old.children, old.lp, old.lr, old.ls);
            foreach (var c in children) c.parentT = this;
            if (parentT is not null) parentT.children[parentT.children.IndexOf(old)] = this;
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.destroyed) p = null;
            if (ReferenceEquals(p, parentT)) return;
            for (var a = p; a is not null; a = a.parentT)
                if (ReferenceEquals(a, this)) { Debug.LogError("Cannot make a GameObject a child of itself."); return; }
            var (wp, wr, ws) = (position, rotation, lossyScale);
            bool was = go.activeInHierarchy, ddol = root.go.dontDestroy;
            if (parentT is not null) parentT.children.Remove(this); else Engine.roots.Remove(go);
            parentT = p;
            if (p is not null) p.children.Add(this);
            else if (!go.isPrefab) { Engine.roots.Add(go); go.dontDestroy = ddol; }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.ActivationChanged(go, was);
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => parentT is null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT is null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT is null ? lr : parentT.rotation * lr;
            set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales are multiplied per axis here, while Unity's lossyScale also reflects a parent's
        /// rotation when that parent is scaled unevenly.
        /// </summary>
        public Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = lp + lr * Vector3.Scale(ls, p);
            return parentT is null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(lr) * ((parentT is null ? p : parentT.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // Rotations are in local space.
        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle);
        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public Transform root { get { var t = this; while (t.parentT is not null) t = t.parentT; return t; } }

        // A child by name, or a path "a/b" below this transform; inactive children are found too.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.go.name == part)) is null) return null;
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT is not null) Move(parentT.children, this, index);
            else if (Engine.roots.Contains(go)) Move(Engine.roots, go, index);
        }
        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Math.Clamp(index, 0, list.Count), item);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        [field: SerializeField] public Vector2 anchoredPosition { get; set; }
        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        [field: SerializeField] public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
