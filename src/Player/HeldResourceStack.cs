/*
 * Shows a carried resource as a stack of mesh objects. The constructor records the local poses of
 * the supplied objects and takes the first one with a mesh and renderer as the template.
 * RefreshModel chooses the mesh, materials, scale and rotation that Show uses to fill and lay out
 * slots. Show grows the slot list on demand, hides slots past the requested amount and snapshots
 * the result, which ApplyViewScale rescales and AlignAboveHand shifts onto a first-person hand.
 * Dispose hides the supplied objects and destroys only the created ones.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Items;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>플레이어 손의 자원 시각 전용 보드.</summary>
    internal sealed class HeldResourceStack : IDisposable
    {
        private readonly ItemDefinition definition;
        private readonly List<GameObject> slots;
        /// <summary>
        /// Slots below this index are the supplied objects, null entries included; slots at or
        /// above it were created by Show.
        /// </summary>
        private readonly int authoredCount;
        private readonly MeshFilter template;
        private readonly MeshRenderer templateRenderer;
        private readonly Pose templatePose;
        private Mesh mesh;
        private Vector3 baseScale;
        private Quaternion baseRotation;
        private Material[] materials;
        private int visibleCount;

        /// <summary>
        /// Holds constructor-time poses of non-null supplied objects only, while displayed holds
        /// every slot's pose as Show left it.
        /// </summary>
        private readonly List<Pose> authored = new List<Pose>();
        private readonly List<Pose> displayed = new List<Pose>();
        /// <summary>
        /// Per-axis limit in units for the laid-out stack; Layout shrinks the whole stack uniformly
        /// to fit.
        /// </summary>
        internal static readonly Vector3 MaxSize = new Vector3(0.48f, 0.46f, 0.4f);

        public ResourceType Type => definition.ResourceType;
        public bool IsValid => template != null && template.sharedMesh != null && templateRenderer != null;

        public HeldResourceStack(ItemDefinition definition, GameObject[] originals)
        {
            this.definition = definition;
            slots = new List<GameObject>(originals);
            authoredCount = slots.Count;
            foreach (var g in slots)
            {
                if (g == null) continue;
                authored.Add(Pose.Read(g.transform));
                if (template != null) continue;
                var f = g.GetComponent<MeshFilter>(); var r = g.GetComponent<MeshRenderer>();
                if (f == null || f.sharedMesh == null || r == null) continue;
                template = f; templateRenderer = r; templatePose = Pose.Read(g.transform);
            }
        }

        /// <summary>
        /// Requires IsValid, since template is used unchecked. If the Stone or Sand prefab lacks a
        /// mesh or renderer, the template values set here stay.
        /// </summary>
        public void RefreshModel()
        {
            mesh = template.sharedMesh;
            materials = templateRenderer.sharedMaterials;
            baseScale = templatePose.Scale;
            baseRotation = templatePose.Rotation;
            // 지면에 놓인 Prefab 의 큰 Scale/Rotation 은 손 배치에 적합하지 않다.
            if (Type is ResourceType.Stone or ResourceType.Sand)
            {
                var e = definition.WorldPrefab;
                var m = e != null ? e.GetComponent<MeshFilter>()?.sharedMesh : null;
                var r = e != null ? e.GetComponent<MeshRenderer>() : null;
                if (m == null || r == null) return;
                mesh = m; materials = r.sharedMaterials;
                baseScale = Vector3.one * ResourceStackLayout.HeldScale(mesh, Type == ResourceType.Sand);
                baseRotation = Quaternion.identity;
            }
        }

        public void Show(int amount)
        {
            // Negative amounts become zero and hide every slot. Slots are only added, never
            // removed, so a smaller later amount deactivates the extras.
            amount = Mathf.Max(0, amount);
            visibleCount = amount;
            while (slots.Count < amount)
            {
                var g = new GameObject($"{Type}_{slots.Count + 1}", typeof(MeshFilter), typeof(MeshRenderer))
                { hideFlags = HideFlags.DontSave };
                g.SetActive(false);
                g.layer = template.gameObject.layer;
                g.transform.SetParent(template.transform.parent, false);
                var r = g.GetComponent<MeshRenderer>();
                r.shadowCastingMode = templateRenderer.shadowCastingMode;
                r.receiveShadows = templateRenderer.receiveShadows;
                r.renderingLayerMask = templateRenderer.renderingLayerMask;
                r.lightProbeUsage = templateRenderer.lightProbeUsage;
                r.reflectionProbeUsage = templateRenderer.reflectionProbeUsage;
                slots.Add(g);
            }
            // Wood that fits within the supplied objects keeps their authored arrangement at scale
            // 1; every other case is laid out procedurally.
            if (Type == ResourceType.Wood && amount <= authoredCount)
                foreach (var a in authored) a.Apply(1f);
            else
                Layout(amount);
            displayed.Clear();
            for (int i = 0; i < slots.Count; i++)
            {
                var g = slots[i]; if (g == null) continue;
                // Stone and Sand repaint every slot with the chosen model; other types keep the
                // supplied objects' own meshes and fill only created slots.
                if (Type is ResourceType.Stone or ResourceType.Sand || i >= authoredCount)
                {
                    g.GetComponent<MeshFilter>().sharedMesh = mesh;
                    g.GetComponent<MeshRenderer>().sharedMaterials = materials;
                }
                if (g.activeSelf != i < amount) g.SetActive(i < amount);
                displayed.Add(Pose.Read(g.transform));
            }
        }

        private void Layout(int amount)
        {
            // oneVisual, the axis-aligned size of one piece under the base rotation, is the
            // spacing unit passed to ResourceStackLayout.HeldBottom.
            var one = Vector3.Scale(mesh.bounds.size, baseScale);
            var oneVisual = RotatedSize(one, baseRotation);
            Bounds b = default;
            for (int i = 0; i < amount; i++)
            {
                var bottom = ResourceStackLayout.HeldBottom(i, amount, oneVisual);
                var size = RotatedSize(Vector3.Scale(mesh.bounds.size, baseScale), Rotation(i));
                var item = new Bounds(bottom + Vector3.up * (size.y * 0.5f), size);
                if (i == 0) b = item; else b.Encapsulate(item);
            }
            // fit only shrinks: a stack 0.96 wide, 0.3 tall and 0.2 deep gives min(1, 0.5, 1.53,
            // 2) = 0.5. The 0.001 floor avoids division by zero on flat extents.
            var fit = amount > 0 ? Mathf.Min(
                1f,
                MaxSize.x / Mathf.Max(0.001f, b.size.x),
                MaxSize.y / Mathf.Max(0.001f, b.size.y),
                MaxSize.z / Mathf.Max(0.001f, b.size.z)) : 1f;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == null) continue;
                var r = Rotation(i);
                var size = RotatedSize(Vector3.Scale(mesh.bounds.size, baseScale), r);
                // Offset from the pivot to the bottom centre of the rotated mesh bounds;
                // subtracting it puts the visible bottom on the layout point.
                var visualBottom = r * Vector3.Scale(
                    mesh.bounds.center, baseScale) - Vector3.up * (size.y * 0.5f);
                var bottom = ResourceStackLayout.HeldBottom(
                    i, Mathf.Max(amount, i + 1), oneVisual);
                var t = slots[i].transform;
                // Scaling by fit pulls the stack toward the origin, and the lift grows as fit
                // drops: fit 0.5 adds 0.01 units.
                t.localPosition = (bottom - visualBottom) * fit +
                    Vector3.up * (0.02f * (1f - fit));
                t.localScale = baseScale * fit;
                t.localRotation = r;
            }
        }
        private Quaternion Rotation(int index) =>
            baseRotation * ResourceStackLayout.Rotation(index);
        /// <summary>
        /// Axis-aligned size of a rotated box, built from each local axis's absolute direction
        /// times its length; a 90-degree turn about Y maps (2, 1, 3) to (3, 1, 2).
        /// </summary>
        private static Vector3 RotatedSize(Vector3 size, Quaternion rotation)
            => Abs(rotation * Vector3.right) * size.x +
               Abs(rotation * Vector3.up) * size.y +
               Abs(rotation * Vector3.forward) * size.z;
        private static Vector3 Abs(Vector3 value)
            => new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));

        /// <summary>
        /// 표시된 배치를 주어진 배율로 다시 적용한다.
        /// </summary>
        public void ApplyViewScale(float scale)
        {
            // Because displayed is captured at the end of Show, scale 1 restores that layout and
            // also drops any AlignAboveHand shift.
            foreach (var p in displayed)
                p.Apply(scale);
        }

        /// <summary>
        /// 실제 짐 보드를 뷰모델 손 표면 위에 놓는다.
        /// 보이는 보드의 local bounds 를 손 표면 bounds 바로 위 가운데로 옮긴다.
        /// </summary>
        public void AlignAboveHand(FirstPersonHands hands)
        {
            // The hand surface is requested in the template parent's space, and the board corners
            // below come from each slot's local transform.
            if (visibleCount == 0 || mesh == null || hands == null ||
                !hands.TryGetCarrySurfaceBounds(template.transform.parent, out var hand))
                return;
            Bounds board = default; bool any = false;
            for (int i = 0; i < visibleCount && i < slots.Count; i++)
            {
                if (slots[i] == null) continue;
                var t = slots[i].transform;
                var m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
                var b = mesh.bounds;
                for (int c = 0; c < 8; c++)
                {
                    // Each bit of c picks the minimum or maximum of one axis, so all eight corners
                    // are visited.
                    var p = b.center + Vector3.Scale(b.extents,
                        new Vector3((c & 1) == 0 ? -1 : 1, (c & 2) == 0 ? -1 : 1, (c & 4) == 0 ? -1 : 1));
                    p = m.MultiplyPoint3x4(p);
                    if (!any) { board = new Bounds(p, Vector3.zero); any = true; }
                    else board.Encapsulate(p);
                }
            }
            if (!any) return;
            const float gap = 0.03f;
            // The gap is a fraction of hand height, not a distance: a hand 0.1 tall gives 0.003
            // units, floored at 0.001.
            float height = Mathf.Max(0.001f, hand.size.y * gap);
            var delta = new Vector3(
                hand.center.x - board.center.x,
                hand.max.y + height - board.min.y,
                hand.center.z - board.center.z);
            for (int i = 0; i < visibleCount && i < slots.Count; i++)
                if (slots[i] != null) slots[i].transform.localPosition += delta;
        }

        public void Dispose()
        {
            // Supplied objects return to their recorded poses and stay hidden; created ones are
            // destroyed, immediately outside play mode.
            foreach (var a in authored) a.Apply(1f);
            for (int i = 0; i < slots.Count; i++)
            {
                var g = slots[i]; if (g == null) continue;
                g.SetActive(false);
                if (i >= authoredCount)
                    if (Application.isPlaying) UnityEngine.Object.Destroy(g);
                    else UnityEngine.Object.DestroyImmediate(g);
            }
            slots.Clear(); displayed.Clear();
        }

        private struct Pose
        {
            public Transform Transform;
            public Vector3 Position;
            public Vector3 Scale;
            public Quaternion Rotation;

            public static Pose Read(Transform t) => new Pose
            {
                Transform = t,
                Position = t.localPosition,
                Scale = t.localScale,
                Rotation = t.localRotation
            };

            public void Apply(float scale)
            {
                // Skips transforms destroyed since the snapshot; position and scale are multiplied
                // by the factor, rotation kept as recorded.
                if (Transform == null) return;
                Transform.localPosition = Position * scale;
                Transform.localScale = Scale * scale;
                Transform.localRotation = Rotation;
            }
        }
    }
}
