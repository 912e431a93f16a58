/*
 * Shows a frame-rate readout in the bottom-left corner through IMGUI. Bootstrap creates one
 * persistent host after a scene loads. Update counts frames and, about every half second, turns
 * the count into a rate and rebuilds the text when the setting allows it. OnGUI builds the style
 * lazily, measures the text once per change, and draws a dark backdrop with the label on top.
 */
using System.Globalization;

using UnityEngine;

namespace CallaDex.UI
{
    public sealed class FpsOverlay : MonoBehaviour
    {
        /// <summary>
        /// Minimum length of a measuring window. The rate divides the frame count by the real
        /// elapsed unscaled time, so a long frame only widens the window.
        /// </summary>
        private const float TextRefreshSeconds = 0.5f;
        private const int FontSize = 12;
        private const float Margin = 8f;
        private const float Padding = 6f;

        private static FpsOverlay instance;

        private GUIStyle style;
        private Font font;
        private Vector2 textSize;
        private int frames;
        private float frameWindowStart;
        private string text = string.Empty;

        public string Text => text;
        public static FpsOverlay Instance => instance;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Bootstrap()
        {
            if (instance != null) return;

            var host = new GameObject("FpsOverlay");
            // DontDestroyOnLoad keeps the overlay across scene loads, and DontSave keeps the host
            // out of saved scenes.
            DontDestroyOnLoad(host);
            host.hideFlags = HideFlags.DontSave;
            instance = host.AddComponent<FpsOverlay>();
        }

        void Awake()
        {
            frameWindowStart = Time.unscaledTime;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        private static bool Visible => Core.GameSettings.Current.showFps;

        void Update()
        {
            ++frames;

            float now = Time.unscaledTime;
            float window = now - frameWindowStart;
            if (window < TextRefreshSeconds) return;

            // Example: 31 frames over 0.52 s gives about 59.6, shown as FPS 60. The window resets
            // even while the overlay is hidden, so a reshown overlay starts from fresh counts.
            float value = frames / window;
            frames = 0;
            frameWindowStart = now;

            if (!Visible) return;

            text = Compose(value);
            // Zeroing the cached size makes OnGUI measure the new text on its next draw.
            textSize = Vector2.zero;
        }

        public static string Compose(float fps)
        {
            return "FPS " + fps.ToString("F0", CultureInfo.InvariantCulture);
        }

        void OnGUI()
        {
            if (!Visible || string.IsNullOrEmpty(text)) return;

            // GUI.skin can only be read inside OnGUI, so the style is built here on the first draw
            // rather than in Awake.
            if (style == null)
            {
                font = JourneyTypography.KoreanFallback.sourceFontFile;
                style = new GUIStyle(GUI.skin.label)
                {
                    fontSize = FontSize,
                    alignment = TextAnchor.UpperLeft,
                    richText = false,
                    wordWrap = false,
                    normal = { textColor = new Color(0.92f, 0.92f, 0.92f, 1f) },
                };
                if (font != null) style.font = font;
            }

            if (textSize == Vector2.zero)
                textSize = style.CalcSize(new GUIContent(text));

            // The IMGUI origin is top-left, so the backdrop sits Margin above the bottom edge. For
            // example, text measuring 50×16 gives a 62×28 box at y = Screen.height − 36.
            var backdrop = new Rect(
                Margin,
                Screen.height - Margin - textSize.y - 2f * Padding,
                textSize.x + 2f * Padding,
                textSize.y + 2f * Padding);

            var previous = GUI.color;
            GUI.color = new Color(0f, 0f, 0f, 0.55f);
            GUI.DrawTexture(backdrop, Texture2D.whiteTexture);
            // Restoring the colour keeps later GUI drawing from being tinted.
            GUI.color = previous;

            GUI.Label(new Rect(backdrop.x + Padding, backdrop.y + Padding, textSize.x, textSize.y), text, style);
        }
    }
}
