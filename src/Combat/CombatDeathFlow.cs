/*
 * Collects combat deaths from anywhere in a static queue and applies them to the player session
 * later, once per frame while simulation time advances or on demand through CompleteDue. A flush
 * keeps one death per player, marks each still-alive player's seat as executed, and fails an
 * in-progress stage once no player remains alive. Player ids are mapped to seats through the local
 * player when no network session is active, and through spawned network players otherwise.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Combat
{
    [DefaultExecutionOrder(90)]
    public sealed class CombatDeathFlow : MonoBehaviour
    {
        private static CombatDeathFlow instance;
        private readonly struct Pending
        {
            public readonly ulong PlayerId;
            public readonly CombatDeathCause Cause;
            public readonly string Attacker;
            public Pending(ulong playerId, CombatDeathCause cause, string attacker)
            { PlayerId = playerId; Cause = cause; Attacker = attacker; }
        }
        /// <summary>
        /// The queue is static, so deaths queued before the instance exists are kept until a flush.
        /// </summary>
        private static readonly List<Pending> pending = new List<Pending>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() { instance = null; pending.Clear(); }
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            if (instance != null) return;
            GameObject root = new GameObject("CombatDeathFlow");
            DontDestroyOnLoad(root);
            instance = root.AddComponent<CombatDeathFlow>();
        }

        public static void Queue(ulong playerId, CombatDeathCause cause, string attacker = null)
        {
            pending.Add(new Pending(playerId, cause, attacker));
        }

        private void OnDestroy() { if (instance == this) instance = null; }

        /// <summary>Applies the queued deaths immediately.</summary>
        public static void CompleteDue() { instance?.FlushPending(); }
        /// <summary>
        /// Drops every queued death without applying it.
        /// </summary>
        public static void ClearForNewAttempt() { pending.Clear(); }

        private void LateUpdate()
        {
            // LateUpdate runs after every Update, so deaths queued during this frame's updates are
            // applied in the same frame.
            if (SimulationTime.Advancing) FlushPending();
        }

        private void FlushPending()
        {
            if (pending.Count == 0) return;
            // One death per player; a bomb death takes precedence over other causes.
            List<Pending> deaths = new List<Pending>();
            // Example: a non-bomb cause for player 7, then a bomb for 7, then a non-bomb cause for
            // 9 flush as the bomb for 7 and the cause for 9; among non-bomb causes the first one
            // queued wins.
            foreach (Pending death in pending)
            {
                int index = deaths.FindIndex(c => c.PlayerId == death.PlayerId);
                if (index < 0) deaths.Add(death);
                else if (death.Cause == CombatDeathCause.Bomb &&
                         deaths[index].Cause != CombatDeathCause.Bomb)
                    deaths[index] = death;
            }
            // The queue is emptied before the session is resolved, so without a session the queued
            // deaths are discarded.
            pending.Clear();
            PlayerSessionManager session = PlayerSessionManager.Resolve();
            if (session == null) return;
            bool changed = false;
            foreach (Pending death in deaths)
            {
                int seat = SeatOf(death.PlayerId);
                PlayerInfo info = seat >= 0 ? session.FindBySeat(seat) : null;
                // Players who are no longer alive are skipped, so a repeated death causes no
                // second execution.
                if (info == null || info.LifeState != PlayerLifeState.Alive) continue;
                session.SetExecuted(seat);
                changed = true;
                Debug.Log($"[CombatDeath] seat={seat} player={death.PlayerId} cause={death.Cause} attacker={death.Attacker}");
            }
            if (!changed) return;
            // Stage failure is checked only after some death was applied, and only when every
            // player is now not alive.
            foreach (PlayerInfo item in session.Players)
                if (item.LifeState == PlayerLifeState.Alive) return;
            StageManager stage = FindAnyObjectByType<StageManager>();
            if (stage != null && stage.CurrentState == StageStateType.InProgress)
                stage.NotifyStageFailed();
        }

        private static int SeatOf(ulong playerId)
        {
            // With no network session, id 1 stands for the local player, whose seat comes from its
            // PlayerExecutionState.
            if (!NetworkAuthority.IsSessionActive && playerId == 1)
                return LocalPlayer.Find()?.GetComponent<PlayerExecutionState>()?.PlayerId ?? -1;
            // An id that cannot be mapped names no player, so no seat is taken.
            bool mapped = AdvancePlayerId.TryToNgo(playerId, out ulong clientId);
            // Only spawned network players owned by the mapped client count.
            foreach (NetworkPlayer player in FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None))
                if (player.IsSpawned && mapped && player.OwnerClientId == clientId)
                    return player.Seat;
            return -1;
        }
    }
}
