// Stand-in for Unity's screen, cursor, quality, system and render settings: a 1920x1080 display that exists
// (the graphics device is not Null), state kept as set.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public struct RefreshRate : IEquatable<RefreshRate>
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0.0 : numerator / (double)denominator;
        public bool Equals(RefreshRate other) => value == other.value;
        public override string ToString() => value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        private int m_Width;
        private int m_Height;
        private RefreshRate m_RefreshRate;

        public int width { get => m_Width; set => m_Width = value; }
        public int height { get => m_Height; set => m_Height = value; }

        internal static Resolution Make(int w, int h, int hz) => new Resolution { m_Width = w, m_Height = h, m_RefreshRate = new RefreshRate { numerator = (uint)hz, denominator = 1 } };
        public override string ToString() => m_Width + " x " + m_Height + " @ " + m_RefreshRate + "Hz";
    }

    public sealed class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        public static int width => s_Width;
        public static int height => s_Height;
        /// <summary>
        /// This is fixed at 1920 x 1080 and 60 Hz here and does not follow SetResolution, while
        /// Unity reports the display's actual mode.
        /// </summary>
        public static Resolution currentResolution => Resolution.Make(1920, 1080, 60);
        /// <summary>
        /// This is a fixed list of four modes, unlike Unity, which lists the modes the monitor
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            Resolution.Make(1280, 720, 60), Resolution.Make(1366, 768, 60), Resolution.Make(1600, 900, 60), Resolution.Make(1920, 1080, 60)
        };
        public static FullScreenMode fullScreenMode { get => s_Mode; set => s_Mode = value; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) => SetResolution(width, height, fullscreenMode, default(RefreshRate));
        /// <summary>
        /// This only stores the size and mode and ignores preferredRefreshRate, while Unity uses
        /// that rate when it picks the display mode.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            if (width > 0) s_Width = width;
            if (height > 0) s_Height = height;
            s_Mode = fullscreenMode;
        }
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        internal static Texture2D texture;
        internal static Vector2 hotspot;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }

    public sealed class QualitySettings
    {
        private static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int s_Level = 3;

        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index >= 0 && index < s_Names.Length) s_Level = index;
        }
        public static int vSyncCount { get; set; } = 1;
    }

    public sealed class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        /// <summary>
        /// This is always Vulkan here, while Unity reports the graphics API the player actually
        /// runs on.
        /// </summary>
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Vulkan;
    }

    public sealed class GL
    {
        public static bool invertCulling { get; set; }
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;
        public const int LINES = 1;
        public const int LINE_STRIP = 2;
    }

    public sealed class DynamicGI
    {
        /// <summary>
        /// This does nothing here, while Unity schedules an update of the environment lighting.
        /// </summary>
        public static void UpdateEnvironment() { }
    }

    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
    }

    public class Terrain : Behaviour
    {
        public bool drawHeightmap { get; set; } = true;
    }

    public sealed class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
    }
}

namespace UnityEngine.Profiling
{
}

namespace Unity.Profiling
{
    // No profiler is attached: Begin and End mark nothing.
    public readonly struct ProfilerMarker
    {
        private readonly string name;

        public ProfilerMarker(string name) { this.name = name; }

        public void Begin() { }
        public void End() { }
        public AutoScope Auto() => new AutoScope(this);

        public readonly struct AutoScope : IDisposable
        {
            private readonly ProfilerMarker marker;
            internal AutoScope(ProfilerMarker marker) { this.marker = marker; marker.Begin(); }
            public void Dispose() => marker.End();
        }
    }
}
