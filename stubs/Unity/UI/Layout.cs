// Stand-in for UGUI's layout: layout elements and groups, ContentSizeFitter, AspectRatioFitter, LayoutRebuilder, CanvasScaler and GraphicRaycaster.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal => left + right;
        public int vertical => top + bottom;

        public override string ToString() => "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set { m_IgnoreLayout = value; SetDirty(); } }
        public virtual float minWidth { get => m_MinWidth; set { m_MinWidth = value; SetDirty(); } }
        public virtual float minHeight { get => m_MinHeight; set { m_MinHeight = value; SetDirty(); } }
        public virtual float preferredWidth { get => m_PreferredWidth; set { m_PreferredWidth = value; SetDirty(); } }
        public virtual float preferredHeight { get => m_PreferredHeight; set { m_PreferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set { m_FlexibleWidth = value; SetDirty(); } }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set { m_FlexibleHeight = value; SetDirty(); } }
        public virtual int layoutPriority { get => m_LayoutPriority; set { m_LayoutPriority = value; SetDirty(); } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        protected override void OnEnable() => SetDirty();
        protected override void OnDisable() => SetDirty();

        private void SetDirty()
        {
            if (transform != null && transform.parent is RectTransform parent) LayoutRebuilder.MarkLayoutForRebuild(parent);
        }
    }

    public static class LayoutUtility
    {
        /// <summary>The value of the highest-priority layout element that sets it (values below zero are unset).</summary>
        private static float Get(RectTransform rect, Func<ILayoutElement, float> pick, float fallback)
        {
            if (rect == null) return 0f;
            float result = fallback;
            int priority = int.MinValue;
            foreach (var element in rect.GetComponents<ILayoutElement>())
            {
                if (element is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                float value = pick(element);
                if (value < 0f) continue;
                if (element.layoutPriority > priority) { result = value; priority = element.layoutPriority; }
                else if (element.layoutPriority == priority && value > result) result = value;
            }
            return result;
        }

        public static float GetMinWidth(RectTransform rect) => Get(rect, e => e.minWidth, 0f);
        public static float GetMinHeight(RectTransform rect) => Get(rect, e => e.minHeight, 0f);
        public static float GetPreferredWidth(RectTransform rect) => Mathf.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth, 0f));
        public static float GetPreferredHeight(RectTransform rect) => Mathf.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight, 0f));
        public static float GetFlexibleWidth(RectTransform rect) => Get(rect, e => e.flexibleWidth, 0f);
        public static float GetFlexibleHeight(RectTransform rect) => Get(rect, e => e.flexibleHeight, 0f);
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetFlexibleSize(RectTransform rect, int axis) => axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// The rect is registered exactly as given. UGUI instead climbs from it to the topmost
        /// ancestor that still has a layout group and registers that one, so a change rebuilds the
        /// whole enclosing layout.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) => CanvasUpdateRegistry.MarkLayout(rect);

        /// <summary>Lays out the subtree: inputs bottom-up, then controllers (self-fitters, then groups) top-down.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            // Inputs for both axes are gathered before any size is set. UGUI runs horizontal
            // inputs, then horizontal control, then vertical inputs, then vertical control. That
            // lets heights there depend on widths already applied, such as wrapped text.
            CalculateInputs(layoutRoot);
            Control(layoutRoot);
        }

        private static void CalculateInputs(RectTransform rect)
        {
            foreach (Transform child in rect)
                if (child is RectTransform childRect && child.gameObject.activeInHierarchy) CalculateInputs(childRect);
            foreach (var element in rect.GetComponents<ILayoutElement>())
            {
                element.CalculateLayoutInputHorizontal();
                element.CalculateLayoutInputVertical();
            }
        }

        private static void Control(RectTransform rect)
        {
            foreach (var controller in rect.GetComponents<ILayoutController>())
            {
                if (controller is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                if (controller is ILayoutSelfController) { controller.SetLayoutHorizontal(); controller.SetLayoutVertical(); }
            }
            foreach (var controller in rect.GetComponents<ILayoutController>())
            {
                if (controller is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                if (!(controller is ILayoutSelfController)) { controller.SetLayoutHorizontal(); controller.SetLayoutVertical(); }
            }
            foreach (Transform child in rect)
                if (child is RectTransform childRect && child.gameObject.activeInHierarchy) Control(childRect);
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        private readonly Vector2[] totalMin = new Vector2[1];
        protected Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

        public RectOffset padding { get => m_Padding; set { m_Padding = value ?? new RectOffset(); SetDirty(); } }
        public TextAnchor childAlignment { get => m_ChildAlignment; set { m_ChildAlignment = value; SetDirty(); } }
        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform child in transform)
                {
                    if (!(child is RectTransform rect) || !child.gameObject.activeInHierarchy) continue;
                    bool ignore = false;
                    foreach (var ignorer in child.GetComponents<ILayoutIgnorer>())
                        if (ignorer is Behaviour b && b.isActiveAndEnabled && ignorer.ignoreLayout) ignore = true;
                    if (!ignore) list.Add(rect);
                }
                return list;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public virtual float minWidth => m_TotalMinSize.x;
        public virtual float preferredWidth => m_TotalPreferredSize.x;
        public virtual float flexibleWidth => m_TotalFlexibleSize.x;
        public virtual float minHeight => m_TotalMinSize.y;
        public virtual float preferredHeight => m_TotalPreferredSize.y;
        public virtual float flexibleHeight => m_TotalFlexibleSize.y;
        public virtual int layoutPriority => 0;
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        protected float GetAlignmentOnAxis(int axis)
        {
            int a = (int)childAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float available = rectTransform.rect.size[axis];
            float surplus = available - required;
            float alignment = GetAlignmentOnAxis(axis);
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        /// <summary>Places a child at pos (from the parent's top-left, y down) with the given size along one axis.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            var min = rect.anchorMin; min[axis] = axis == 0 ? 0f : 1f;
            var max = rect.anchorMax; max[axis] = axis == 0 ? 0f : 1f;
            rect.anchorMin = min;
            rect.anchorMax = max;
            var delta = rect.sizeDelta; delta[axis] = size;
            rect.sizeDelta = delta;
            var position = rect.anchoredPosition;
            position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = position;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
            => SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);

        protected void SetDirty()
        {
            if (rectTransform != null) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnEnable() => SetDirty();
        protected override void OnDisable() => SetDirty();
        protected override void OnRectTransformDimensionsChange() => SetDirty();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        /// <summary>
        /// Stored but never read in this stub. In UGUI these make the group multiply each child's
        /// sizes by its scale when sizing and placing it.
        /// </summary>
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;

        public float spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set { m_ChildForceExpandWidth = value; SetDirty(); } }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set { m_ChildForceExpandHeight = value; SetDirty(); } }
        public bool childControlWidth { get => m_ChildControlWidth; set { m_ChildControlWidth = value; SetDirty(); } }
        public bool childControlHeight { get => m_ChildControlHeight; set { m_ChildControlHeight = value; SetDirty(); } }

        private void Sizes(RectTransform child, int axis, bool control, bool expand, out float min, out float preferred, out float flexible)
        {
            if (!control)
            {
                min = child.sizeDelta[axis];
                preferred = min;
                flexible = 0f;
            }
            else
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            if (expand) flexible = Mathf.Max(flexible, 1f);
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float totalMin = combinedPadding, totalPreferred = combinedPadding, totalFlexible = 0f;
            bool alongOtherAxis = isVertical ^ (axis == 1);
            var children = rectChildren;
            for (int i = 0; i < children.Count; i++)
            {
                Sizes(children[i], axis, control, expand, out float min, out float preferred, out float flexible);
                if (alongOtherAxis)
                {
                    totalMin = Mathf.Max(min + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
                else
                {
                    totalMin += min + (i > 0 ? spacing : 0f);
                    totalPreferred += preferred + (i > 0 ? spacing : 0f);
                    totalFlexible += flexible;
                }
            }
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float alignment = GetAlignmentOnAxis(axis);
            bool alongOtherAxis = isVertical ^ (axis == 1);
            var children = rectChildren;
            if (m_ReverseArrangement) children.Reverse();
            if (alongOtherAxis)
            {
                float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (var child in children)
                {
                    Sizes(child, axis, control, expand, out float min, out float preferred, out float flexible);
                    float required = Mathf.Clamp(inner, min, flexible > 0f ? size : preferred);
                    float start = GetStartOffset(axis, required);
                    if (control) SetChildAlongAxis(child, axis, start, required);
                    else SetChildAlongAxis(child, axis, start + (required - child.sizeDelta[axis]) * alignment);
                }
                return;
            }
            float pos = axis == 0 ? padding.left : padding.top;
            float itemFlexibleMultiplier = 0f;
            float surplus = size - (axis == 0 ? m_TotalPreferredSize.x : m_TotalPreferredSize.y);
            float totalFlexible = axis == 0 ? m_TotalFlexibleSize.x : m_TotalFlexibleSize.y;
            if (surplus > 0f)
            {
                if (totalFlexible == 0f) pos = GetStartOffset(axis, (axis == 0 ? m_TotalPreferredSize.x : m_TotalPreferredSize.y) - (axis == 0 ? padding.horizontal : padding.vertical));
                else itemFlexibleMultiplier = surplus / totalFlexible;
            }
            foreach (var child in children)
            {
                Sizes(child, axis, control, expand, out float min, out float preferred, out float flexible);
                // When the rect is smaller than the total preferred size, every child still gets
                // its preferred size here, so the children overflow. UGUI instead lerps each child
                // between its min and preferred size by where the rect falls between the total min
                // and the total preferred size.
                float childSize = preferred + flexible * itemFlexibleMultiplier;
                if (control) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - child.sizeDelta[axis]) * alignment);
                pos += childSize + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, false);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, true);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing;
        [SerializeField] private Corner m_StartCorner;
        [SerializeField] private Axis m_StartAxis;
        [SerializeField] private Constraint m_Constraint;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set { m_CellSize = value; SetDirty(); } }
        public Vector2 spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }
        public Constraint constraint { get => m_Constraint; set { m_Constraint = value; SetDirty(); } }
        public int constraintCount { get => m_ConstraintCount; set { m_ConstraintCount = Mathf.Max(1, value); SetDirty(); } }

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(count / (float)m_ConstraintCount));
            float width = rectTransform.rect.width - padding.horizontal + spacing.x;
            return Mathf.Max(1, Mathf.FloorToInt(width / (cellSize.x + spacing.x)));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            int count = rectChildren.Count;
            // For Flexible, the column count here comes from the current width, and min equals
            // preferred. UGUI uses one column for the minimum width and the ceiling of the square
            // root of the child count for the preferred width.
            int columns = Mathf.Min(Columns(count), Mathf.Max(1, count));
            float width = padding.horizontal + columns * cellSize.x + (columns - 1) * spacing.x;
            SetLayoutInputForAxis(width, width, 0f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int count = rectChildren.Count;
            int columns = Columns(count);
            int rows = Mathf.CeilToInt(count / (float)columns);
            float height = padding.vertical + rows * cellSize.y + Mathf.Max(0, rows - 1) * spacing.y;
            SetLayoutInputForAxis(height, height, 0f, 1);
        }

        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);

        /// <summary>
        /// Cells always start at the upper-left corner inside the padding. UGUI also honours
        /// m_StartCorner and shifts the whole block of cells by childAlignment when the cells do
        /// not fill the rect.
        /// </summary>
        private void Place(int axis)
        {
            var children = rectChildren;
            int columns = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int column = m_StartAxis == Axis.Horizontal ? i % columns : i / Mathf.Max(1, Mathf.CeilToInt(children.Count / (float)columns));
                int row = m_StartAxis == Axis.Horizontal ? i / columns : i % Mathf.Max(1, Mathf.CeilToInt(children.Count / (float)columns));
                if (axis == 0) SetChildAlongAxis(children[i], 0, padding.left + (cellSize.x + spacing.x) * column, cellSize.x);
                else SetChildAlongAxis(children[i], 1, padding.top + (cellSize.y + spacing.y) * row, cellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] private FitMode m_HorizontalFit;
        [SerializeField] private FitMode m_VerticalFit;

        public FitMode verticalFit { get => m_VerticalFit; set { m_VerticalFit = value; SetDirty(); } }

        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);

        private void Fit(int axis)
        {
            var mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained || !(transform is RectTransform rect)) return;
            if (mode == FitMode.MinSize) rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetMinSize(rect, axis));
            else rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetPreferredSize(rect, axis));
        }

        protected void SetDirty()
        {
            if (transform is RectTransform rect) LayoutRebuilder.MarkLayoutForRebuild(rect);
        }

        protected override void OnEnable() => SetDirty();
        protected override void OnRectTransformDimensionsChange() => SetDirty();
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private AspectMode m_AspectMode;
        [SerializeField] private float m_AspectRatio = 1f;

        public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; UpdateRect(); } }
        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; UpdateRect(); } }

        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }

        /// <summary>
        /// The rect is resized only on enable, on a parent change and when a property is set. UGUI
        /// also updates it when its own rect changes size.
        /// </summary>
        protected override void OnEnable() => UpdateRect();
        protected override void OnTransformParentChanged() => UpdateRect();

        private void UpdateRect()
        {
            if (!isActiveAndEnabled || !(transform is RectTransform rect) || m_AspectRatio <= 0f) return;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                {
                    var parentSize = rect.parent is RectTransform parent ? parent.rect.size : Vector2.zero;
                    var size = parentSize;
                    bool wider = parentSize.y * m_AspectRatio < parentSize.x;
                    if (wider ^ (m_AspectMode == AspectMode.FitInParent)) size.y = parentSize.x / m_AspectRatio;
                    else size.x = parentSize.y * m_AspectRatio;
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.anchoredPosition = Vector2.zero;
                    rect.sizeDelta = size - parentSize;
                    break;
                }
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        [SerializeField] private ScaleMode m_UiScaleMode;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] private float m_MatchWidthOrHeight;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] private float m_DynamicPixelsPerUnit = 1f;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }

        protected override void OnEnable() => Handle();

        protected virtual void Update() => Handle();

        /// <summary>Sets the canvas scale factor from the screen size as the scale mode says.</summary>
        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            // ConstantPhysicalSize keeps the fixed m_ScaleFactor here. UGUI derives that factor
            // from the screen DPI and the physical unit. UGUI also writes the reference pixels per
            // unit to the canvas, which this stub never does.
            float factor = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                float width = Screen.width / m_ReferenceResolution.x;
                float height = Screen.height / m_ReferenceResolution.y;
                switch (m_ScreenMatchMode)
                {
                    case ScreenMatchMode.Expand: factor = Mathf.Min(width, height); break;
                    case ScreenMatchMode.Shrink: factor = Mathf.Max(width, height); break;
                    default:
                        float log = Mathf.Lerp(Mathf.Log(width, 2f), Mathf.Log(height, 2f), m_MatchWidthOrHeight);
                        factor = Mathf.Pow(2f, log);
                        break;
                }
            }
            if (factor > 0f && !Mathf.Approximately(canvas.scaleFactor, factor)) canvas.scaleFactor = factor;
        }
    }
}
