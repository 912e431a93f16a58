/*
 * Writes the item the player carries into a text field, formatted with its name, count and
 * capacity, or writes the empty text when nothing is held. OnEnable subscribes to the carry's
 * change event. If no carry exists yet, Update keeps looking and subscribes once one is found, and
 * OnDisable unsubscribes.
 */
using CallaDex.Items;
using CallaDex.Player;

using TMPro;

using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 지금 든 아이템을 정해진 형식으로 적어 보인다.
    /// </summary>
    public class HeldLootLabel : MonoBehaviour
    {
        [Tooltip("가방 상태를 읽을 대상. 비우면 씬에서 찾는다.")]
        [SerializeField]
        PlayerLootCarry inventory;

        [Tooltip("문구를 쓸 텍스트. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField]
        TMP_Text label;

        [Tooltip("표시 형식. {0}=아이템 이름, {1}=든 개수, {2}=칸 수. 1칸이라 이름만 쓴다.")]
        [SerializeField]
        string format = "{0}";

        [Tooltip("아무것도 들지 않았을 때 쓸 문구. 비워두면 글자가 사라진다.")]
        [SerializeField]
        string emptyText = "";

        PlayerLootCarry bound;

        /// <summary>
        /// Label and Inventory store the first successful lookup in the serialized fields, so the
        /// search stops once something is found.
        /// </summary>
        TMP_Text Label => label != null ? label : label = GetComponent<TMP_Text>();

        PlayerLootCarry Inventory =>
            inventory != null ? inventory : inventory = FindAnyObjectByType<PlayerLootCarry>();

        void OnEnable()
        {
            bound = Inventory;
            if (bound == null)
            {
                Apply(null, 0, 0);
                return;
            }
            bound.OnLootChanged += HandleLootChanged;
            Refresh();
        }

        void OnDisable()
        {
            if (bound == null) return;
            bound.OnLootChanged -= HandleLootChanged;
            bound = null;
        }

        void Update()
        {
            // Once bound, updates arrive only through OnLootChanged.
            if (bound != null) return;

            var current = Inventory;
            if (current == null) return;
            bound = current;
            bound.OnLootChanged += HandleLootChanged;
            Refresh();
        }

        void HandleLootChanged(PlayerLootCarry changed) => Refresh();

        public void Refresh()
        {
            var current = Inventory;
            if (current == null)
            {
                Apply(null, 0, 0);
                return;
            }
            Apply(current.Peek(), current.Count, current.Capacity);
        }

        void Apply(ItemDefinition item, int count, int capacity)
        {
            var text = Label;
            if (text == null) return;
            // An item with a count of zero is shown as empty. Example: the format "{0} {1}/{2}"
            // with 3 items held out of 5 slots gives the name followed by 3/5.
            text.text = item != null && count > 0
                ? string.Format(format, item.DisplayName, count, capacity)
                : emptyText;
        }
    }
}
