using System;
using System.Globalization;
using CallaDex.Combat;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// One-decimal fuse countdown. `ExplodeAt` is an instance-identical bomb
    /// authority value, so every Play client renders the same immutable value.
    /// </summary>
    public sealed class BombFuseHud : MonoBehaviour
    {
        private CartTimerDisplay display;

        /// <summary>Exact remaining fuse authority, floored at zero.</summary>
        public static double Remaining(BombState state, double now)
        {
            // A bomb with ExplodeAt at or below zero is unlit, so its remaining time is zero.
            if (state == null || state.ExplodeAt <= 0) return 0;
            return Math.Max(0, state.ExplodeAt - now);
        }

        /// <summary>
        /// Consumer display rounding up to one decimal. This never alters the
        /// bomb record and therefore cannot diverge between clients.
        /// </summary>
        public static string TimerText(BombState state, double now)
        {
            double remaining = Remaining(state, now);
            if (remaining <= 0) return "";
            // Rounds up, so 0.01 s left shows as 0.1 and the timer never shows 0.0 while time
            // remains.
            double displayed = Math.Ceiling(remaining * 10) / 10;
            // Invariant culture keeps the decimal point the same on every client locale.
            return displayed.ToString("0.0", CultureInfo.InvariantCulture) + "초";
        }

        public void Present(BombState state, double now)
        {
            if (display == null)
            {
                display = gameObject.AddComponent<CartTimerDisplay>();
                display.Initialize(new Vector3(0, 0.85f, 0), null);
            }
            string text = TimerText(state, now);
            display.SetVisible(text.Length > 0);
            if (text.Length == 0) return;
            display.Present(text, "", 0f, false,
                Remaining(state, now) <= 1.0 ? CartTimerDisplay.Danger : CartTimerDisplay.Gold);
            var holder = state.HolderKind == HolderKind.Player
                ? CombatPlayers.Find(state.HolderId) : null;
            // Only the local controlling holder in first person gets first-person facing.
            bool firstPerson = holder != null && Player.PlayerOwnership.CanControl(holder.transform)
                && holder.GetComponent<Player.PlayerLook>()?.IsFirstPerson == true;
            display.FaceCamera(Camera.main, firstPerson);
        }
    }
}
