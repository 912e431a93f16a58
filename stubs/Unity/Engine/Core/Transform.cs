// Stand-in for Unity's Transform: the parent/child hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        protected internal Transform() { }

        public bool hasChanged { get; set; } = true;

        // A component deriving from Transform (RectTransform) replaces the plain one and keeps its place and pose.
        internal void TakeOver(Transform old)
        {
            parentRef = old.parentRef;
            if (parentRef != null)
            {
                int i = parentRef.children.IndexOf(old);
                if (i >= 0) parentRef.children[i] = this;
            }
            children.AddRange(old.children);
            foreach (var c in children) c.parentRef = this;
            old.children.Clear();
            old.parentRef = null;
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
        }

        protected virtual void OnTransformChanged() { }
        internal void Changed() { hasChanged = true; OnTransformChanged(); }

        // ---- hierarchy ----------------------------------------------------------------------------------------
        public Transform parent
        {
            get => parentRef;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentRef != null) t = t.parentRef;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentRef)) return;
            for (var t = p; t != null; t = t.parentRef)
                if (t == this) { Debug.LogError("Cannot make a transform a child of itself or its descendants."); return; }
            var g = go;
            bool wasActive = g != null && g.activeInHierarchy;
            Vector3 worldPos = default; Quaternion worldRot = default; Vector3 worldScale = default;
            if (worldPositionStays) { worldPos = position; worldRot = rotation; worldScale = lossyScale; }
            var oldParent = parentRef;
            if (parentRef != null) parentRef.children.Remove(this);
            parentRef = p;
            if (p != null)
            {
                p.children.Add(this);
                if (g != null) g.SetSceneRecursive(p.go.sceneData);
            }
            else if (g != null && oldParent != null)
            {
                g.SetSceneRecursive(oldParent.root.go.sceneData);
            }
            if (worldPositionStays)
            {
                localRotationValue = p == null ? worldRot : Quaternion.Inverse(p.rotation) * worldRot;
                localPositionValue = p == null ? worldPos : p.InverseTransformPoint(worldPos);
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Changed();
            OnParentChanged(oldParent);
            if (g != null)
            {
                bool nowActive = g.activeInHierarchy;
                if (!wasActive && nowActive) Engine.Activate(g);
                else if (wasActive && !nowActive) Engine.Deactivate(g);
                Engine.SendParentChanged(g);
            }
        }

        protected virtual void OnParentChanged(Transform oldParent) { }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public bool IsChildOf(Transform p)
        {
            if (ReferenceEquals(p, null)) return false;
            for (var t = this; t != null; t = t.parentRef) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            var parts = n.Split('/');
            Transform current = this;
            foreach (var part in parts)
            {
                if (part.Length == 0) continue;
                Transform next = null;
                if (part == "..") next = current.parentRef;
                else foreach (var c in current.children) if (c.go.GetNameRaw() == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            if (parentRef != null) return parentRef.children.IndexOf(this);
            var roots = Engine.RootsOf(go.sceneData);
            return roots.IndexOf(go);
        }

        public void SetSiblingIndex(int index)
        {
            // Root transforms are left where they are in this stub, while Unity reorders them
            // among the scene's root objects.
            if (parentRef == null) return;
            var list = parentRef.children;
            list.Remove(this);
            index = Math.Max(0, Math.Min(index, list.Count));
            list.Insert(index, this);
            OnSiblingOrderChanged();
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        protected virtual void OnSiblingOrderChanged() { }

        /// <summary>
        /// Enumerates a snapshot of the children, so reparenting them inside a foreach still visits
        /// every child; Unity's enumerator reads children by index as it goes and skips some in
        /// that case.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // ---- local pose ---------------------------------------------------------------------------------------
        public Vector3 localPosition
        {
            get => localPositionValue;
            set { localPositionValue = value; Changed(); }
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set { localRotationValue = Normalize(value); Changed(); }
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set { localScaleValue = value; Changed(); }
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-12f) return Quaternion.identity;
            if (Math.Abs(m - 1f) < 1e-6f) return q;
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        // ---- world pose ---------------------------------------------------------------------------------------
        public Vector3 position
        {
            get => parentRef == null ? localPositionValue : parentRef.TransformPoint(localPositionValue);
            set { localPositionValue = parentRef == null ? value : parentRef.InverseTransformPoint(value); Changed(); }
        }

        public Quaternion rotation
        {
            get => parentRef == null ? localRotationValue : parentRef.rotation * localRotationValue;
            set { localRotationValue = Normalize(parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value); Changed(); }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScaleValue;
                // Multiplies local scales component-wise up the chain and ignores rotation, unlike
                // Unity, which derives lossyScale from the world matrix, so results differ under
                // rotated parents with non-uniform scale.
                for (var t = parentRef; t != null; t = t.parentRef) s = Vector3.Scale(s, t.localScaleValue);
                return s;
            }
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            localPositionValue = localPosition;
            localRotationValue = Normalize(localRotation);
            Changed();
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentRef == null ? m : parentRef.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        // ---- conversions --------------------------------------------------------------------------------------
        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.parentRef)
                p = t.localRotationValue * Vector3.Scale(t.localScaleValue, p) + t.localPositionValue;
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentRef != null) p = parentRef.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
            return InverseScale(p, localScaleValue);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Vector3 TransformVector(Vector3 v)
        {
            for (var t = this; t != null; t = t.parentRef)
                v = t.localRotationValue * Vector3.Scale(t.localScaleValue, v);
            return v;
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            if (parentRef != null) v = parentRef.InverseTransformVector(v);
            v = Quaternion.Inverse(localRotationValue) * v;
            return InverseScale(v, localScaleValue);
        }

        private static Vector3 InverseScale(Vector3 v, Vector3 s) => new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));

        // ---- motion -------------------------------------------------------------------------------------------

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationValue * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
