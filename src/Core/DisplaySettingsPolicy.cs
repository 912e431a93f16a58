using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// Which screen modes and window sizes the settings may choose on a platform. A size of (0, 0)
    /// means the display default.
    /// </summary>
    public static class DisplaySettingsPolicy
    {
        /// <summary>
        /// Full-screen window and windowed work everywhere; exclusive full screen only on Windows and
        /// a maximized window only on macOS.
        /// </summary>
        public static bool IsSupported(FullScreenMode mode, RuntimePlatform platform)
        {
            switch (mode)
            {
                case FullScreenMode.FullScreenWindow:
                case FullScreenMode.Windowed:
                    return true;
                case FullScreenMode.ExclusiveFullScreen:
                    return platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor;
                case FullScreenMode.MaximizedWindow:
                    return platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.OSXEditor;
                default:
                    return false;
            }
        }

        /// <summary>A mode the platform cannot show falls back to the full-screen window.</summary>
        public static FullScreenMode ResolveMode(FullScreenMode mode, RuntimePlatform platform)
            => IsSupported(mode, platform) ? mode : FullScreenMode.FullScreenWindow;

        /// <summary>
        /// The distinct sizes the display reports that fit on the desktop, smallest first. With none
        /// reported, the desktop size alone.
        /// </summary>
        public static List<Vector2Int> GetSizes(Resolution[] resolutions, Vector2Int desktop)
        {
            var sizes = new List<Vector2Int>();
            if (resolutions != null)
            {
                foreach (Resolution resolution in resolutions)
                {
                    var size = new Vector2Int(resolution.width, resolution.height);
                    if (size.x <= 0 || size.y <= 0 || size.x > desktop.x || size.y > desktop.y) continue;
                    if (!sizes.Contains(size)) sizes.Add(size);
                }
            }
            if (sizes.Count == 0) sizes.Add(desktop);
            sizes.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
            return sizes;
        }

        /// <summary>
        /// The requested size when it is offered, else the largest offered size that fits inside
        /// it, else the smallest offered size. (0, 0) or no sizes give the default.
        /// </summary>
        public static Vector2Int Resolve(Vector2Int requested, List<Vector2Int> sizes, Vector2Int defaultSize)
        {
            if (requested == Vector2Int.zero || sizes == null || sizes.Count == 0) return defaultSize;
            if (sizes.Contains(requested)) return requested;
            Vector2Int best = Vector2Int.zero;
            foreach (Vector2Int size in sizes)
            {
                if (size.x > requested.x || size.y > requested.y) continue;
                if (best == Vector2Int.zero || size.x * size.y > best.x * best.y) best = size;
            }
            if (best != Vector2Int.zero) return best;
            Vector2Int smallest = sizes[0];
            foreach (Vector2Int size in sizes)
                if (size.x * size.y < smallest.x * smallest.y) smallest = size;
            return smallest;
        }

        /// <summary>The display default is the desktop size on every platform.</summary>
        public static Vector2Int DefaultSize(Vector2Int desktop, RuntimePlatform platform) => desktop;
    }
}
