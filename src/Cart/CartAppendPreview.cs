/*
 * Shows a translucent ghost of the cart the local player is carrying, at the pose where the
 * composer would append it. The ghost is tinted red when the space is occupied and green when it
 * is free. LateUpdate hides it unless simulation time is advancing, the socket accepts another
 * cart and the local carry is a pending non-upgrade purchase. It refreshes at most every 0.1
 * unscaled seconds while visible, and rebuilds the ghost only when the carried kind changes.
 * Initialize must supply the socket and composer, or the preview stays hidden.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Cart
{
    // 화물칸에 선수레를 사기 전에 붙을 자리를 보여 준다. 자리는 실제 부착에 쓰는
    // TryGetAppendPose()에서 그대로 읽는다.

    [DisallowMultipleComponent]
    public sealed class CartAppendPreview : MonoBehaviour
    {
        // 점유 판정은 풋프린트 바닥을 이만큼 들어 올린 공간으로 한다.
        public const float FloorLift = 0.3f;

        public static readonly Color FreeColor = new Color(0.35f, 1f, 0.57f, 0.45f);

        public static readonly Color BlockedColor = new Color(1f, 0.35f, 0.35f, 0.45f);

        /// <summary>
        /// One buffer shared by every instance; an overlap query sees at most 16 colliders.
        /// </summary>
        static readonly Collider[] Overlaps = new Collider[16];
        readonly PlacementGhost ghostFactory = new PlacementGhost();

        readonly List<Renderer> renderers = new List<Renderer>();

        readonly List<Bounds> bodies = new List<Bounds>();

        CartTrainAppendSocket socket;

        CartTrainComposer composer;

        GameObject root;

        GameObject ghost;

        CartKind ghostKind;

        Color tinted;

        float nextRefresh;

        public void Initialize(CartTrainAppendSocket appendSocket, CartTrainComposer train)
        {
            socket = appendSocket;
            composer = train;
        }

        void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            var carried = PlayerCartCarry.Local;
            if (socket == null || composer == null || !socket.IsInteractable || socket.IsFormationFull
                || carried is null || !carried.IsCarrying || !carried.IsPendingPurchase || carried.IsUpgradePart)
            {
                Hide();
                return;
            }

            // Throttling applies only while the ghost is visible, so a hidden preview re-evaluates
            // every frame and appears without delay.
            if (root != null && root.activeSelf && Time.unscaledTime < nextRefresh)
                return;
            nextRefresh = Time.unscaledTime + RefreshInterval;

            if (!composer.TryGetAppendPose(out var position, out var rotation) || !TryResolveGhost(carried.Held))
            {
                Hide();
                return;
            }

            Show(position, rotation);
        }

        void OnDisable()
        {
            Hide();
        }

        void OnDestroy()
        {
            DestroyGhost();
            ghostFactory.Dispose();
        }

        public void Show(Vector3 position, Quaternion rotation)
        {
            if (root == null) return;
            root.transform.SetPositionAndRotation(position, rotation);
            root.SetActive(true);

            // 가림 여부는 위치마다 달라질 수 있으니 같은 색을 두 번 입히지 않고
            // 바뀐 때만 입힌다.
            var next = TryGetFootprint(out var footprint) && IsFootprintBlocked(footprint)
                ? BlockedColor : FreeColor;
            // A rebuild resets tinted to default, which equals neither colour, so the first Show
            // after it always applies a tint.
            if (next == tinted) return;
            ghostFactory.Tint(ghost, next);
            tinted = next;
        }

        public void Hide()
        {
            if (root != null) root.SetActive(false);
        }

        /// <summary>
        /// An empty list never blocks.
        /// </summary>
        public static bool IsBlockedBy(Bounds footprint, IReadOnlyList<Bounds> bodies)
        {
            for (var i = 0; i < bodies.Count; i++)
                if (footprint.Intersects(bodies[i])) return true;
            return false;
        }

        public static Bounds LiftedFootprint(Bounds footprint)
        {
            // The lift is capped at half the height: a 2-unit-tall footprint is lifted 0.3, while
            // a 0.4-unit-tall one is lifted only 0.2, so the minimum never rises above the
            // maximum.
            var lift = Mathf.Min(FloorLift, footprint.size.y * 0.5f);
            var lifted = new Bounds();
            lifted.SetMinMax(footprint.min + Vector3.up * lift, footprint.max);
            return lifted;
        }

        /// <summary>
        /// Character-controller capsules are tested first, then a physics overlap that ignores
        /// triggers, anything under the train root (including the ghost itself) and colliders that
        /// belong to a character controller, since those were already covered.
        /// </summary>
        bool IsFootprintBlocked(Bounds footprint)
        {
            bodies.Clear();
            var controllers = FindObjectsByType<CharacterController>(FindObjectsSortMode.None);
            for (var i = 0; i < controllers.Length; i++)
                bodies.Add(CartSpawnClearance.CapsuleBounds(controllers[i]));
            if (IsBlockedBy(footprint, bodies)) return true;

            var own = composer.TrainRoot;
            var count = Physics.OverlapBoxNonAlloc(footprint.center, footprint.extents, Overlaps,
                Quaternion.identity, ~0, QueryTriggerInteraction.Ignore);
            for (var i = 0; i < count; i++)
            {
                var hit = Overlaps[i].transform;
                // Clearing the slot keeps the shared static buffer from holding on to scene
                // objects.
                Overlaps[i] = null;
                if (hit.IsChildOf(own)) continue;
                if (hit.GetComponentInParent<CharacterController>() == null) return true;
            }
            return false;
        }

        const float RefreshInterval = 0.1f;

        bool TryResolveGhost(CartKind kind)
        {
            // The ghost is cached per kind; a null root forces a rebuild.
            if (root != null && ghostKind == kind) return true;

            DestroyGhost();
            if (!composer.TryGetCartPrefab(kind, out var prefab)) return false;

            root = new GameObject("CartAppendGhost_" + kind) { hideFlags = HideFlags.DontSaveInEditor };
            root.transform.SetParent(composer.TrainRoot, true);
            ghost = CartDisplayBuilder.Build(prefab, root.transform, 0f, "Ghost_" + kind);
            if (ghost == null)
            {
                DestroyGhost();
                return false;
            }
            ghost.transform.localPosition = Vector3.zero;
            ghostFactory.MakeTranslucent(ghost);
            ghostKind = kind;
            tinted = default;
            return true;
        }

        void DestroyGhost()
        {
            ghost = null;
            if (root == null) return;
            // Edit mode needs DestroyImmediate, because deferred Destroy is for play mode.
            if (Application.isPlaying) Destroy(root);
            else DestroyImmediate(root);
            root = null;
        }

        bool TryGetFootprint(out Bounds footprint)
        {
            footprint = default;
            renderers.Clear();
            ghost.GetComponentsInChildren(true, renderers);
            // Without renderers there is no footprint, and Show falls back to the free colour.
            if (renderers.Count == 0) return false;

            footprint = renderers[0].bounds;
            for (var i = 1; i < renderers.Count; i++)
                footprint.Encapsulate(renderers[i].bounds);
            footprint = LiftedFootprint(footprint);
            return true;
        }
    }
}
