// Stand-in for UGUI's graphics: UIBehaviour, Graphic/MaskableGraphic with VertexHelper meshes rebuilt before render, Image, RawImage, Text, Shadow/Outline, Mask/RectMask2D.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
        public Vector4 uv2;
        public Vector4 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector4.zero, uv1 = Vector4.zero, uv2 = Vector4.zero, uv3 = Vector4.zero
        };
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }

        public virtual bool IsActive() => isActiveAndEnabled;

        internal void RectTransformDimensionsChanged() => OnRectTransformDimensionsChange();
    }
}

namespace UnityEngine.UI
{
    public sealed class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public VertexHelper() { }

        public int currentVertCount => vertices.Count;

        public void Clear() { vertices.Clear(); indices.Clear(); }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent)
            => vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
            => AddVert(position, color, uv0, Vector4.zero, Vector3.back, new Vector4(1f, 0f, 0f, -1f));

        public void AddVert(UIVertex v) => vertices.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        /// <summary>
        /// Dispose only empties the two lists, and the helper stays usable afterwards; Unity's
        /// VertexHelper returns its pooled lists on Dispose and cannot be filled again.
        /// </summary>
        public void Dispose() => Clear();

        internal List<UIVertex> Vertices => vertices;
        internal List<int> Indices => indices;
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4 }

    /// <summary>The graphics and layouts marked dirty, rebuilt by Canvas.ForceUpdateCanvases / the pre-render step.</summary>
    public static class CanvasUpdateRegistry
    {
        private static readonly List<Graphic> graphics = new List<Graphic>();
        private static readonly List<RectTransform> layouts = new List<RectTransform>();

        internal static void MarkGraphic(Graphic graphic) { if (!graphics.Contains(graphic)) graphics.Add(graphic); }
        internal static void MarkLayout(RectTransform rect) { if (rect != null && !layouts.Contains(rect)) layouts.Add(rect); }

        internal static void PerformUpdate()
        {
            var layoutBatch = layouts.ToArray();
            layouts.Clear();
            foreach (var rect in layoutBatch) if (rect != null) LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            var batch = graphics.ToArray();
            graphics.Clear();
            foreach (var graphic in batch)
            {
                if (graphic == null || !graphic.IsActive()) continue;
                // Graphics are rebuilt only for the PreRender step, after every marked layout has
                // been rebuilt. Unity's registry runs each registered element through Prelayout,
                // Layout, PostLayout, PreRender and LatePreRender in turn.
                try { graphic.Rebuild(CanvasUpdate.PreRender); }
                catch (Exception exception) { Debug.LogException(exception, graphic); }
            }
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        private static Material sharedDefaultMaterial;

        [SerializeField] private Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Vector4 m_RaycastPadding;
        [NonSerialized] private bool verticesDirty = true;
        [NonSerialized] private bool materialDirty = true;
        [NonSerialized] private readonly List<UIVertex> lastVertices = new List<UIVertex>();

        public static Material defaultGraphicMaterial => sharedDefaultMaterial ??= new Material(Shader.Find("UI/Default"));
        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering
        {
            get
            {
                var current = material;
                foreach (var modifier in GetComponents<IMaterialModifier>()) current = modifier.GetModifiedMaterial(current);
                return current;
            }
        }

        public virtual Texture mainTexture => Texture2D.whiteTexture;

        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (rectTransform != null) CanvasUpdateRegistry.MarkLayout(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            verticesDirty = true;
            CanvasUpdateRegistry.MarkGraphic(this);
        }

        public virtual void SetMaterialDirty()
        {
            materialDirty = true;
            CanvasUpdateRegistry.MarkGraphic(this);
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            if (verticesDirty)
            {
                UpdateGeometry();
                verticesDirty = false;
            }
            if (materialDirty)
            {
                UpdateMaterial();
                materialDirty = false;
            }
        }

        protected virtual void UpdateGeometry()
        {
            using (var helper = new VertexHelper())
            {
                if (rectTransform != null && rectTransform.rect.width >= 0f && rectTransform.rect.height >= 0f) OnPopulateMesh(helper);
                else helper.Clear();
                foreach (var modifier in GetComponents<IMeshModifier>()) modifier.ModifyMesh(helper);
                lastVertices.Clear();
                lastVertices.AddRange(helper.Vertices);
                canvasRenderer.SetGeometry(helper.Vertices, helper.Indices);
            }
        }

        protected virtual void UpdateMaterial()
        {
            canvasRenderer.SetMaterial(materialForRendering, mainTexture);
        }

        /// <summary>A quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Returns the RectTransform's rect unchanged, or an empty rect if there is none. Unity
        /// snaps the corners to pixels when the canvas is pixel perfect.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();

        public virtual void SetNativeSize() { }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            // Only raycast filters on this GameObject are consulted. Unity's Graphic.Raycast also
            // walks up through the parent transforms and asks their filters.
            foreach (var filter in GetComponents<ICanvasRaycastFilter>())
            {
                if (filter is Behaviour behaviour && !behaviour.enabled) continue;
                if (!filter.IsRaycastLocationValid(sp, eventCamera)) return false;
            }
            return CanvasGroup.GroupsAllow(transform, group => group.blocksRaycasts);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
            => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            // The colour is set on the renderer at once, so duration and ignoreTimeScale have no
            // effect. Unity tweens the renderer colour over the duration.
            var current = canvasRenderer.GetColor();
            var next = new Color(useRGB ? targetColor.r : current.r, useRGB ? targetColor.g : current.g, useRGB ? targetColor.b : current.b,
                useAlpha ? targetColor.a : current.a);
            canvasRenderer.SetColor(next);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GraphicRegistry.Register(this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            GraphicRegistry.Unregister(this);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            GraphicRegistry.Unregister(this);
            base.OnDestroy();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetVerticesDirty();
        }

        protected override void OnTransformParentChanged() => SetAllDirty();

        Transform ICanvasElement.transform => transform;
    }

    public static class GraphicRegistry
    {
        private static readonly List<Graphic> graphics = new List<Graphic>();

        internal static void Register(Graphic graphic) { if (!graphics.Contains(graphic)) graphics.Add(graphic); }
        internal static void Unregister(Graphic graphic) => graphics.Remove(graphic);

        internal static IReadOnlyList<Graphic> All => graphics;
    }

    public interface IMaskable
    {
        void RecalculateMasking();
    }

    public interface IClippable
    {
        void RecalculateClipping();
    }

    public abstract class MaskableGraphic : Graphic, IMaskable, IClippable, IMaterialModifier
    {
        [SerializeField] private bool m_Maskable = true;

        /// <summary>
        /// The base material is returned as it is, so no stencil masking is applied. Unity's
        /// MaskableGraphic swaps in a stencil material while it sits under a Mask.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
        public virtual void RecalculateMasking() => SetMaterialDirty();
        /// <summary>
        /// Empty here; Unity's version refreshes the clipping from the nearest RectMask2D.
        /// </summary>
        public virtual void RecalculateClipping() { }
    }

    public class Image : MaskableGraphic, ICanvasRaycastFilter, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private float m_AlphaHitTestMinimumThreshold;
        [SerializeField] private bool m_UseSpriteMesh;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get => m_PreserveAspect; set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { m_FillMethod = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public int fillOrigin { get => m_FillOrigin; set { m_FillOrigin = value; SetVerticesDirty(); } }
        public float pixelsPerUnitMultiplier { get => m_PixelsPerUnitMultiplier; set { m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value); SetVerticesDirty(); } }

        public override Texture mainTexture => overrideSprite != null && overrideSprite.texture != null ? overrideSprite.texture : base.mainTexture;

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) / Mathf.Max(0.01f, pixelsPerUnitMultiplier);
        }

        /// <summary>
        /// Every point counts as a hit. Unity rejects points where the sprite's alpha falls below
        /// alphaHitTestMinimumThreshold.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float preferredWidth => overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnitMultiplier : 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnitMultiplier : 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Sliced and tiled images draw as one plain quad with UVs from 0 to 1, whatever the
            // sprite's borders or its rect in the atlas. Unity builds separate meshes for each
            // type and takes UVs from the sprite.
            if (type != Type.Filled || fillAmount >= 1f) { base.OnPopulateMesh(vh); return; }
            // A filled image shows the fillAmount share of its rect from the origin edge.
            vh.Clear();
            if (fillAmount <= 0f) return;
            var r = GetPixelAdjustedRect();
            // Only horizontal and vertical fills cut the rect: at fillAmount 0.25 on a rect 200
            // wide, the quad is 50 wide. Radial fills still draw the whole rect, whereas Unity
            // draws a pie segment.
            if (fillMethod == FillMethod.Horizontal)
            {
                float w = r.width * fillAmount;
                r = fillOrigin == 1 ? new Rect(r.xMax - w, r.y, w, r.height) : new Rect(r.x, r.y, w, r.height);
            }
            else if (fillMethod == FillMethod.Vertical)
            {
                float h = r.height * fillAmount;
                r = fillOrigin == 1 ? new Rect(r.x, r.yMax - h, r.width, h) : new Rect(r.x, r.y, r.width, h);
            }
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
        /// <summary>
        /// There is no OnPopulateMesh override, so the mesh always uses UVs 0 to 1 and uvRect has
        /// no effect on it. Unity maps uvRect onto the quad's UVs.
        /// </summary>
        public Rect uvRect { get => m_UVRect; set { if (m_UVRect == value) return; m_UVRect = value; SetVerticesDirty(); } }

        public override Texture mainTexture => m_Texture != null ? m_Texture : base.mainTexture;

        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Font m_Font;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private bool m_AlignByGeometry;

        public virtual string text { get => m_Text; set { value ??= string.Empty; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool supportRichText { get => m_RichText; set { m_RichText = value; SetVerticesDirty(); } }
        public float lineSpacing { get => m_LineSpacing; set { m_LineSpacing = value; SetVerticesDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { m_HorizontalOverflow = value; SetVerticesDirty(); } }

        public override Texture mainTexture => m_Font != null && m_Font.material != null && m_Font.material.mainTexture != null ? m_Font.material.mainTexture : base.mainTexture;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        /// <summary>
        /// Sizes come from the fixed per-character advances in TextMetrics rather than from the
        /// font. For example, "ab" at size 14 gives 14 wide. Unity measures the text with a
        /// TextGenerator.
        /// </summary>
        public virtual float preferredWidth => TextMetrics.Measure(m_Text, m_FontSize, supportRichText, float.PositiveInfinity).x;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => TextMetrics.Measure(m_Text, m_FontSize, supportRichText,
            horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : float.PositiveInfinity).y * lineSpacing;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (string.IsNullOrEmpty(m_Text)) return;
            // Non-empty text draws a single quad in the text colour over the whole rect, and no
            // glyphs. Unity builds one quad for each glyph with the font's texture.
            base.OnPopulateMesh(toFill);
        }
    }

    /// <summary>Plain text measuring shared by Text and TMP: half an em for narrow characters, a full em for wide ones.</summary>
    internal static class TextMetrics
    {
        internal static float Advance(char ch, float size)
        {
            if (ch == '\n' || ch == '\r') return 0f;
            if (ch == ' ') return size * 0.25f;
            if (ch == '\t') return size;
            return ch < 0x1100 ? size * 0.5f : size;
        }

        internal static string StripTags(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('<') < 0) return text ?? string.Empty;
            var builder = new System.Text.StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '<')
                {
                    int close = text.IndexOf('>', i + 1);
                    if (close > i && close - i < 128 && text.IndexOf('<', i + 1, close - i - 1) < 0)
                    {
                        string tag = text.Substring(i + 1, close - i - 1);
                        if (tag.Equals("br", StringComparison.OrdinalIgnoreCase)) builder.Append('\n');
                        i = close;
                        continue;
                    }
                }
                builder.Append(text[i]);
            }
            return builder.ToString();
        }

        internal static Vector2 Measure(string text, float size, bool rich, float wrapWidth)
        {
            var plain = rich ? StripTags(text) : text ?? string.Empty;
            if (plain.Length == 0) return Vector2.zero;
            float line = 0f, widest = 0f;
            int lines = 1;
            foreach (char ch in plain)
            {
                if (ch == '\n') { widest = Mathf.Max(widest, line); line = 0f; lines++; continue; }
                float advance = Advance(ch, size);
                if (line + advance > wrapWidth && line > 0f) { widest = Mathf.Max(widest, line); line = 0f; lines++; }
                line += advance;
            }
            widest = Mathf.Max(widest, line);
            return new Vector2(widest, lines * size * 1.2f);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic => GetComponent<Graphic>();

        public abstract void ModifyMesh(VertexHelper vh);

        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor { get => m_EffectColor; set { m_EffectColor = value; graphic?.SetVerticesDirty(); } }
        public Vector2 effectDistance { get => m_EffectDistance; set { m_EffectDistance = value; graphic?.SetVerticesDirty(); } }
        public bool useGraphicAlpha { get => m_UseGraphicAlpha; set { m_UseGraphicAlpha = value; graphic?.SetVerticesDirty(); } }

        /// <summary>Adds a copy of the mesh offset by effectDistance in effectColor, under the original.</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            AddCopy(vh, effectDistance);
        }

        protected void AddCopy(VertexHelper vh, Vector2 offset)
        {
            var verts = new List<UIVertex>(vh.Vertices);
            var tris = new List<int>(vh.Indices);
            int start = verts.Count;
            foreach (var v in verts)
            {
                var copy = v;
                copy.position += new Vector3(offset.x, offset.y, 0f);
                Color32 c = effectColor;
                if (useGraphicAlpha) c.a = (byte)(c.a * v.color.a / 255);
                copy.color = c;
                vh.AddVert(copy);
            }
            foreach (int index in tris) vh.Indices.Add(index + start);
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var d = effectDistance;
            AddCopy(vh, new Vector2(d.x, d.y));
            AddCopy(vh, new Vector2(d.x, -d.y));
            AddCopy(vh, new Vector2(-d.x, d.y));
            AddCopy(vh, new Vector2(-d.x, -d.y));
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour, ICanvasRaycastFilter, IMaterialModifier
    {
        [SerializeField] private bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
            => !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);

        /// <summary>
        /// The material passes through unchanged, so the Mask neither clips its children nor hides
        /// its own graphic, whatever showMaskGraphic says. Unity makes stencil materials here.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour, ICanvasRaycastFilter, IClipper
    {
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// In this stub the component only limits raycasts to its rect. Unity's RectMask2D also
        /// clips the graphics beneath it to that rect.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
            => !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
    }

    /// <summary>
    /// Declares no members; Unity's IClipper has PerformClipping.
    /// </summary>
    public interface IClipper
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>Gives the text stand-ins in other namespaces the shared character advance.</summary>
    internal static class TextMetricsAccess
    {
        internal static float Advance(char ch, float size) => TextMetrics.Advance(ch, size);
    }
}
