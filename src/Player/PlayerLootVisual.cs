using System;
using CallaDex.Items;
using UnityEngine;

namespace CallaDex.Player
{
    // Shows the loot a player carries. One pre-arranged set of child objects stands
    // in per loot kind and is switched on and off; an item with its own held model
    // is shown with that model instead.
    [DisallowMultipleComponent]
    public class PlayerLootVisual : MonoBehaviour
    {
        [Serializable]
        private struct LootVisual
        {
            [Tooltip("어떤 파밍 아이템의 표시물인지.")]
            public ItemDefinition Definition;

            [Tooltip("이 아이템을 담았을 때 켤 표시물. 개수만큼 쌓으려면 아래부터 순서대로 넣는다.")]
            public GameObject[] StackSlots;
        }

        [Tooltip("비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerLootCarry inventory;
        [Tooltip("아이템별 표시물. 미리 배치해둔 자식 오브젝트를 연결한다.")]
        [SerializeField] private LootVisual[] visuals;

        private PlayerLootCarry Inventory =>
            inventory != null ? inventory : inventory = GetComponent<PlayerLootCarry>();

        private PlayerLootCarry bound;

        // The instance of the held item's own model, and the item it was made for.
        private GameObject heldDisplay;
        private ItemDefinition displayedItem;

        public event Action<ItemDefinition, int> OnVisualChanged;

        private void OnEnable()
        {
            bound = Inventory;
            if (bound == null)
            {
                Debug.LogWarning("PlayerLootVisual: PlayerLootCarry를 찾지 못해 표시할 수 없다.", this);
                return;
            }
            bound.OnLootChanged += HandleLootChanged;
            Refresh();
        }

        private void OnDisable()
        {
            if (bound != null)
            {
                bound.OnLootChanged -= HandleLootChanged;
                bound = null;
            }
            HideAll();
        }

        private void HandleLootChanged(PlayerLootCarry changed) => Refresh();

        public void Refresh()
        {
            PlayerLootCarry active = Inventory;
            if (active == null)
            {
                HideAll();
                return;
            }
            ItemDefinition top = active.Peek();
            // Only the top item's kind is counted, so items of other kinds below it are not shown.
            int count = CountOfTop(active, top);
            // An item that brings its own held model replaces the stand-in.
            if (visuals != null)
                foreach (LootVisual visual in visuals)
                {
                    bool usesStandIn = top != null && top.HeldVisualPrefab == null
                        && visual.Definition == top;
                    SetStack(visual.StackSlots, usesStandIn ? count : 0);
                }
            RefreshAuthoredDisplay(top);
            OnVisualChanged?.Invoke(top, count);
        }

        // Places the item's held model where the first stand-in slot sits.
        private void RefreshAuthoredDisplay(ItemDefinition item)
        {
            // The same item keeps its instance and is only shown again, because HideAll
            // deactivates it instead of destroying it.
            if (displayedItem == item && heldDisplay != null)
            {
                heldDisplay.SetActive(true);
                return;
            }
            if (heldDisplay != null)
                Destroy(heldDisplay);
            heldDisplay = null;
            displayedItem = item;
            if (item == null || item.HeldVisualPrefab == null || visuals == null) return;
            // The first entry with a usable first slot supplies the anchor, whatever its
            // definition.
            foreach (LootVisual visual in visuals)
                if (visual.StackSlots != null && visual.StackSlots.Length > 0
                    && visual.StackSlots[0] != null)
                {
                    Transform slot = visual.StackSlots[0].transform;
                    heldDisplay = Instantiate(item.HeldVisualPrefab, slot.parent, false);
                    heldDisplay.transform.localPosition = slot.localPosition;
                    heldDisplay.transform.localRotation = slot.localRotation;
                    // The core box (LOOT_001) is the reference size.
                    if (item.SheetId != "LOOT_001")
                        heldDisplay.transform.localScale *= 0.76f;
                    return;
                }
        }

        // Number of held items matching the top one.
        private static int CountOfTop(PlayerLootCarry active, ItemDefinition top)
        {
            if (top == null) return 0;
            int count = 0;
            foreach (ItemDefinition item in active.Slots)
                if (item == top) count++;
            return count;
        }

        private void HideAll()
        {
            if (heldDisplay != null)
                heldDisplay.SetActive(false);
            if (visuals == null) return;
            foreach (LootVisual visual in visuals)
                SetStack(visual.StackSlots, 0);
        }

        private static void SetStack(GameObject[] slots, int activeCount)
        {
            if (slots == null) return;
            for (int i = 0; i < slots.Length; i++)
                if (slots[i] != null) slots[i].SetActive(i < activeCount);
        }
    }
}
