/*
 * Builds a world-space countdown marker that lies flat on the ground at a pending enemy spawn
 * slot, and refreshes it from server time. Create assembles a tiny world-space canvas holding a
 * ring graphic and a label. Present hides the marker once the slot stops being pending or its
 * warning time has passed. Otherwise Present sets the ring's fill, a pulsing alpha and the
 * role-colored countdown text. EnemySpawnRingGraphic rebuilds its arc mesh only when Progress
 * really changes.
 */
using CallaDex.Network.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class EnemySpawnGroundWarning : MonoBehaviour
    {
        private EnemySpawnRingGraphic ring;
        private TMP_Text label;

        public static EnemySpawnGroundWarning Create(Transform parent, SpawnSlot slot, PhysicsScene physics)
        {
            // The marker goes on layer 2, and the ground probe's mask ~4 clears exactly bit 2, so
            // that layer is ignored by the probe.
            var root = new GameObject($"Enemy warning {slot.InstanceId}", typeof(RectTransform), typeof(Canvas)) { layer = 2 };
            root.transform.SetParent(parent, false);
            var rect = (RectTransform)root.transform;
            // A 240-unit canvas scaled by 0.01 makes the marker 2.4 world units across.
            rect.sizeDelta = new Vector2(240f, 240f); rect.localScale = Vector3.one * .01f;
            root.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var group = root.AddComponent<CanvasGroup>(); group.blocksRaycasts = false; group.interactable = false;
            var component = root.AddComponent<EnemySpawnGroundWarning>();
            var ringRect = JourneyUi.Rect(rect, "Ring", Vector2.zero, Vector2.one, default, default);
            component.ring = ringRect.gameObject.AddComponent<EnemySpawnRingGraphic>(); component.ring.raycastTarget = false;
            bool legacy = slot.Role == BanditRole.Legacy;
            // Legacy slots get a narrower band from 0.30 to 0.70. Other roles get 0.20 to 0.80
            // with zero line and paragraph spacing so the name and the countdown both fit.
            component.label = JourneyUi.Label(rect, "Countdown", "", 30f, new Vector2(.15f, legacy ? .30f : .20f), new Vector2(.85f, legacy ? .7f : .8f), TextAlignmentOptions.Center);
            if (!legacy) { component.label.lineSpacing = 0f; component.label.paragraphSpacing = 0f; }
            component.label.color = JourneyTheme.Danger;
            var point = new Vector3(slot.X, .05f, slot.Z);
            // Probes straight down from 4 units up, over 12 units. A hit counts only if the
            // surface faces mostly upward (normal y above 0.5), so walls and steep slopes keep the
            // default height of 0.05. The 0.05 lift keeps the ring above the surface.
            if (physics.Raycast(new Vector3(slot.X, 4f, slot.Z), Vector3.down, out RaycastHit hit, 12f, ~4, QueryTriggerInteraction.Ignore) && hit.normal.y > .5f) point.y = hit.point.y + .05f;
            // Rotating 90 degrees about X lays the canvas flat, facing up.
            rect.SetPositionAndRotation(point, Quaternion.Euler(90f, 0f, 0f));
            return component;
        }

        public void Present(SpawnSlot slot, double serverNow)
        {
            double remaining = slot.WarnUntil - serverNow;
            bool visible = slot.Status == SpawnSlotStatus.Pending && remaining > 0; gameObject.SetActive(visible); if (!visible) return;
            // Fill is remaining time over a fixed 5 seconds, clamped. With 2.5 s left the ring is
            // half full. A longer warning shows a full ring until it drops below 5 s.
            ring.Progress = Mathf.Clamp01((float)(remaining / 5d));
            var color = slot.Role == BanditRole.Legacy ? new Color(.86f, .22f, .12f) : EnemyRoleDisplay.Color(slot.Role);
            // Alpha swings between 0.35 and 0.95 on unscaled time, so the pulse continues while
            // the time scale is zero.
            color.a = .65f + .3f * Mathf.Sin(Time.unscaledTime * 8f); ring.color = color;
            label.color = slot.Role == BanditRole.Legacy ? JourneyTheme.Danger : EnemyRoleDisplay.Color(slot.Role);
            label.text = $"{EnemyRoleDisplay.Name(slot.Role)}\n{remaining:0.0}초";
        }
    }

    public sealed class EnemySpawnRingGraphic : MaskableGraphic
    {
        private float progress = 1f;
        /// <summary>
        /// An approximately equal value is ignored, so the mesh is rebuilt only on a visible
        /// change.
        /// </summary>
        public float Progress { get => progress; set { if (Mathf.Approximately(progress, value)) return; progress = value; SetVerticesDirty(); } }
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            // The outer radius is 48% of the shorter side and the band is 9 units thick. At 240
            // units that runs from 106.2 to 115.2.
            mesh.Clear(); Rect area = rectTransform.rect; float outer = Mathf.Min(area.width, area.height) * .48f, inner = outer - 9f;
            // Progress 0.5 draws 32 of the 64 segments. Progress 0.51 gives 33, and the last of
            // them is partial.
            const int steps = 64; int visible = Mathf.CeilToInt(steps * progress);
            for (int i = 0; i < visible; i++)
            {
                // The end angle is capped at steps times progress, so the last segment stops
                // exactly at the fill fraction. Using Sin for x and Cos for y starts the arc at
                // the top and runs it clockwise.
                float a = i * Mathf.PI * 2f / steps, b = Mathf.Min(i + 1, steps * progress) * Mathf.PI * 2f / steps;
                Vector2 c = new(Mathf.Sin(a), Mathf.Cos(a)), d = new(Mathf.Sin(b), Mathf.Cos(b)); int first = mesh.currentVertCount;
                mesh.AddVert(area.center + c * inner, color, Vector2.zero); mesh.AddVert(area.center + c * outer, color, Vector2.zero);
                mesh.AddVert(area.center + d * outer, color, Vector2.zero); mesh.AddVert(area.center + d * inner, color, Vector2.zero);
                // Each segment is a quad of inner and outer vertices, split into two triangles.
                mesh.AddTriangle(first, first + 1, first + 2); mesh.AddTriangle(first, first + 2, first + 3);
            }
        }
    }
}
