using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
namespace CallaDex.Combat
{
    using UnityEngine;

    /// <summary>
    /// Plays other players' attacks on watching clients. Accepted combat events from a foreign player start the
    /// attacker's attack animation at the elapsed swing time, and the swing sound while the swing is still early.
    /// </summary>
    public sealed class RemoteAttackPresenter : MonoBehaviour
    {
        private static RemoteAttackPresenter instance;

        /// <summary>
        /// Resetting at subsystem registration clears a stale instance when domain reload is
        /// disabled, so Install runs again in the next play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            instance = null;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            if (instance != null)
            {
                return;
            }

            GameObject host = new GameObject("RemoteAttackPresenter");
            // The presenter outlives scene loads, so remote attacks keep playing across scenes.
            DontDestroyOnLoad(host);
            host.AddComponent<RemoteAttackPresenter>();
        }

        private void Awake()
        {
            // The first Awake sets instance, which makes later Install calls return early.
            instance = this;
        }

        private void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
            // presenter from receiving events.
            CombatEventFeed.Received += Present;
        }

        private void OnDisable()
        {
            CombatEventFeed.Received -= Present;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Plays a foreign player's attack for a combat event. Returns false for weapon 5, non-player attackers,
        /// rejected or own attacks, events without a usable elapsed time, missing or executed actors, and actors no
        /// longer holding the event's weapon.
        /// </summary>
        public static bool Present(CombatEvent combatEvent, ulong localPlayerId, double serverNow)
        {
            // The null-conditional makes a null event skip this check; the next check then rejects
            // it.
            if (combatEvent?.Weapon == 5)
            {
                return false;
            }

            if (combatEvent?.Attacker == null
                || combatEvent.Attacker.Kind != CombatantKind.Player)
            {
                return false;
            }

            // The local player's own attacks are skipped here, so they are not played twice.
            if (combatEvent.Outcome == CombatOutcome.Rejected
                || combatEvent.Attacker.Id == localPlayerId)
            {
                return false;
            }

            double? elapsed = AttackOutcomeTracker.RemoteSwingElapsed(serverNow, combatEvent.HitAt);
            if (!elapsed.HasValue)
            {
                return false;
            }

            GameObject actor = CombatPlayers.Find(combatEvent.Attacker.Id);
            PlayerToolWorkAnimation tool;
            if (actor == null || !actor.TryGetComponent(out tool))
            {
                return false;
            }

            PlayerExecutionState execution = actor.GetComponent<PlayerExecutionState>();
            if (execution != null && execution.IsExecuted)
            {
                return false;
            }

            ResourceGatherer gatherer;
            // An actor without a ResourceGatherer is not checked for its held tool and still plays
            // the attack.
            if (actor.TryGetComponent(out gatherer)
                && (int)gatherer.HeldTool != combatEvent.Weapon)
            {
                return false;
            }

            tool.PlayAttack((ToolType)combatEvent.Weapon, (float)elapsed.Value,
                CombatAttackMotion.Reverse(combatEvent.RequestId));
            // Past 0.22 seconds of elapsed swing the sound is skipped while the animation still
            // plays from that point.
            if (elapsed.Value < 0.22)
            {
                CombatFeedbackProfile.PlaySwing(combatEvent.Weapon, actor.transform);
            }
            return true;
        }

        private static void Present(CombatEvent combatEvent)
        {
            // The event handler takes the local player and server clock at the moment of receipt,
            // so the swing offset matches when the event arrived.
            Present(combatEvent, AdvanceLink.Current.LocalPlayerId, CombatPlayers.ServerNow());
        }
    }
}
