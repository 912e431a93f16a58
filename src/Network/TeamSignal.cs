/*
 * Validates, rate-limits and routes contextual team signals from the local player, then passes
 * received signals to subscribers through the Received event. Send chooses a path from the session
 * state: a dedicated-server envelope, a lobby roster RPC, or, with no active session, direct local
 * delivery through Deliver. Deliver checks the message again and drops it outside the stage phase
 * before raising Received. One static send time enforces the cooldown across every path, and Clear
 * and Reset zero it.
 */
using System;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Player;

namespace CallaDex.Network
{
    public readonly struct TeamSignalMessage
    {
        public readonly ulong ClientId;
        public readonly int Seat;
        public readonly TeamSignalKind Kind;
        public readonly Vector3 Position;

        public TeamSignalMessage(ulong clientId, int seat, TeamSignalKind kind, Vector3 position)
        {
            ClientId = clientId; Seat = seat; Kind = kind; Position = position;
        }
    }

    /// <summary>Contextual stage team signals sent to the other players.</summary>
    public static class TeamSignal
    {
        public const float Cooldown = 1f;
        public const float PingSeconds = 4f;
        public const float HeadSeconds = 3f;
        public const float BubbleSeconds = 4f;
        public const float MaxDistance = 120f;

        /// <summary>
        /// Real-time timestamp before which Send refuses. It is set to now plus Cooldown only after
        /// a successful send, so rejected attempts don't restart the cooldown.
        /// </summary>
        static double nextSendAt;
        public static event Action<TeamSignalMessage> Received;
        public static event Action Cleared;
        /// <summary>True while the held context wheel (and its display pause) is open.</summary>
        public static bool WheelOpen
        {
            get => InputManager.SignalSelectionActive;
            internal set => InputManager.SetSignalSelectionActive(value);
        }

        /// <summary>
        /// Runs at subsystem registration and clears handlers, the cooldown and the wheel flag left
        /// over from an earlier play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Reset()
        {
            Received = null;
            Cleared = null;
            nextSendAt = 0;
            WheelOpen = false;
        }

        /// <summary>
        /// Accepts kind values 0 through 8 and finite coordinates no more than 10000 units from
        /// zero on each axis. For example, a point with x = 10000.5 or a NaN component is rejected.
        /// </summary>
        public static bool IsValid(int kind, Vector3 point)
        {
            return kind >= 0 && kind <= 8 && float.IsFinite(point.x) && float.IsFinite(point.y)
                && float.IsFinite(point.z) && Mathf.Abs(point.x) <= 10000f
                && Mathf.Abs(point.y) <= 10000f && Mathf.Abs(point.z) <= 10000f;
        }

        public static void Clear()
        {
            nextSendAt = 0;
            WheelOpen = false;
            Cleared?.Invoke();
        }

        /// <summary>
        /// Returns false without starting the cooldown when the signal is invalid, the cooldown is
        /// still running, or modal input is blocked. It also returns false when the local player is
        /// missing or not controllable, or when a ping lies more than MaxDistance from the player.
        /// </summary>
        public static bool Send(TeamSignalKind kind, Vector3 point)
        {
            double now = Time.realtimeSinceStartupAsDouble;
            if (!IsValid((int)kind, point) || now < nextSendAt || InputManager.ModalInputBlocked)
            {
                return false;
            }
            IRoomSession session = RoomSession.Current;
            Transform local = LocalPlayer.Find();
            if (local == null || !PlayerOwnership.CanControl(local))
            {
                return false;
            }
            if (kind == TeamSignalKind.Ping
                && Vector3.Distance(local.position, point) > MaxDistance)
            {
                return false;
            }
            // In an active session, signals are allowed only in the stage phase. The dedicated
            // path also needs a welcomed client and tags the request with that client's scene
            // generation.
            if (session.IsActive)
            {
                if (session.Phase != RoomPhase.Stage)
                {
                    return false;
                }
                if (NetworkAuthority.Dedicated?.IsSessionActive == true)
                {
                    var client = DedicatedSessionClient.Active;
                    if (client == null || !client.IsWelcomed)
                    {
                        return false;
                    }
                    client.Send(new Envelope { TeamSignalRequest = new TeamSignalRequest
                    {
                        Generation = client.SceneGeneration,
                        Kind = (int)kind, X = point.x, Y = point.y, Z = point.z
                    } });
                }
                else if (session.Roster is LobbyRoster roster && roster.IsSpawned)
                {
                    // The roster RPC carries the sender's scene name along with the kind and the
                    // point.
                    roster.SendTeamSignalRpc((int)kind, point,
                        new Unity.Collections.FixedString128Bytes(local.gameObject.scene.name));
                }
                else return false;
            }
            else
            {
                var execution = local.GetComponent<PlayerExecutionState>();
                // With no active session, the message uses client id 0 and the player's id as the
                // seat, or 0 if there is no execution state, and is delivered at once.
                Deliver(new TeamSignalMessage(0, execution?.PlayerId ?? 0, kind, point));
            }
            nextSendAt = now + Cooldown;
            return true;
        }

        public static void Deliver(TeamSignalMessage message)
        {
            // Only seats 0 through 3 are accepted. Out-of-range or invalid messages are dropped
            // without notice.
            if (!IsValid((int)message.Kind, message.Position) || message.Seat < 0 || message.Seat > 3)
            {
                return;
            }
            if (RoomSession.Current.IsActive && RoomSession.Current.Phase != RoomPhase.Stage)
            {
                return;
            }
            Received?.Invoke(message);
        }
    }
}
