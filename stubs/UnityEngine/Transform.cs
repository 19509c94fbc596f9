// Part of a plain stand-in for the Unity engine: the Transform hierarchy, positions, rotations and scales.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Transform keeps a parent and a list of children, and world position, angles and scale
    /// are found by walking up through the parents. Unlike Unity, which combines rotations as
    /// quaternions, the angles here are added axis by axis. That matches Unity only when every
    /// rotation in the chain turns about the same axis.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, localEuler, localScl = Vector3.one;

        internal virtual void CopyFrom(Transform o)
        {
            localPos = o.localPos; localEuler = o.localEuler; localScl = o.localScl;
            if (o.go == go)
            {
                parentT = o.parentT;
                if (parentT != null) parentT.children[parentT.children.IndexOf(o)] = this;
                children.AddRange(o.children);
                foreach (var c in children) c.parentT = this;
            }
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
            bool was = go.activeInHierarchy;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos; eulerAngles = euler;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != go.activeInHierarchy) go.PropagateActive(!was);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;
        internal void SetParentRaw(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetSiblingIndex(int index)
        {
            // Unlike Unity, where root objects are reordered in the scene, a Transform with no
            // parent keeps its place here.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children) if (c.go.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localEulerAngles { get => localEuler; set => localEuler = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles
        {
            get => parentT == null ? localEuler : Wrap(parentT.eulerAngles + localEuler);
            set => localEuler = parentT == null ? value : Wrap(value - parentT.eulerAngles);
        }
        static Vector3 Wrap(Vector3 e) => new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 right { get => TransformDirection(Vector3.right); set => eulerAngles = new Vector3(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg); }
        public Vector3 up { get => TransformDirection(Vector3.up); set => eulerAngles = new Vector3(0, 0, Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg); }

        /// <summary>Unity's Euler order: z, then x, then y.</summary>
        internal static Vector3 Rotate(Vector3 e, Vector3 v)
        {
            float rz = e.z * Mathf.Deg2Rad, rx = e.x * Mathf.Deg2Rad, ry = e.y * Mathf.Deg2Rad;
            float cz = (float)System.Math.Cos(rz), sz = (float)System.Math.Sin(rz);
            v = new Vector3(v.x * cz - v.y * sz, v.x * sz + v.y * cz, v.z);
            float cx = (float)System.Math.Cos(rx), sx = (float)System.Math.Sin(rx);
            v = new Vector3(v.x, v.y * cx - v.z * sx, v.y * sx + v.z * cx);
            float cy = (float)System.Math.Cos(ry), sy = (float)System.Math.Sin(ry);
            return new Vector3(v.x * cy + v.z * sy, v.y, -v.x * sy + v.z * cy);
        }
        internal static Vector3 RotateBack(Vector3 e, Vector3 v)
        {
            float rz = -e.z * Mathf.Deg2Rad, rx = -e.x * Mathf.Deg2Rad, ry = -e.y * Mathf.Deg2Rad;
            float cy = (float)System.Math.Cos(ry), sy = (float)System.Math.Sin(ry);
            v = new Vector3(v.x * cy + v.z * sy, v.y, -v.x * sy + v.z * cy);
            float cx = (float)System.Math.Cos(rx), sx = (float)System.Math.Sin(rx);
            v = new Vector3(v.x, v.y * cx - v.z * sx, v.y * sx + v.z * cx);
            float cz = (float)System.Math.Cos(rz), sz = (float)System.Math.Sin(rz);
            return new Vector3(v.x * cz - v.y * sz, v.x * sz + v.y * cz, v.z);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var inParent = localPos + Rotate(localEuler, Vector3.Scale(localScl, p));
            return parentT == null ? inParent : parentT.TransformPoint(inParent);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var inParent = parentT == null ? w : parentT.InverseTransformPoint(w);
            var r = RotateBack(localEuler, inParent - localPos);
            return new Vector3(Div(r.x, localScl.x), Div(r.y, localScl.y), Div(r.z, localScl.z));
        }
        public Vector3 TransformDirection(Vector3 d)
        {
            var r = Rotate(localEuler, d);
            return parentT == null ? r : parentT.TransformDirection(r);
        }
        public Vector3 InverseTransformDirection(Vector3 d)
        {
            var inParent = parentT == null ? d : parentT.InverseTransformDirection(d);
            return RotateBack(localEuler, inParent);
        }

        public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(v) : v;
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        /// <summary>
        /// Unlike Unity, relativeTo is ignored and the angles are always added to the local ones,
        /// where Space.World would turn the object about the world axes.
        /// </summary>
        public void Rotate(Vector3 euler, Space relativeTo = Space.Self) => localEuler = Wrap(localEuler + euler);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
        }

        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        /// <summary>
        /// Unlike Unity, anchors play no part here. The rect is sizeDelta around the pivot, where
        /// Unity also adds the parent's size times (anchorMax − anchorMin). anchoredPosition is
        /// taken as localPosition instead of being measured from the anchors.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
