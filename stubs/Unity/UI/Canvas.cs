// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer and their enums: canvases size their root rect to the screen and rebuild dirty graphics before render.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        private static readonly List<Canvas> active = new List<Canvas>();
        private RenderMode mode = RenderMode.ScreenSpaceOverlay;
        private float scale = 1f;

        public static event WillRenderCanvases willRenderCanvases;
        public static event WillRenderCanvases preWillRenderCanvases;

        public RenderMode renderMode { get => mode; set { mode = value; FitToScreen(); } }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool vertexColorAlwaysGammaSpace { get; set; }

        public float scaleFactor
        {
            get => isRootCanvas ? scale : rootCanvas.scaleFactor;
            set { scale = Mathf.Max(0.0001f, value); FitToScreen(); }
        }

        public bool isRootCanvas
        {
            get
            {
                var p = transform != null ? transform.parent : null;
                return p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform != null ? transform.parent : null; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        internal override void OnEngineEnable()
        {
            if (!active.Contains(this)) active.Add(this);
            FitToScreen();
        }

        internal override void OnEngineDisable() => active.Remove(this);

        internal override void OnEngineDestroyed() => active.Remove(this);

        /// <summary>A root screen-space canvas covers the screen: its rect is the screen divided by the scale factor.</summary>
        internal void FitToScreen()
        {
            if (gameObject == null || !isRootCanvas || renderMode == RenderMode.WorldSpace) return;
            if (!(transform is RectTransform rect)) return;
            float width = Screen.width;
            float height = Screen.height;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(width / scale, height / scale);
            rect.localScale = new Vector3(scale, scale, scale);
            // Only an overlay canvas is positioned, at the screen centre. Unity also places a
            // ScreenSpaceCamera canvas planeDistance in front of its worldCamera, which this stub
            // never does, so planeDistance and worldCamera are stored but not used for layout.
            if (renderMode == RenderMode.ScreenSpaceOverlay) rect.position = new Vector3(width * 0.5f, height * 0.5f, 0f);
        }

        /// <summary>Runs the pre-render step now: willRenderCanvases, then layout and graphic rebuilds.</summary>
        public static void ForceUpdateCanvases() => RenderCanvases();

        /// <summary>The step before render the player loop runs at the end of each frame.</summary>
        public static void RenderCanvases()
        {
            foreach (var canvas in active.ToArray()) if (canvas != null) canvas.FitToScreen();
            preWillRenderCanvases?.Invoke();
            willRenderCanvases?.Invoke();
            UI.CanvasUpdateRegistry.PerformUpdate();
        }
    }

    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

        internal static bool GroupsAllow(Transform start, Func<CanvasGroup, bool> rule)
        {
            for (var t = start; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!rule(group)) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;
        private float alpha = 1f;
        /// <summary>
        /// Colour, alpha, material, texture and geometry are only stored in this stub and nothing
        /// is drawn, whereas Unity's CanvasRenderer renders them.
        /// </summary>
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public Texture texture { get; private set; }
        public Material material { get; private set; }

        public void SetColor(Color value) => color = value;
        public Color GetColor() => color;
        public void SetAlpha(float value) => alpha = value;
        public void SetMaterial(Material value, Texture tex) { material = value; texture = tex; }

        /// <summary>The geometry the owning graphic populated last.</summary>
        internal void SetGeometry(List<UIVertex> verts, List<int> tris)
        {
            vertices.Clear();
            vertices.AddRange(verts);
            indices.Clear();
            indices.AddRange(tris);
        }
    }
}
