/*
 * Writes the carried resource, amount and carry limit into a text label. It polls every quarter
 * second and also refreshes at once when the bound PlayerCarry raises its change event. Refresh
 * moves that subscription whenever the source changes, and OnDisable releases it. With no source,
 * the label shows a waiting message.
 */
using CallaDex.Core;
using CallaDex.Player;
using TMPro;
using UnityEngine;

namespace CallaDex.UI {
    public class CarriedResourceLabel : MonoBehaviour {
        [Tooltip("표시 형식. {0}=자원 이름, {1}=든 개수, {2}=소지 한도.")]
        [SerializeField] string format = "{0} {1}/{2}";
        [Tooltip("아무것도 들지 않았을 때 쓸 문구. 비워두면 글자가 사라진다.")]
        [SerializeField] string emptyText = "없음";
        [Tooltip("소지 상태를 읽을 대상. 비우면 로컬 플레이어만 찾는다.")]
        [SerializeField] PlayerCarry carry;
        [Tooltip("문구를 쓸 텍스트. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] TMP_Text label;
        PlayerCarry boundCarry;
        float nextRefresh;

        public void BindLabel(TMP_Text target) { label = target; Refresh(); }

        /// <summary>
        /// Prefers the assigned carry. Otherwise it looks up the local player's PlayerCarry again
        /// on every read.
        /// </summary>
        PlayerCarry Carry {
            get {
                if (carry != null) return carry;
                Transform local = LocalPlayer.Find();
                return local != null ? local.GetComponent<PlayerCarry>() : null;
            }
        }

        /// <summary>
        /// Setting nextRefresh to 0 also lets the first Update refresh immediately.
        /// </summary>
        void OnEnable() { nextRefresh = 0f; Refresh(); }
        void Update() {
            // Unscaled time keeps polling running when the time scale is 0.
            if (Time.unscaledTime < nextRefresh) return;
            nextRefresh = Time.unscaledTime + 0.25f;
            Refresh();
        }

        /// <summary>
        /// Releases the event subscription. The next Refresh after enabling subscribes again.
        /// </summary>
        void OnDisable() {
            if (boundCarry != null) { boundCarry.OnCarryChanged -= HandleCarryChanged; boundCarry = null; }
        }

        void HandleCarryChanged(PlayerCarry changed) { Refresh(); }

        public void Refresh() {
            if (!isActiveAndEnabled) return;
            PlayerCarry source = Carry;
            // Moves the subscription to the new source, so events from an earlier carry no longer
            // refresh this label.
            if (boundCarry != source) {
                if (boundCarry != null) boundCarry.OnCarryChanged -= HandleCarryChanged;
                boundCarry = source;
                if (boundCarry != null && isActiveAndEnabled) boundCarry.OnCarryChanged += HandleCarryChanged;
            }
            if (source == null) {
                if (label == null) label = GetComponent<TMP_Text>();
                if (label != null) {
                    label.raycastTarget = false;
                    label.text = "플레이어 대기 중";
                }
                return;
            }
            Apply(source.HeldResourceType, source.HeldAmount, source.Capacity);
        }

        void Apply(ResourceType? type, int amount, int capacity) {
            if (label == null) label = GetComponent<TMP_Text>();
            TMP_Text target = label;
            if (target == null) return;
            target.raycastTarget = false;
            // Shows emptyText when no type is held or the amount is 0 or less. With the default
            // format, 3 wood out of 10 reads "나무 3/10".
            target.text = type == null || amount <= 0
                ? emptyText
                : string.Format(format, DisplayName(type.Value), amount, capacity);
        }

        static string DisplayName(ResourceType type) {
            switch (type) {
                case ResourceType.Stone: return "돌";
                case ResourceType.Sand: return "모래";
                case ResourceType.Wood: return "나무";
                // Types without a Korean name fall back to the enum name.
                default: return type.ToString();
            }
        }
    }
}
