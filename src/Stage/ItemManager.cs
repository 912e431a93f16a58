/*
 * Handles loot tribute to the king on the authority side. TryDonate checks that donations are
 * allowed, takes the carried loot item and passes it to ApplyDonation. ApplyDonation resolves the
 * tribute from the king's current mood, the item's mood bonus and the committed tribute level. It
 * then sets the new mood, applies a movement buff, logs and broadcasts the result reliably, and
 * raises the tribute and donation events. Pickups only raise an event.
 */
using System;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    public class ItemManager : MonoBehaviour
    {
        /// <summary>아이템을 주웠을 때 발생하는 이벤트</summary>
        public event Action<ItemDefinition> OnItemPickedUp;

        /// <summary>아이템을 바쳤을 때 발생하는 이벤트</summary>
        public event Action<ItemDefinition> OnItemDonated;

        /// <summary>들고 있는 전리품을 왕에게 바친다.</summary>
        public bool TryDonate(PlayerLootCarry carry, ulong playerId, out ItemDefinition donated)
        {
            donated = null;
            // ResolveKing also caches the found KingManager in the field, which ApplyDonation then
            // uses directly.
            if (!NetworkAuthority.IsAuthority || carry == null || !StageAcceptsDonation() || ResolveKing() == null)
            {
                return false;
            }

            // Peeking first leaves a non-loot item in the carry instead of taking it.
            var item = carry.Peek();
            if (item is null || item.Category != ItemCategory.Loot)
            {
                return false;
            }

            if (!carry.TryTake(out donated))
            {
                return false;
            }

            // The item index is -1 when the carry has no catalog.
            int itemIndex = carry.Catalog != null ? carry.Catalog.IndexOf(donated) : -1;
            ApplyDonation(donated, playerId, itemIndex);

            return true;
        }

        /// <summary>런타임에서 아이템을 주웠을 때 이벤트 발생</summary>
        public void PickUpItem(ItemDefinition item)
        {
            OnItemPickedUp?.Invoke(item);
        }

        [SerializeField] private KingManager kingManager;

        private void ApplyDonation(ItemDefinition item, ulong playerId, int itemIndex)
        {
            var link = AdvanceLink.Current;
            var authority = link.Authority;
            // Without an authority, the committed level is 0, the event id is 0 and no movement
            // buff is applied.
            var committedLevel = authority?.CommittedTributeLevel ?? 0;
            var resolved = TributeRules.Resolve(
                kingManager.CurrentMood,
                item.MoodBonus,
                committedLevel);
            resolved.Context = link.Session.Context;
            resolved.EventId = authority?.Ledger.NextEventId() ?? 0;
            resolved.ClientId = playerId;
            resolved.ItemIndex = itemIndex;
            // The mood is set before OnTributeResolved fires and before the broadcast.
            kingManager.SetMood(resolved.MoodAfter);
            authority?.ApplyTributeMovementBuff(resolved);
            Debug.Log(
                $"[Tribute] run={resolved.Context.RunId} attempt={resolved.Context.AttemptId} " +
                $"event={resolved.EventId} player={playerId} item={item.SheetId} " +
                $"M={resolved.MoodBefore:R} R={resolved.Recovery:R} T={resolved.Total:R} tier={resolved.Tier}");
            OnTributeResolved?.Invoke(resolved);
            link.Broadcast(new Network.Proto.Envelope
            {
                Reliable = true,
                TributeResolved = resolved,
            });
            OnItemDonated?.Invoke(item);
        }

        private KingManager ResolveKing()
        {
            // Returns null when no KingManager is in the scene, which makes TryDonate refuse.
            return kingManager != null ? kingManager : kingManager = FindAnyObjectByType<KingManager>();
        }

        private bool StageAcceptsDonation()
        {
            // 같은 씬의 스테이지가 준비 중(튜토리얼)이거나 경기 중일 때만 공물을 받는다.
            foreach (var stage in FindObjectsByType<StageManager>(FindObjectsSortMode.None))
            {
                // Stages in other scenes are ignored; if no stage shares this scene, donations are
                // accepted.
                if (stage.gameObject.scene != gameObject.scene) continue;
                // Any same-scene stage outside Prepare or InProgress rejects the donation.
                if (stage.CurrentState is not (StageStateType.Prepare or StageStateType.InProgress)) return false;
            }
            return true;
        }

        public event Action<Network.Proto.TributeResolved> OnTributeResolved;
    }
}
