// Stand-in for Unity's UnityEngine.Transform and RectTransform: local TRS, world values derived through parents, hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only local position, rotation and scale and computes world values on each read by
    /// walking up parentTr, so world setters convert back into local values; Rot does the
    /// quaternion and vector math on raw components.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = new Vector3(1f, 1f, 1f);
        Quaternion lr = new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return parentTr is null ? lp : parentTr.TransformPoint(lp); }
            set { lp = parentTr is null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr is null ? lr : Rot.Mul(parentTr.rotation, lr); }
            set { lr = parentTr is null ? value : Rot.Mul(Rot.Inv(parentTr.rotation), value); }
        }
        public Vector3 eulerAngles { get { return Rot.ToEuler(rotation); } set { rotation = Rot.Euler(value); } }
        public Vector3 lossyScale { get { return parentTr is null ? ls : Rot.Scale(parentTr.lossyScale, ls); } }
        public Vector3 right { get { return Rot.Apply(rotation, new Vector3(1f, 0f, 0f)); } }
        public Vector3 forward { get { return Rot.Apply(rotation, new Vector3(0f, 0f, 1f)); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = Rot.Add(lp, Rot.Apply(lr, Rot.Scale(ls, p)));
            return parentTr is null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTr is null ? p : parentTr.InverseTransformPoint(p);
            v = Rot.Apply(Rot.Inv(lr), Rot.Add(v, Rot.Mul(lp, -1f)));
            return new Vector3(ls.x == 0 ? 0 : v.x / ls.x, ls.y == 0 ? 0 : v.y / ls.y, ls.z == 0 ? 0 : v.z / ls.z);
        }
        public Vector3 TransformDirection(Vector3 d) { return Rot.Apply(rotation, d); }
        public void Translate(Vector3 translation) { position = Rot.Add(position, TransformDirection(translation)); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentTr is not null) t = t.parentTr; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p is null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                ls = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            if (wasActive != go.activeInHierarchy)
                foreach (Transform t in SelfAndDescendants())
                    foreach (Component c in t.go.components.ToArray())
                        if (c is MonoBehaviour mb)
                        {
                            if (!wasActive) EngineLoop.Refresh(mb);
                            else { EngineLoop.StopCoroutines(mb, null); EngineLoop.Refresh(mb); }
                        }
        }
        public void SetSiblingIndex(int index)
        {
            if (parentTr is null) return;
            List<Transform> list = parentTr.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go._name == part);
                if (t is null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            var list = new List<Transform> { this };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].children);
            return list;
        }

        internal void CopyLocal(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }

        // Swaps this Transform for a RectTransform on the same GameObject (Unity does this when a UI component is added).
        internal void ReplaceWith(Transform t)
        {
            t.CopyLocal(this);
            t.go = go;
            go.components[go.components.IndexOf(this)] = t;
            go.tr = t;
            t.parentTr = parentTr;
            if (parentTr is not null) parentTr.children[parentTr.children.IndexOf(this)] = t;
            foreach (Transform c in children) { c.parentTr = t; t.children.Add(c); }
            children.Clear();
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Just the local x and y here; Unity measures anchoredPosition from the anchor reference
        /// point, so the two agree only when that point is the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        Vector2 ParentSize()
        {
            if (parentTr is RectTransform p) { Rect r = p.rect; return new Vector2(r.width, r.height); }
            return new Vector2(Screen.width, Screen.height);
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = (anchorMin.x == anchorMax.x && anchorMin.y == anchorMax.y) ? new Vector2(0f, 0f) : ParentSize();
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
            set
            {
                Vector2 o = offsetMin, d = new Vector2(value.x - o.x, value.y - o.y);
                sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * (1f - pivot.x), anchoredPosition.y + d.y * (1f - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
            set
            {
                Vector2 o = offsetMax, d = new Vector2(value.x - o.x, value.y - o.y);
                sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * pivot.x, anchoredPosition.y + d.y * pivot.y);
            }
        }
    }

    // Quaternion/vector arithmetic on raw components, so the core does not depend on which Vector/Quaternion helpers exist.
    internal static class Rot
    {
        const float D2R = (float)(Math.PI / 180.0), R2D = (float)(180.0 / Math.PI);
        internal static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        internal static Vector3 Mul(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        internal static Vector3 Apply(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + (q.y * tz - q.z * ty), v.y + q.w * ty + (q.z * tx - q.x * tz), v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
        static Quaternion Axis(float x, float y, float z, float deg)
        {
            float h = deg * D2R * 0.5f, s = (float)Math.Sin(h);
            return new Quaternion(x * s, y * s, z * s, (float)Math.Cos(h));
        }
        // Unity order: z, then x, then y.
        internal static Quaternion Euler(Vector3 e) { return Mul(Axis(0, 1, 0, e.y), Mul(Axis(1, 0, 0, e.x), Axis(0, 0, 1, e.z))); }
        internal static Vector3 ToEuler(Quaternion q)
        {
            float m12 = 2f * (q.y * q.z - q.x * q.w), x, y, z;
            if (Math.Abs(m12) < 0.99999f)
            {
                x = (float)Math.Asin(-m12);
                y = (float)Math.Atan2(2f * (q.x * q.z + q.y * q.w), 1f - 2f * (q.x * q.x + q.y * q.y));
                z = (float)Math.Atan2(2f * (q.x * q.y + q.z * q.w), 1f - 2f * (q.x * q.x + q.z * q.z));
            }
            else
            {
                x = (float)(m12 < 0 ? Math.PI / 2 : -Math.PI / 2);
                y = (float)Math.Atan2(-2f * (q.x * q.z - q.y * q.w), 1f - 2f * (q.y * q.y + q.z * q.z));
                z = 0f;
            }
            return new Vector3(Norm(x * R2D), Norm(y * R2D), Norm(z * R2D));
        }
        static float Norm(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 359.9999f ? 0f : a; }
    }
}
