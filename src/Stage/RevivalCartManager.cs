/*
 * Runs timed revivals for dead players whose bodies sit in a revive cart. On the authority, every
 * way of placing a body (direct, from a carried corpse, or from a client request) ends in
 * StartRevival, which records an end time in server seconds and announces it through the bound
 * stage network state. CompleteDue, run from LateUpdate, later respawns each player whose time has
 * passed, in end-time order. Clients keep only the announced end times, mirror them through the
 * stage's events, and forward place and remove requests instead of acting on them. Update rebinds
 * whenever the replicated stage object changes, clearing all revivals from the old one first.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Stage
{
    [DefaultExecutionOrder(94)]
    public class RevivalCartManager : MonoBehaviour
    {
        /// <summary>
        /// Clamped to at least 0.1 seconds when a revival starts, so 0 or a negative value still
        /// gives a short countdown.
        /// </summary>
        [SerializeField] private float reviveDurationSeconds = 15f;
        /// <summary>
        /// May be null; CompleteRevival then skips the respawn but still raises its events and the
        /// announcement.
        /// </summary>
        [SerializeField] private PlayerSessionManager playerSessionManager;

        /// <summary>
        /// On the authority these fire from the local start, cancel and completion paths. On
        /// clients the started, cancelled and completed events fire from stage announcements
        /// instead. OnPlayerRevived fires only on the authority, and ResetAll raises
        /// OnRevivalCancelled on either side.
        /// </summary>
        public event Action<int> OnRevivalStarted;
        public event Action<int> OnRevivalCancelled;
        public event Action<int> OnPlayerRevived;
        public event Action<int> OnRevivalCompleted;

        /// <summary>
        /// Filled only by StartRevival, so it stays empty on clients; it holds the revivals this
        /// side will complete.
        /// </summary>
        private readonly HashSet<int> activeRevivals = new HashSet<int>();
        /// <summary>
        /// Server-time end of each known revival. Clients fill it from announcements, so IsReviving
        /// and GetRemainingSeconds work on both sides.
        /// </summary>
        private readonly Dictionary<int, double> revivalEndTimes = new Dictionary<int, double>();
        /// <summary>
        /// Set by PrepareForMaintenance and cleared only by ResetForNewAttempt. While it is set,
        /// CanStartRevival is false, which also stops completions.
        /// </summary>
        private bool enteringMaintenance;
        private IStageNetworkState boundStage;

        private void Awake()
        {
            SceneObjects<RevivalCartManager>.Register(this);
        }

        public void BindPlayerSession(PlayerSessionManager session)
        {
            playerSessionManager = session;
        }

        public bool IsReviving(int playerId)
        {
            return activeRevivals.Contains(playerId) || revivalEndTimes.ContainsKey(playerId);
        }

        /// <summary>
        /// Before a stage is bound, times come from the local simulation clock, so end times
        /// recorded then are on that clock.
        /// </summary>
        private double ServerNow => boundStage != null ? boundStage.ServerNow : SimulationTime.timeAsDouble;

        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        private bool CanStartRevival
        {
            get
            {
                // Challenge runs and maintenance block revivals entirely.
                if (enteringMaintenance || AdvanceLink.Session.IsChallengeRun)
                {
                    return false;
                }
                // The stage state comes from the bound stage, then the replicated current stage,
                // then a scene StageManager. With none of them it defaults to InProgress, which
                // allows revivals.
                var stage = boundStage != null
                    ? (StageStateType)boundStage.StageState
                    : StageReplication.Current != null
                        ? (StageStateType)StageReplication.Current.StageState
                        : FindAnyObjectByType<StageManager>()?.CurrentState ?? StageStateType.InProgress;
                // Only Prepare and InProgress allow starting, and CompleteDue uses the same test,
                // so a revival whose end passes in another state stays active until the stage
                // returns to one of these.
                return stage == StageStateType.Prepare
                    || stage == StageStateType.InProgress;
            }
        }

        // SERVER TIME IS FIXED: countdowns never compare client clock phase to server clock phase.
        public float GetRemainingSeconds(int playerId)
        {
            // Example: an end time of 120.0 at server time 112.5 gives 7.5. Once server time
            // passes 120 the clamp gives 0, and a player with no recorded end also gets 0.
            if (!revivalEndTimes.TryGetValue(playerId, out var endsAt)) return 0f;
            return Mathf.Max(0f, (float)(endsAt - ServerNow));
        }

        private void Update()
        {
            // While simulation time is paused, neither rebinding nor completion runs.
            if (!SimulationTime.Advancing)
            {
                return;
            }
            var currentStage = StageReplication.Current;
            if (!ReferenceEquals(boundStage, currentStage))
            {
                if (boundStage != null)
                {
                    // Reset runs before unbinding so the authority's cancellations are still
                    // announced through the old stage.
                    ResetAll();
                    UnbindNetworkState();
                }
                if (currentStage == null)
                {
                    return;
                }
                boundStage = currentStage;
                boundStage.OnRevivalAnnounced += HandleRevivalAnnounced;
                boundStage.OnRevivalCancelled += HandleRevivalCancelled;
                boundStage.OnRevivalCompleted += HandleRevivalCompleted;
                // Only the authority handles place and remove requests sent by clients.
                if (HasAuthority)
                {
                    boundStage.OnServerPlaceBodyRequested += HandleServerPlaceBodyRequested;
                    boundStage.OnServerRemoveBodyRequested += HandleServerRemoveBodyRequested;
                }
                if (boundStage.ActiveRevivals != null)
                {
                    // Revivals already running on the newly bound stage are replayed through the
                    // announcement handler, iterating over a copy of them.
                    foreach (var entry in new List<KeyValuePair<int, double>>(boundStage.ActiveRevivals))
                    {
                        HandleRevivalAnnounced(entry.Key, entry.Value);
                    }
                }
                if (!HasAuthority)
                {
                    // Clients also ask for a snapshot to catch up on revivals announced before
                    // this binding.
                    boundStage.RequestRevivalSnapshot();
                }
            }
        }

        private void OnDestroy()
        {
            SceneObjects<RevivalCartManager>.Unregister(this);
            UnbindNetworkState();
        }

        private void LateUpdate()
        {
            // Running in LateUpdate puts completion checks after this frame's Update rebinding.
            if (SimulationTime.Advancing) CompleteDue();
        }

        private void UnbindNetworkState()
        {
            if (boundStage == null)
            {
                return;
            }
            boundStage.OnRevivalAnnounced -= HandleRevivalAnnounced;
            boundStage.OnRevivalCancelled -= HandleRevivalCancelled;
            boundStage.OnRevivalCompleted -= HandleRevivalCompleted;
            // Removing handlers that were never added, as on clients, has no effect in C#.
            boundStage.OnServerPlaceBodyRequested -= HandleServerPlaceBodyRequested;
            boundStage.OnServerRemoveBodyRequested -= HandleServerRemoveBodyRequested;
            boundStage = null;
        }

        private void HandleRevivalAnnounced(int playerId, double endServerTime)
        {
            revivalEndTimes[playerId] = endServerTime;
            // The authority already raised OnRevivalStarted in StartRevival, so only clients raise
            // it here.
            if (!HasAuthority) OnRevivalStarted?.Invoke(playerId);
        }

        private void HandleRevivalCancelled(int playerId)
        {
            revivalEndTimes.Remove(playerId);
            if (!HasAuthority) OnRevivalCancelled?.Invoke(playerId);
        }

        private void HandleRevivalCompleted(int playerId)
        {
            revivalEndTimes.Remove(playerId);
            if (!HasAuthority) OnRevivalCompleted?.Invoke(playerId);
        }

        public void ResetForNewAttempt()
        {
            enteringMaintenance = false;
            ResetAll();
        }

        public void ResetAll()
        {
            activeRevivals.Clear();
            // Iterates a copy of the keys so handlers run by the events cannot disturb the
            // enumeration. Every player with a known end time gets OnRevivalCancelled, on clients
            // too.
            foreach (var playerId in new List<int>(revivalEndTimes.Keys))
            {
                OnRevivalCancelled?.Invoke(playerId);
                if (HasAuthority)
                {
                    // Only the authority tells other peers; clients clear just their own mirror.
                    boundStage?.AnnounceRevivalCancelled(playerId);
                }
            }
            revivalEndTimes.Clear();
        }

        public void PrepareForMaintenance()
        {
            // The flag is set before resetting so that no new revival can start afterwards.
            enteringMaintenance = true;
            ResetAll();
        }

        public bool PlaceBody(int playerId)
        {
            // On a client with a bound stage this only sends a request and returns true, meaning
            // the request was sent, not that a revival began.
            if (!CanStartRevival)
            {
                return false;
            }
            if (enteringMaintenance)
            {
                return false;
            }
            if (!HasAuthority)
            {
                if (boundStage == null) return false;
                boundStage.RequestPlaceBody(playerId);
                return true;
            }
            // With an active network session the authority refuses this direct path, which leaves
            // carts and client requests. Offline it starts the revival at once, and the return
            // value reports whether it really began.
            if (NetworkAuthority.IsSessionActive || IsReviving(playerId))
            {
                return false;
            }
            StartRevival(playerId);
            return IsReviving(playerId);
        }

        public bool TryPlaceBodyFromCart(PlayerCorpseCarrier carrier, PlayerCorpse corpse, ReviveCart cart)
        {
            // All guards run before anything moves. The authority must be in a networked session,
            // the stage must allow revivals, the cart must be empty, and this player must not
            // already be reviving.
            if (!HasAuthority || !NetworkAuthority.IsSessionActive || !CanStartRevival
                || carrier == null || corpse == null || cart == null || cart.HeldCorpse != null
                || IsReviving(corpse.ExecutionState.PlayerId))
            {
                return false;
            }
            var currentCarrier = carrier.GetComponent<NetworkPlayer>();
            var currentCorpse = corpse.GetComponent<NetworkPlayer>();
            // The carrier must be the server-side instance, alive and seated. The corpse's seat
            // must match the executed player and this carrier must be carrying it. The carrier
            // must also be within 3 planar units of the cart.
            if (currentCarrier == null || currentCorpse == null || !currentCarrier.IsServer
                || !currentCarrier.IsAlive || currentCarrier.Seat < 0
                || currentCorpse.Seat != corpse.ExecutionState.PlayerId
                || currentCorpse.CorpseCarrierSeat != currentCarrier.Seat
                || !IsNearCart(currentCarrier.transform.position, cart))
            {
                return false;
            }
            // The revival starts only after the corpse has been stored at the cart's storage
            // point.
            if (!currentCorpse.ServerTryStoreCorpse(currentCarrier, cart.StoragePosition))
            {
                return false;
            }
            StartRevival(currentCorpse.Seat);
            return true;
        }

        private void HandleServerPlaceBodyRequested(ulong senderClientId, int playerId)
        {
            // A client's place request succeeds only if the sender is carrying this player's
            // corpse and the nearest cart in range is empty. Failures are dropped with nothing
            // sent back.
            if (!CanStartRevival || IsReviving(playerId)
                || !TryGetServerActor(senderClientId, playerId, out var actor, out var corpse)
                || corpse.CorpseCarrierSeat != actor.Seat
                || !TryGetNearestCart(actor.transform.position, out var cart) || cart.HeldCorpse != null)
            {
                return;
            }
            if (!corpse.ServerTryStoreCorpse(actor, cart.StoragePosition))
            {
                return;
            }
            StartRevival(playerId);
        }

        private void HandleServerRemoveBodyRequested(ulong senderClientId, int playerId)
        {
            // Removal needs a living sender with free hands, standing near the cart that holds
            // this player's corpse while its revival is active. The revival is then cancelled
            // through RemoveBody.
            if (!TryGetServerActor(senderClientId, playerId, out var actor, out var corpse) || !actor.IsAlive
                || IsCarryingCorpse(actor.Seat)
                || !TryGetNearestCart(actor.transform.position, out var cart)
                || cart.HeldCorpse == null || cart.HeldCorpse.ExecutionState.PlayerId != playerId
                || !IsReviving(playerId))
            {
                return;
            }
            RemoveBody(playerId);
        }

        private static bool TryGetServerActor(ulong senderClientId, int playerId, out NetworkPlayer actor, out NetworkPlayer corpse)
        {
            actor = null;
            corpse = null;
            var manager = NetworkManager.Singleton;
            if (manager == null || manager.SpawnManager == null)
            {
                return false;
            }
            // The actor is resolved from the sender's client id, not from anything in the request.
            var playerObject = manager.SpawnManager.GetPlayerNetworkObject(senderClientId);
            if (playerObject == null)
            {
                return false;
            }
            actor = playerObject.GetComponent<NetworkPlayer>();
            // An actor whose seat is the target seat is rejected, so a player cannot handle their
            // own body.
            if (actor == null || !actor.IsServer || !actor.IsSpawned || !actor.IsAlive
                || actor.Seat < 0 || actor.Seat == playerId)
            {
                return false;
            }
            // The corpse is the first spawned player found on the target seat, in unsorted order.
            // The lookup fails if that player is alive.
            foreach (var candidate in FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None))
            {
                if (candidate == null || !candidate.IsSpawned || candidate.Seat != playerId)
                {
                    continue;
                }
                corpse = candidate;
                break;
            }
            return corpse != null && !corpse.IsAlive;
        }

        private static bool IsCarryingCorpse(int seat)
        {
            foreach (var candidate in FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None))
            {
                if (candidate != null && candidate.IsSpawned && candidate.CorpseCarrierSeat == seat)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool TryGetNearestCart(Vector3 actorPosition, out ReviveCart nearest)
        {
            nearest = null;
            // The bound of 9 is compared against squared planar distance, so only carts within 3
            // units count, the same radius IsNearCart uses. On an exact tie the later candidate
            // wins because of <=.
            var nearestDistance = 9f;
            foreach (var candidate in FindObjectsByType<ReviveCart>(FindObjectsSortMode.None))
            {
                if (candidate == null || !candidate.isActiveAndEnabled)
                {
                    continue;
                }
                var distance = InteractionRules.PlanarDistance(actorPosition, candidate.transform.position);
                var sqrDistance = distance * distance;
                if (sqrDistance <= nearestDistance)
                {
                    nearestDistance = sqrDistance;
                    nearest = candidate;
                }
            }
            return nearest != null;
        }

        private static bool IsNearCart(Vector3 actorPosition, ReviveCart cart)
        {
            return cart != null && InteractionRules.PlanarDistance(actorPosition, cart.transform.position)
                <= 3f;
        }

        private void StartRevival(int playerId)
        {
            if (!CanStartRevival || IsReviving(playerId))
            {
                return;
            }
            // Example: with the default 15 seconds at server time 100 the end is 115; a setting of
            // 0 gives 100.1.
            var endServerTime = ServerNow + Mathf.Max(0.1f, reviveDurationSeconds);
            activeRevivals.Add(playerId);
            revivalEndTimes[playerId] = endServerTime;
            // Local listeners hear of the start before it is announced to other peers.
            OnRevivalStarted?.Invoke(playerId);
            if (boundStage != null)
            {
                boundStage.AnnounceRevival(playerId, endServerTime);
            }
        }

        public bool RemoveBody(int playerId)
        {
            // As in PlaceBody, true from a client only means the request was sent.
            if (!HasAuthority)
            {
                if (boundStage == null) return false;
                boundStage.RequestRemoveBody(playerId);
                return true;
            }
            // On the authority only an active revival can be cancelled; its end time goes with it,
            // and the cancellation is raised and announced.
            if (!activeRevivals.Remove(playerId))
            {
                return false;
            }
            revivalEndTimes.Remove(playerId);
            OnRevivalCancelled?.Invoke(playerId);
            boundStage?.AnnounceRevivalCancelled(playerId);
            return true;
        }

        public void CompleteDue()
        {
            // Only the authority completes revivals, and none complete while the stage blocks
            // revivals.
            if (!HasAuthority || activeRevivals.Count == 0 || !CanStartRevival)
            {
                return;
            }
            // The stage test is repeated after this call, so nothing completes if the stage has
            // left Prepare or InProgress by then.
            CombatDeathFlow.CompleteDue();
            if (!CanStartRevival)
            {
                return;
            }
            // One timestamp serves the whole pass, so every revival is judged against the same
            // instant.
            var now = ServerNow;
            var ids = new List<int>(activeRevivals);
            // Deterministic completion order: earliest endTime first, ties by playerId.
            ids.Sort((a, b) =>
            {
                // Example: players 7 and 3 ending at 110 and player 5 ending at 105 complete in
                // the order 5, 3, 7.
                var compare = EndTimeOf(a).CompareTo(EndTimeOf(b));
                return compare != 0 ? compare : a.CompareTo(b);
            });
            foreach (var playerId in ids)
            {
                // Each completion respawns a player and raises events, so the stage is checked
                // again before the next one.
                if (!CanStartRevival)
                {
                    return;
                }
                if (revivalEndTimes.TryGetValue(playerId, out var endsAt) && now >= endsAt)
                {
                    CompleteRevival(playerId);
                }
            }
        }

        private void CompleteRevival(int playerId)
        {
            // Does nothing if the revival was already removed, so a player completes at most once
            // per revival.
            if (!activeRevivals.Remove(playerId))
            {
                return;
            }
            revivalEndTimes.Remove(playerId);
            // The respawn is requested before any event fires.
            playerSessionManager?.Respawn(playerId);
            OnRevivalCompleted?.Invoke(playerId);
            // OnRevivalCompleted fires before OnPlayerRevived, and clients are told through the
            // stage last.
            OnPlayerRevived?.Invoke(playerId);
            boundStage?.AnnounceRevivalCompleted(playerId);
        }

        private double EndTimeOf(int playerId)
        {
            // A player without an end time sorts after all others.
            return revivalEndTimes.TryGetValue(playerId, out var endsAt) ? endsAt : double.PositiveInfinity;
        }
    }
}
