using System;
using System.Collections.Generic;
using CallaDex.Items;
using UnityEngine;

namespace CallaDex.Player
{
    // Loot items the player holds in hand. The last stored item is the top one,
    // and it is the first to be taken.
    [DisallowMultipleComponent]
    public class PlayerLootCarry : MonoBehaviour
    {
        public const int DesignBagCapacity = 5;
        [Tooltip(
            "복제된 종류를 알 수 없을 때 칸을 채울 정의를 찾는 목록.\n"
            + "비우면 씬에서 찾지 않고 경고만 낸다.")]
        [SerializeField] private ItemCatalog catalog;

        public event Action<PlayerLootCarry> OnLootChanged;

        /// <summary>
        /// Stored items form a stack; the last one added is on top.
        /// </summary>
        public int Count => slots.Count;
        public int Capacity => capacity;
        public bool IsEmpty => slots.Count == 0;
        /// <summary>
        /// Compared with &gt;= so a capacity lowered in the inspector still counts as full.
        /// </summary>
        public bool IsFull => slots.Count >= capacity;
        public IReadOnlyList<ItemDefinition> Slots => slots;
        public ItemCatalog Catalog => catalog;

        [Tooltip("들 수 있는 파밍 아이템 개수. 가방 UI 가 없어 지금은 손 한 칸이다.")]
        [SerializeField, Min(1)] private int capacity = 1;
        private readonly List<ItemDefinition> slots = new List<ItemDefinition>();
        private bool warnedNoCatalog;

        // Whether the hand can take this item.
        public bool CanStore(ItemDefinition item)
        {
            if (item == null || item.Category != ItemCategory.Loot || IsFull)
                return false;
            // A held cart upgrade part occupies the hand.
            var cart = GetComponent<PlayerCartCarry>();
            return cart == null || !cart.IsUpgradePart;
        }

        public bool TryStore(ItemDefinition item)
        {
            if (!CanStore(item)) return false;
            // A carried corpse or another item in hand blocks storing.
            var carrier = GetComponent<PlayerCorpseCarrier>();
            // Checked only on a local store and not in CanStore, so replicated counts still apply
            // while the hand holds something else.
            if ((carrier != null && carrier.IsCarrying)
                || ItemPickup.NeedsHandReplacement(gameObject, ItemCategory.Loot))
                return false;
            slots.Add(item);
            OnLootChanged?.Invoke(this);
            return true;
        }

        // Removes and returns the top item.
        public bool TryTake(out ItemDefinition taken)
        {
            taken = null;
            if (slots.Count == 0) return false;
            int last = slots.Count - 1;
            taken = slots[last];
            slots.RemoveAt(last);
            OnLootChanged?.Invoke(this);
            return true;
        }

        // The top item, left in the hand.
        public ItemDefinition Peek() => slots.Count > 0 ? slots[slots.Count - 1] : null;

        public void Clear()
        {
            if (slots.Count == 0) return;
            slots.Clear();
            OnLootChanged?.Invoke(this);
        }

        // Mirrors the replicated count. Slots are filled with `held`, or with a loot
        // definition from the catalog when the held item is unknown.
        public void ApplyReplicatedCount(int replicated, ItemDefinition held)
        {
            // Replicated counts outside 0..capacity are clamped.
            int target = Mathf.Clamp(replicated, 0, capacity);
            // A null held item means the kind is unknown, so only the count is compared; the
            // existing slots are kept when the count matches.
            bool sameHeld = held == null || (slots.Count > 0 && slots[slots.Count - 1] == held);
            if (target == slots.Count && sameHeld) return;
            // Slots are rebuilt from scratch, all of one kind, so the held model and count match
            // the replicated state.
            slots.Clear();
            if (target > 0)
            {
                ItemDefinition definition = held != null ? held : ResolveLootDefinition();
                // With no definition found, the slots stay empty even when the target is above
                // zero, and listeners are still notified.
                if (definition != null)
                    while (slots.Count < target) slots.Add(definition);
            }
            OnLootChanged?.Invoke(this);
        }

        // Any loot definition from the catalog; warns once when none can be found.
        private ItemDefinition ResolveLootDefinition()
        {
            ItemDefinition found = catalog != null
                ? catalog.ByCategory(ItemCategory.Loot)
                : null;
            if (found != null) return found;
            // The warning fires once per component, since this can run on every replication
            // update.
            if (!warnedNoCatalog)
            {
                warnedNoCatalog = true;
                Debug.LogWarning(
                    "PlayerLootCarry: 파밍 아이템 정의를 찾지 못해 복제된 개수를 반영할 수 없다. "
                    + "ItemCatalog 를 연결해야 한다.", this);
            }
            return null;
        }
    }
}
