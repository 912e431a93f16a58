/*
 * Shows the boss health panel for the first active mammoth encounter that reports a display state
 * in a visible phase, and hides the panel when none does.
 */
using CallaDex.Boss;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI {
    [DisallowMultipleComponent]
    public sealed class BossHealthHud : MonoBehaviour {
        GameObject panel;
        Image fill;
        TMP_Text value;

        /// <summary>
        /// Must be called before anything can show. Until then, LateUpdate returns early. The panel
        /// starts hidden.
        /// </summary>
        public void BindViews(GameObject healthPanel, Image healthFill, TMP_Text healthValue) {
            panel = healthPanel;
            fill = healthFill;
            value = healthValue;
            panel.SetActive(false);
        }

        void LateUpdate() {
            if (panel == null) return;
            // The first encounter that qualifies wins, and the rest are ignored for that frame.
            foreach (MammothEncounter encounter in MammothEncounter.Active) {
                MammothDisplayState state;
                if (encounter == null || !encounter.TryGetDisplay(out state) ||
                    !BossHealthDisplayRules.ShouldShow(state.Phase)) continue;
                fill.fillAmount = BossHealthDisplayRules.Fraction(state.Hp, state.MaxHp);
                value.text = BossHealthDisplayRules.Text(state.Hp, state.MaxHp);
                panel.SetActive(true);
                return;
            }
            panel.SetActive(false);
        }

        void OnDisable() { if (panel != null) panel.SetActive(false); }
    }
}
