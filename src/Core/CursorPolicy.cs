using System;
using System.Collections.Generic;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// Decides the cursor and whether gameplay input runs. Menus hold suspension scopes or cursor
    /// requests keyed by owner; the cursor is free while any is held, and otherwise locked when the
    /// local view asks for it. A cancel press is consumed at most once per frame.
    /// </summary>
    public static class CursorPolicy
    {
        private static readonly HashSet<object> cursorOwners = new HashSet<object>();
        private static int suspensions;
        private static int cancelSuspensions;
        private static bool modalBlocked;
        private static int cancelConsumedFrame = -1;

        public static event Action Changed;

        public static bool Focused { get; private set; } = true;
        public static bool SettingsOpen { get; private set; }
        public static bool HelpOpen { get; private set; }

        /// <summary>
        /// Gameplay stops while a suspension scope is held, the modal flag is set, or an input lock
        /// or focused text field blocks UI input.
        /// </summary>
        public static bool GameplayBlocked => suspensions > 0 || modalBlocked || InputManager.UiInputBlocked;

        /// <summary>
        /// Cancel requests are refused while the window lacks focus or a scope that blocks cancel
        /// (a scene transition, a dialog that reads Escape itself) is held.
        /// </summary>
        public static bool CancelBlocked => !Focused || cancelSuspensions > 0;

        /// <summary>True for the rest of the frame in which a cancel was consumed.</summary>
        public static bool CancelConsumed => cancelConsumedFrame == Time.frameCount;

        public static void ConsumeCancel() => cancelConsumedFrame = Time.frameCount;

        /// <summary>
        /// Suspends gameplay input until the returned scope is disposed; blockCancel also refuses
        /// the shared cancel request for as long.
        /// </summary>
        public static IDisposable SuspendGameplay(bool blockCancel = false)
        {
            suspensions++;
            if (blockCancel) cancelSuspensions++;
            Refresh();
            return new Scope(blockCancel);
        }

        public static void SetCursorVisible(object owner, bool visible)
        {
            bool changed = visible ? cursorOwners.Add(owner) : cursorOwners.Remove(owner);
            if (changed) Refresh();
        }

        public static void SetGameplayBlocked(bool blocked)
        {
            if (modalBlocked == blocked) return;
            modalBlocked = blocked;
            Refresh();
        }

        public static void SetFocus(bool focused)
        {
            if (Focused == focused) return;
            Focused = focused;
            Refresh();
        }

        public static void SetSettingsOpen(bool open)
        {
            if (SettingsOpen == open) return;
            SettingsOpen = open;
            Refresh();
        }

        public static void SetHelpOpen(bool open)
        {
            if (HelpOpen == open) return;
            HelpOpen = open;
            Refresh();
        }

        /// <summary>Applies the cursor state and tells listeners the policy may have changed.</summary>
        public static void Refresh()
        {
            bool free = cursorOwners.Count > 0 || SettingsOpen || HelpOpen || GameplayBlocked || !WantsLock();
            Cursor.lockState = free ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = free;
            Changed?.Invoke();
        }

        private static bool WantsLock()
        {
            foreach (PlayerLook look in SceneObjects<PlayerLook>.Active)
                if (look.WantsCursorLock) return true;
            return false;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            cursorOwners.Clear();
            suspensions = cancelSuspensions = 0;
            modalBlocked = false;
            cancelConsumedFrame = -1;
            Focused = true;
            SettingsOpen = HelpOpen = false;
        }

        private sealed class Scope : IDisposable
        {
            private readonly bool blockCancel;
            private bool disposed;

            public Scope(bool blockCancel) => this.blockCancel = blockCancel;

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                suspensions--;
                if (blockCancel) cancelSuspensions--;
                Refresh();
            }
        }
    }
}
