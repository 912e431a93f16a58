/*
 * Each LateUpdate, reads the local player's movement and combat effects from the current link
 * session at server time and writes them as status lines into up to four TMP labels, hiding any
 * label whose line is empty. The local PlayerMovement is looked up again when missing or at most
 * every quarter second of unscaled time. Sprint state goes through one SprintChargeStatus instance
 * that receives a running stream of observations. Labels arrive through the two Bind methods, each
 * refreshing at once, and any unbound label is skipped.
 */
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Core;
using CallaDex.Combat;
using TMPro;
using UnityEngine;

namespace CallaDex.UI
{
    [DisallowMultipleComponent]
    public sealed class MovementBuffHud : MonoBehaviour
    {
        TMP_Text slot, tribute, combat, sprint;
        PlayerMovement movement;
        float nextRebind;
        public string SlotText => slot == null ? "" : slot.text;
        public string TributeText => tribute == null ? "" : tribute.text;
        public string CombatText => combat == null ? "" : combat.text;
        public string SprintText => sprint == null ? "" : sprint.text;
        public void BindStatusViews(TMP_Text combatLabel, TMP_Text sprintLabel) { combat = combatLabel; sprint = sprintLabel; Refresh(); }
        public void BindViews(TMP_Text slotLabel, TMP_Text tributeLabel) { slot = slotLabel; tribute = tributeLabel; Refresh(); }
        void LateUpdate() => Refresh();
        readonly SprintChargeStatus sprintStatus = new SprintChargeStatus();
        public void Refresh()
        {
            var link = AdvanceLink.Current; var now = CombatPlayers.ServerNow();
            Present(MovementBuffView.Read(link.Session.MovementEffects, link.LocalPlayerId, now));
            PresentCombat(CombatEffectView.Read(link.Session.MovementEffects, CombatantKind.Player, link.LocalPlayerId, now));
            // Re-finds the player at once when the cached movement is gone, otherwise only every
            // 0.25 s of unscaled time, so the scene lookup does not run every frame.
            if (movement == null || SimulationTime.unscaledTime >= nextRebind)
            { nextRebind = SimulationTime.unscaledTime + .25f; var player = LocalPlayer.Find(); movement = player != null ? player.GetComponent<PlayerMovement>() : null; }
            // With no movement found, sprint is reported as no charge, not available, not
            // recovering, with 0 stamina.
            PresentSprint(movement != null && movement.HasSprintCharge, movement != null && movement.SprintChargeAvailable, movement != null && movement.SprintChargeRecovering,
                movement != null ? movement.StaminaRatio : 0f, SimulationTime.unscaledTimeAsDouble);
        }
        public void PresentCombat(CombatEffectView view) { SetLine(combat, EffectStatusText.Combat(view, true)); }
        public void PresentSprint(bool hasCharge, bool available, bool recovering, float staminaRatio, double now)
        { SetLine(sprint, sprintStatus.Observe(hasCharge, available, recovering, staminaRatio, now)); }
        static void SetLine(TMP_Text label, string text)
        {
            if (label == null) return;
            bool visible = text.Length > 0;
            // Active state and text are written only when they differ, so an unchanged line
            // reassigns nothing.
            if (label.gameObject.activeSelf != visible) label.gameObject.SetActive(visible);
            if (label.text != text) label.text = text;
        }
        public void Present(MovementBuffView buffs) { Set(slot, "슬롯", buffs.SlotRate, buffs.SlotRemaining); Set(tribute, "헌납·팀", buffs.TributeRate, buffs.TributeRemaining); }
        static void Set(TMP_Text label, string source, float rate, double remaining)
        {
            if (label == null) return;
            bool visible = rate > 0 && remaining > 0;
            if (label.gameObject.activeSelf != visible) label.gameObject.SetActive(visible);
            // The tiny epsilon keeps float noise such as 5.0000001 from rounding up to 6, and the
            // minimum of 1 keeps a nearly finished buff at 0:01. Example: 61.2 s gives
            // ceil(61.199999) = 62, printed as 1:02.
            int seconds = visible ? System.Math.Max(1, (int)System.Math.Ceiling(remaining - .000001)) : 0;
            // Rate 0.25 with 62 s left gives "슬롯 +25%  1:02".
            string next = visible ? $"{source} +{Mathf.RoundToInt(rate * 100)}%  {seconds / 60}:{seconds % 60:00}" : "";
            if (label.text != next) label.text = next;
        }
    }
}
