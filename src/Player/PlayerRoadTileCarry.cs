/*
 * Counts the road tiles held in the player's hand, up to a capacity passed through
 * CarryUpgradeRules.HandLimit, and raises OnRoadTileCountChanged on each change. During a session
 * only the authority adds tiles, and other peers take the server's value through
 * ApplyReplicatedCount. Consumers remove tiles through the IRoadTileHolder methods.
 */
using System;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 플레이어가 손에 들고 있는 도로 타일 수.
    /// </summary>
    public class PlayerRoadTileCarry : MonoBehaviour, IRoadTileHolder
    {
        [Tooltip("한 번에 들 수 있는 도로 타일 수.")]
        [SerializeField, Min(1)] private int capacity = 3;

        [Tooltip("시작할 때 들고 있는 수. 제작 수레가 붙기 전 검증용이라 배포 시 0 이어야 한다.")]
        [SerializeField, Min(0)] private int startingCount;

        private int count;

        public event Action<int> OnRoadTileCountChanged;

        public int Count => count;

        public int Capacity => CarryUpgradeRules.HandLimit(capacity);

        public bool HasRoadTile => count > 0;

        public bool IsFull => count >= Capacity;

        private void Awake()
        {
            // A starting count above capacity is cut down to Capacity. No event is raised, because
            // listeners read Count when they bind.
            count = Mathf.Clamp(startingCount, 0, Capacity);
        }

        // 상태: 복제
        /// <summary>
        /// 서버가 확정한 수를 그대로 반영한다. 권한 확인 없이 받는다.
        /// </summary>
        public void ApplyReplicatedCount(int replicated)
        {
            int value = Mathf.Clamp(replicated, 0, Capacity);
            // Unchanged values return without raising the event, so listeners only hear real
            // changes.
            if (count == value) return;

            count = value;
            OnRoadTileCountChanged?.Invoke(count);
        }

        // 동작
        public bool AddRoadTile(int amount = 1)
        {
            // 세션 중에는 권한자만 더한다.
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority) return false;

            // 업그레이드 부품이나 시신을 들고 있거나, 더 받을 수 없으면 받지 않는다.
            PlayerCartCarry playerCart = GetComponent<PlayerCartCarry>();
            PlayerCorpseCarrier corpseCarrier = GetComponent<PlayerCorpseCarrier>();
            // Every refusal check runs before the hand is emptied below, so a refused tile never
            // causes anything to be dropped.
            if ((playerCart != null && playerCart.IsUpgradePart)
                || (corpseCarrier != null && corpseCarrier.IsCarrying)
                || !ItemPickup.CanReceiveRoadAmount(this, amount)) return false;

            // 손이 다른 자원으로 차 있으면 먼저 비운다.
            if (ItemPickup.NeedsHandReplacement(gameObject, ItemCategory.RoadTile))
            {
                var drop = GetComponent<Resource.PlayerDropController>();
                // If room cannot be made, nothing is added and the current hand contents stay.
                if (drop == null || !drop.TryMakeRoomForRoadTile()) return false;
            }

            count += amount;
            OnRoadTileCountChanged?.Invoke(count);
            return true;
        }

        // 상태: 수용 (IRoadTileHolder)
        public bool TryReceiveRoadTile()
        {
            return AddRoadTile();
        }

        public bool TryConsumeRoadTile()
        {
            return TryConsumeRoadTiles(1);
        }

        public bool TryConsumeRoadTiles(int amount)
        {
            // The request is all or nothing. With a count of 2, asking for 3 returns false and the
            // count stays 2. Zero or negative amounts are also refused.
            if (amount <= 0 || amount > count) return false;

            count -= amount;
            OnRoadTileCountChanged?.Invoke(count);
            return true;
        }

        public void DropAll()
        {
            // Only the count is cleared here. When the count is already zero, no event is raised.
            if (count == 0) return;

            count = 0;
            OnRoadTileCountChanged?.Invoke(count);
        }
    }
}
