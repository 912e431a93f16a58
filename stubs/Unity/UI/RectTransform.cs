// Stand-in for Unity's RectTransform and RectTransformUtility: anchors, pivot and size giving a rect inside the parent's rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Rect lastRect;

        public Vector2 anchorMin { get => anchorMinValue; set => Reshape(() => anchorMinValue = value); }
        public Vector2 anchorMax { get => anchorMaxValue; set => Reshape(() => anchorMaxValue = value); }
        public Vector2 pivot { get => pivotValue; set => Reshape(() => pivotValue = value); }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => Reshape(() => sizeDeltaValue = value); }

        /// <summary>The pivot's position relative to the anchor reference point.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                var local = localPosition;
                return new Vector2(local.x, local.y) - AnchorReference();
            }
            set
            {
                var reference = AnchorReference();
                var local = localPosition;
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, local.z);
                NotifyDimensions();
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
                Reshape(() => sizeDeltaValue -= offset, Vector2.Scale(offset, Vector2.one - pivot));
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
                Reshape(() => sizeDeltaValue += offset, Vector2.Scale(offset, pivot));
            }
        }

        /// <summary>The rectangle in local space: its size from the anchors in the parent plus sizeDelta, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                var parentSize = ParentRect().size;
                var size = Vector2.Scale(anchorMax - anchorMin, parentSize) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = ParentRect().size;
            int i = (int)axis;
            var delta = sizeDelta;
            delta[i] = size - parentSize[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        protected override void OnParentChanged(Transform oldParent) => NotifyDimensions();

        internal Vector2 AnchorReference()
        {
            var parentRect = ParentRect();
            var anchor = new Vector2(Mathf.LerpUnclamped(anchorMin.x, anchorMax.x, pivot.x), Mathf.LerpUnclamped(anchorMin.y, anchorMax.y, pivot.y));
            return parentRect.min + Vector2.Scale(anchor, parentRect.size);
        }

        private Rect ParentRect() => parent is RectTransform rectParent ? rectParent.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>Changes the shape keeping anchoredPosition (plus a shift) and the children's anchored positions.</summary>
        private void Reshape(Action change, Vector2 shift = default)
        {
            var kept = anchoredPosition + shift;
            var children = new List<KeyValuePair<RectTransform, Vector2>>();
            foreach (Transform child in this)
                if (child is RectTransform rectChild) children.Add(new KeyValuePair<RectTransform, Vector2>(rectChild, rectChild.anchoredPosition));
            change();
            var reference = AnchorReference();
            var local = localPosition;
            localPosition = new Vector3(reference.x + kept.x, reference.y + kept.y, local.z);
            foreach (var child in children) child.Key.Reanchor(child.Value);
            NotifyDimensions();
        }

        private void Reanchor(Vector2 kept) => Reshape(() => { }, kept - anchoredPosition);

        private void NotifyDimensions()
        {
            var current = rect;
            if (current == lastRect) return;
            lastRect = current;
            var g = gameObject;
            if (g == null) return;
            foreach (var behaviour in g.GetComponents<EventSystems.UIBehaviour>())
                if (behaviour != null) behaviour.RectTransformDimensionsChanged();
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            var local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        /// <summary>
        /// With a null camera this stub takes the screen point at the rect's z, so it ignores the
        /// rect's rotation. Unity instead casts a forward ray from the screen point onto the rect's
        /// plane, so a rotated rect gives a different point in Unity.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            var ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float distance)) return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            var rects = child != null ? child.GetComponentsInChildren<RectTransform>() : new RectTransform[0];
            if (root == null || rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var rect in rects)
            {
                rect.GetWorldCorners(corners);
                foreach (var corner in corners)
                {
                    var local = root.InverseTransformPoint(corner);
                    min = Vector3.Min(min, local);
                    max = Vector3.Max(max, local);
                }
            }
            var bounds = new Bounds(min, Vector3.zero);
            bounds.Encapsulate(max);
            return bounds;
        }
    }
}
