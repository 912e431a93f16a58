/*
 * Scans around the player at a fixed unscaled-time interval while simulation time is advancing,
 * and interacts with the nearest pile whose kind matches what the player is carrying.
 * TryPickupNearby decides the held kind from the carry components, checks the input, ownership and
 * action gates, and then looks for piles in a vertical capsule. Drop events from the bound
 * PlayerDropController record a drop spot. Pickup stays off until the player is farther than reach
 * from that spot on the horizontal plane, and leaving it clears the spot. Candidates must be
 * interactable, of the matching category and resource type, within planar reach and, optionally,
 * not covered.
 */
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Items
{
    /// <summary>
    /// 들고 있는 것과 같은 종류의 자원·도로 뭉치를 발치 반경 안에서 걸어 줍는 줍기.
    /// </summary>
    /// <remarks>
    /// <para>발치 반경은 평면 거리로 보고, 높이는 캡슐의 수직 구간([-span,+span])으로 가둔다.</para>
    /// <para>방금 드롭했다면 <see cref="PlayerDropController"/>의 마지막 드롭 자리에서 반경 밖으로 벗어나기
    /// 전에는 줍지 않는다.</para>
    /// <para>가려진 뭉치는 건너뛰고, 여러 개면 가까운 쪽을 줍는다.</para>
    /// </remarks>
    [DisallowMultipleComponent]
    public sealed class WalkoverPickup : MonoBehaviour
    {
        [Tooltip("뭉치를 줍는 수평 거리(u). 높이는 보지 않는다.")]
        [SerializeField, Min(0.1f)] private float reach = 1.1f;
        [Tooltip("주변을 다시 살피는 간격(초).")]
        [SerializeField, Min(0.02f)] private float scanInterval = 0.1f;
        [Tooltip("차량 아래·바위 속처럼 가려진 뭉치는 건너뛴다.")]
        [SerializeField] private bool skipCovered = true;

        /// <summary>
        /// When these are left unassigned, the Carry and Drop properties below fill them from this
        /// GameObject on first use.
        /// </summary>
        [SerializeField] private PlayerCarry carry;
        [SerializeField] private PlayerDropController dropController;

        // 캡슐이 훑는 수직 구간([-span,+span]).
        private const float VerticalSpan = 3f;
        // 조회 버퍼는 한 번만 만든다(NonAlloc 조회).
        private readonly Collider[] overlaps = new Collider[32];
        /// <summary>
        /// Only as many hits as a buffer holds are read, so a scan sees at most 32 capsule overlaps
        /// and 16 cover hits.
        /// </summary>
        private readonly Collider[] covers = new Collider[16];
        private const float CoverProbeRadius = 0.15f;
        private const float CoverProbeHeight = 0.15f;

        private PlayerCarry Carry
        {
            get { return carry != null ? carry : carry = GetComponent<PlayerCarry>(); }
        }

        private PlayerRoadTileCarry Roads
        {
            get { return roads != null ? roads : roads = GetComponent<PlayerRoadTileCarry>(); }
        }

        private PlayerRoadTileCarry roads;

        private PlayerDropController Drop
        {
            get
            {
                return dropController != null
                    ? dropController
                    : dropController = GetComponent<PlayerDropController>();
            }
        }

        /// <summary>
        /// Keeps the instance subscribed in OnEnable, so OnDisable unsubscribes from that same
        /// object even if the serialized field changes later.
        /// </summary>
        private PlayerDropController boundDrop;

        // 방금 드롭한 자리 — 이 반경 밖으로 벗어나기 전에는 뭉치를 줍지 않는다.
        private bool holdingDropSpot;
        private Vector3 dropSpot;

        private void OnEnable()
        {
            boundDrop = Drop;
            if (boundDrop == null)
                return;
            boundDrop.OnResourceDropped += HandleDropped;
            boundDrop.OnRoadTileDropped += HandleRoadTilesDropped;
        }

        private void OnDisable()
        {
            if (boundDrop != null)
            {
                boundDrop.OnResourceDropped -= HandleDropped;
                boundDrop.OnRoadTileDropped -= HandleRoadTilesDropped;
            }
            boundDrop = null;
            holdingDropSpot = false;
        }

        private float next;

        private void Update()
        {
            // 시뮬레이션 시간이 흐르지 않는 동안은 줍지 않는다.
            if (!SimulationTime.Advancing)
                return;
            // next starts at zero, so the first scan runs on the first advancing frame. Unscaled
            // time keeps the interval independent of Time.timeScale.
            if (Time.unscaledTime < next)
                return;
            next = Time.unscaledTime + scanInterval;
            TryPickupNearby();
        }

        private void HandleDropped(ResourceType type, int amount)
        {
            RememberDropSpot();
        }

        private void HandleRoadTilesDropped(int amount)
        {
            RememberDropSpot();
        }

        private void RememberDropSpot()
        {
            holdingDropSpot = true;
            // Falls back to the player's own position when no drop controller is bound.
            dropSpot = boundDrop != null ? boundDrop.LastDropPoint : transform.position;
        }

        /// <summary>
        /// 발치 반경 안에서 들고 있는 것과 같은 종류의 가장 가까운 뭉치를 하나 줍는다.
        /// </summary>
        /// <returns>뭉치를 주웠으면(Interact 결과) true.</returns>
        public bool TryPickupNearby()
        {
            ItemCategory category;
            ResourceType resource;
            if (!TryGetHeldKind(out category, out resource))
                return false;

            // 입력 차단·조작 권한·행동 제한.
            if (InputManager.GameplayBlocked
                || !PlayerOwnership.CanControl(this)
                || PlayerActionGate.IsBlocked(gameObject))
                return false;

            Vector3 here = transform.position;
            // 방금 드롭한 자리는 걸어 떠나기 전엔 다시 줍지 않는다.
            if (holdingDropSpot)
            {
                // Any scan while the player is still within reach of the drop spot returns false.
                // The first scan beyond reach clears the hold for good, so walking back later
                // allows pickup again.
                if (PlanarDistance(here, dropSpot) <= reach)
                    return false;
                holdingDropSpot = false;
            }

            // The capsule's end caps add the radius, so hits can reach up to VerticalSpan + reach
            // above or below the player. It includes triggers on every layer.
            int count = Physics.OverlapCapsuleNonAlloc(
                here + Vector3.down * VerticalSpan,
                here + Vector3.up * VerticalSpan,
                reach,
                overlaps,
                ~0,
                QueryTriggerInteraction.Collide);

            ItemPickup best = null;
            float bestDist = float.PositiveInfinity;
            for (var i = 0; i < count; i++)
            {
                Collider col = overlaps[i];
                // Skips the player's own colliders.
                if (col == null || col.transform.IsChildOf(transform))
                    continue;
                ItemPickup pickup = col.GetComponentInParent<ItemPickup>();
                // A pile with several colliders can be hit more than once. Comparing against best
                // skips repeats of the current choice.
                if (pickup == null || pickup == best || !pickup.IsInteractable)
                    continue;
                Item item = pickup.GetComponent<Item>();
                if (item == null || item.Category != category
                    || (category == ItemCategory.Resource && item.ResourceType != resource))
                    continue;
                // The check is repeated on the pile's transform, because a collider can overlap
                // the capsule while the pile's pivot is outside reach. For example, dx 0.6 and dz
                // 0.8 give 1.0, which is inside a reach of 1.1.
                float planar = PlanarDistance(here, pickup.transform.position);
                // With >=, the first pile found wins a tie in distance.
                if (planar > reach || planar >= bestDist)
                    continue;
                // 가려진 뭉치는 건너뛴다.
                if (skipCovered && IsCovered(pickup.transform.position))
                    continue;
                best = pickup;
                bestDist = planar;
            }
            if (best == null)
                return false;
            return best.Interact(gameObject);
        }

        private bool TryGetHeldKind(out ItemCategory category, out ResourceType resource)
        {
            // The out values must be set on every path. The resource is only meaningful when the
            // category stays Resource.
            category = ItemCategory.Resource;
            resource = ResourceType.Stone;
            PlayerCarry playerCarry = Carry;
            // 자원을 들고 있으면 남은 칸이 있고 종류가 정해졌을 때만 같은 종류를 줍는다.
            if (playerCarry != null && !playerCarry.IsEmpty)
            {
                // A player holding resources never falls through to road tiles, even when full or
                // untyped.
                if (playerCarry.RemainingCapacity <= 0 || playerCarry.HeldResourceType == null)
                    return false;
                resource = playerCarry.HeldResourceType.Value;
                return true;
            }
            PlayerRoadTileCarry roadCarry = Roads;
            if (roadCarry == null || !roadCarry.HasRoadTile || roadCarry.IsFull)
                return false;
            category = ItemCategory.RoadTile;
            return true;
        }

        private bool IsCovered(Vector3 pile)
        {
            // The sphere is raised by its own radius, so its bottom touches the pile's pivot
            // height. It ignores triggers and counts any collider that
            // PlayerDropController.IsBlocker accepts.
            int count = Physics.OverlapSphereNonAlloc(
                pile + Vector3.up * CoverProbeRadius, CoverProbeRadius, covers, ~0, QueryTriggerInteraction.Ignore);
            for (var i = 0; i < count; i++)
            {
                Collider col = covers[i];
                if (col != null && PlayerDropController.IsBlocker(col))
                    return true;
            }
            return false;
        }

        private static float PlanarDistance(Vector3 a, Vector3 b)
        {
            var dx = a.x - b.x;
            var dz = a.z - b.z;
            return Mathf.Sqrt(dx * dx + dz * dz);
        }
    }
}
