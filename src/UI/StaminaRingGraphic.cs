/*
 * Two stamina graphics that build their meshes through HudArcMesh and tint every vertex by the
 * graphic colour. StaminaRingGraphic draws a full-circle track with a fill running clockwise from
 * the top. StaminaArcGraphic draws a 100-degree band on the right side, from 40 to 140 degrees.
 * Its fill colour steps through green, yellow and red by thirds. In both, SetAmount clamps the
 * value and marks the vertices dirty only when the amount really changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class StaminaRingGraphic : MaskableGraphic
    {
        [SerializeField, Range(0, 1)] float amount;
        public float Amount => amount;

        public void SetAmount(float value)
        {
            value = Mathf.Clamp01(value);
            // Equal amounts return early, so no mesh rebuild is queued.
            if (Mathf.Approximately(amount, value)) return;
            amount = value;
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            Rect r = GetPixelAdjustedRect();
            // The radius is 0.46 of the rect's shorter side. A 100×80 rect gives 36.8.
            float radius = Mathf.Min(r.width, r.height) * .46f;
            if (radius <= 0) return;
            // The track is 6 units thick, and the fill sits 1 unit inside it on each side. A fill
            // amount of 0 draws nothing.
            HudArcMesh.Add(mesh, r.center, radius - 5, radius + 1, 0, 360, new Color32(32, 43, 40, 180) * color);
            HudArcMesh.Add(mesh, r.center, radius - 4, radius, 0, amount * 360, new Color32(240, 231, 205, 255) * color);
        }
    }

    /// <summary>남은 스태미너를 위험 임계 배경과 잔량 arc로 표시한다.</summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class StaminaArcGraphic : MaskableGraphic
    {
        static readonly Color Green = new Color32(139, 169, 133, 255);
        static readonly Color Yellow = new Color32(199, 180, 119, 255);
        static readonly Color Red = new Color32(184, 124, 115, 255);
        static readonly Color Track = new Color32(38, 49, 46, 180);

        [SerializeField, Range(0, 1)] float amount = 1;

        public float Amount => amount;

        public Color ColorAt(float ratio)
        {
            // A ratio of 0.7 is green, 0.5 is yellow and 0.2 is red.
            if (ratio >= 2.0f / 3.0f) return Green;
            return ratio >= 1.0f / 3.0f ? Yellow : Red;
        }

        public void SetAmount(float value)
        {
            value = Mathf.Clamp01(value);
            if (Mathf.Approximately(amount, value)) return;
            amount = value;
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            Rect r = GetPixelAdjustedRect();
            float radius = Mathf.Min(r.width, r.height) * .45f;
            if (radius <= 0f) return;
            // 잔량은 빈 구간에서 시계 방향으로 채워지고 배경 트랙은 뒤에 남는다.
            float filled = 40f + 100f * (1f - amount);
            HudArcMesh.Add(mesh, r.center, radius - 7f, radius + 1f, 40f, 140f, Track * color);
            HudArcMesh.Add(mesh, r.center, radius - 5f, radius - 1f, filled, 140f, ColorAt(amount) * color);
        }
    }
}
