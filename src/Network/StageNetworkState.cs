/*
 * Replicates shared stage state from the server to every peer and carries client requests back to
 * the server. The server writes network variables through the Publish methods, and each peer turns
 * variable changes into the C# events that its listeners subscribe to. Revival timers are not held
 * in network variables. They are kept in a per-peer dictionary that the server updates and then
 * mirrors through broadcast RPCs, and a late client can rebuild it by asking for a targeted
 * snapshot. Client requests take one of two RPC paths depending on whether the QA launch mode is
 * on. The QA path carries an epoch for QaGameplayGate to check before the shared Apply method
 * runs.
 */
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.QA.Runtime;
using CallaDex.Stage;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    [RequireComponent(typeof(NetworkObject))]
    public sealed class StageNetworkState : NetworkBehaviour, IStageNetworkState
    {
        /// <summary>
        /// Set when this object spawns on the network and cleared on despawn, so it is null before
        /// spawn and after teardown.
        /// </summary>
        public static StageNetworkState Instance { get; private set; }
        public KingHeadFeedbackState KingHeadFeedback => kingHeadFeedback.Value;
        /// <summary>
        /// False until the object is spawned, even if the replicated value would read as valid.
        /// </summary>
        public bool KingHeadFeedbackAvailable => IsSpawned && KingHeadFeedback.IsValid;
        public event System.Action<KingHeadFeedbackState> OnKingHeadFeedbackReplicated;

        private readonly NetworkVariable<int> stageState = new NetworkVariable<int>();
        private readonly NetworkVariable<float> kingMood = new NetworkVariable<float>();
        /// <summary>
        /// Starts at 100 so mood can be read against a nonzero maximum before the server publishes
        /// one.
        /// </summary>
        private readonly NetworkVariable<float> kingMaxMood = new NetworkVariable<float>(100f);
        private readonly NetworkVariable<KingHeadFeedbackState> kingHeadFeedback = new NetworkVariable<KingHeadFeedbackState>();
        /// <summary>
        /// Absolute server time at which the countdown ends; zero or less means no countdown is
        /// running.
        /// </summary>
        private readonly NetworkVariable<double> countdownDeadline = new NetworkVariable<double>();
        private readonly NetworkVariable<double> maintenanceEndTime = new NetworkVariable<double>();
        private readonly NetworkVariable<int> maintenanceInside = new NetworkVariable<int>();
        private readonly NetworkVariable<int> maintenanceTotal = new NetworkVariable<int>();
        private readonly NetworkVariable<Vector3> carriagePosition = new NetworkVariable<Vector3>();
        private readonly NetworkVariable<float> carriageYaw = new NetworkVariable<float>();
        private readonly NetworkVariable<bool> carriageMoving = new NetworkVariable<bool>();
        private readonly NetworkVariable<int> carriageResetCount = new NetworkVariable<int>();
        private readonly NetworkVariable<bool> carriagePoseAvailable = new NetworkVariable<bool>();
        /// <summary>
        /// Starts at -1, which reads as no seat because real seats are not negative.
        /// </summary>
        private readonly NetworkVariable<int> executionTargetSeat = new NetworkVariable<int>(-1);

        public double MaintenanceEndTime => maintenanceEndTime.Value;
        public int MaintenanceInside => maintenanceInside.Value;
        public int MaintenanceTotal => maintenanceTotal.Value;

        public void PublishKingHeadFeedback(KingHeadFeedbackState feedback)
        {
            // Invalid feedback is dropped rather than written, so the replicated value only ever
            // changes to a valid state.
            if (IsServer && IsSpawned && feedback.IsValid) kingHeadFeedback.Value = feedback;
        }

        /// <summary>
        /// Server-only; on clients or before spawn the call does nothing, because only the server
        /// may write these variables.
        /// </summary>
        public void PublishMaintenanceDeparture(int inside, int total, double endTime)
        {
            if (!IsServer || !IsSpawned) return;
            maintenanceInside.Value = inside;
            maintenanceTotal.Value = total;
            maintenanceEndTime.Value = endTime;
        }

        public event System.Action<int> OnStageStateReplicated;
        public event System.Action<float> OnKingMoodReplicated;
        public event System.Action<int> OnExecutionPlayed;

        public int StageState => stageState.Value;
        public float KingMood => kingMood.Value;
        public float KingMaxMood => kingMaxMood.Value;
        /// <summary>
        /// Example: with a deadline of 130.0 and ServerNow at 125.5 this returns 4.5, and once the
        /// deadline has passed Mathf.Max clamps it to 0.
        /// </summary>
        public float CountdownRemaining => countdownDeadline.Value > 0 ? Mathf.Max(0f, (float)(countdownDeadline.Value - ServerNow)) : 0;
        public int ExecutionTargetSeat => executionTargetSeat.Value;
        public Vector3 CarriagePosition => carriagePosition.Value;
        public float CarriageYaw => carriageYaw.Value;
        public bool CarriageMoving => carriageMoving.Value;
        public int CarriageResetCount => carriageResetCount.Value;
        public bool CarriagePoseAvailable => carriagePoseAvailable.Value;

        public void PublishExecutionTarget(int seat)
        {
            if (IsServer && IsSpawned) executionTargetSeat.Value = seat;
        }

        public override void OnNetworkSpawn()
        {
            // Handlers are attached here rather than in Awake because network variable values and
            // change callbacks exist only while the object is spawned.
            Instance = this;
            stageState.OnValueChanged += HandleStageStateChanged;
            kingMood.OnValueChanged += HandleMoodChanged;
            kingMaxMood.OnValueChanged += HandleMaxMoodChanged;
            kingHeadFeedback.OnValueChanged += HandleHeadFeedbackChanged;
        }

        public override void OnNetworkDespawn()
        {
            // The revival table is local to each peer, so it is emptied on despawn to avoid
            // keeping stale seats into a later spawn.
            activeRevivals.Clear();
            stageState.OnValueChanged -= HandleStageStateChanged;
            kingMood.OnValueChanged -= HandleMoodChanged;
            kingMaxMood.OnValueChanged -= HandleMaxMoodChanged;
            kingHeadFeedback.OnValueChanged -= HandleHeadFeedbackChanged;
            // Only clears the singleton if no other instance has already replaced it.
            if (Instance == this) Instance = null;
        }

        public void PublishStageState(int state)
        {
            if (!IsServer || !IsSpawned) return;
            stageState.Value = state;
        }

        public void PublishCountdownEnd(double endTime)
        {
            if (!IsServer || !IsSpawned) return;
            countdownDeadline.Value = endTime;
        }

        public void PublishKingMood(float mood, float maxMood)
        {
            if (!IsServer || !IsSpawned) return;
            // Max is written before mood. Each change raises OnKingMoodReplicated with the current
            // mood, so listeners are notified even when only the maximum changes.
            kingMaxMood.Value = maxMood;
            kingMood.Value = mood;
        }

        /// <summary>
        /// Marks the carriage as moving; PublishCarriageStopped and PublishCarriageReset write the
        /// same pose but clear the flag.
        /// </summary>
        public void PublishCarriagePose(Vector3 position, Vector3 forward)
        {
            if (!IsServer || !IsSpawned) return;
            WriteCarriagePose(position, forward);
            carriageMoving.Value = true;
        }

        public void PublishCarriageStopped(Vector3 position, Vector3 forward)
        {
            if (!IsServer || !IsSpawned) return;
            WriteCarriagePose(position, forward);
            carriageMoving.Value = false;
        }

        public void PublishCarriageReset(Vector3 position, Vector3 forward)
        {
            if (!IsServer || !IsSpawned) return;
            WriteCarriagePose(position, forward);
            carriageMoving.Value = false;
            // The counter lets clients detect a reset even when the reset pose matches the
            // previous one, because a changed value is what marks the event.
            carriageResetCount.Value++;
        }

        private void WriteCarriagePose(Vector3 position, Vector3 forward)
        {
            carriagePosition.Value = position;
            // Yaw is the heading around world up. For example, a forward of (1,0,0) gives 90
            // degrees. A zero-length forward has no direction, so the previous yaw is kept.
            carriageYaw.Value = forward.sqrMagnitude > Mathf.Epsilon ? Quaternion.LookRotation(forward, Vector3.up).eulerAngles.y : carriageYaw.Value;
            // Once any pose has been written this stays true, so readers can tell a real pose from
            // the default origin.
            carriagePoseAvailable.Value = true;
        }

        /// <summary>
        /// Only the maintenance retry is supported: false is returned when toMaintenance is false
        /// or the object is not spawned. True means the request was sent, not that the server
        /// accepted it.
        /// </summary>
        public bool RequestRetryStage(bool toMaintenance = false)
        {
            if (!toMaintenance || !IsSpawned) return false;
            if (RuntimeLaunch.IsQa) RequestRetryMaintenanceQaRpc(QaGameplayGate.Epoch(NetworkManager)); else RequestRetryMaintenanceRpc();
            return true;
        }

        /// <summary>
        /// Each mode ignores the other's RPC, so a request is handled once and only through the
        /// path that matches the launch mode.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void RequestRetryMaintenanceRpc(RpcParams rpc = default) { if (!RuntimeLaunch.IsQa) ApplyRetryMaintenance(rpc); }
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void RequestRetryMaintenanceQaRpc(ulong epoch, RpcParams rpc = default) { if (QaGameplayGate.Accept(NetworkManager, epoch, false)) ApplyRetryMaintenance(rpc); }
        private void ApplyRetryMaintenance(RpcParams rpc)
        {
            // Proceeds only when the RPC came from the server's own client id, so only the host
            // side can trigger the retry through this path.
            if (!IsServer || rpc.Receive.SenderClientId != NetworkManager.ServerClientId) return;
            GameManager.Instance?.ActiveStage?.Stage?.RetryViaMaintenance();
        }

        /// <summary>
        /// Broadcast to every client and the host, where it raises OnExecutionPlayed with the seat.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        public void PlayExecutionRpc(int seat)
        {
            OnExecutionPlayed?.Invoke(seat);
        }
        public void PlayExecution(int seat) { PlayExecutionRpc(seat); }

        /// <summary>
        /// The server records the revival end time locally before broadcasting. When the host
        /// receives its own broadcast it writes the same value again, which leaves the entry
        /// unchanged.
        /// </summary>
        public void AnnounceRevival(int seat, double endServerTime)
        {
            if (!IsServer || !IsSpawned) return;
            activeRevivals[seat] = endServerTime;
            AnnounceRevivalRpc(seat, endServerTime);
        }

        public void AnnounceRevivalCancelled(int seat)
        {
            if (!IsServer || !IsSpawned) return;
            activeRevivals.Remove(seat);
            AnnounceRevivalCancelledRpc(seat);
        }

        public void AnnounceRevivalCompleted(int seat)
        {
            if (!IsServer || !IsSpawned) return;
            activeRevivals.Remove(seat);
            AnnounceRevivalCompletedRpc(seat);
        }
        public void RequestPlaceBody(int seat) => RequestPlaceBodyRequest(seat);
        public void RequestRemoveBody(int seat) => RequestRemoveBodyRequest(seat);
        public void RequestCarryCorpse(int seat) => RequestCarryCorpseRequest(seat);
        public void RequestDropCorpse(int seat, ulong originalOwner) => RequestDropCorpseRequest(seat, originalOwner);
        /// <summary>
        /// Intentionally takes no action with the flag.
        /// </summary>
        public void RequestMaintenanceReady(bool inside) { }

        /// <summary>
        /// Picks the RPC path for the current launch mode; under QA the current gameplay epoch
        /// travels with the request.
        /// </summary>
        public void RequestCarryCorpseRequest(int seat, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) RequestCarryCorpseQaRpc(QaGameplayGate.Epoch(NetworkManager), seat, rpcParams);
            else RequestCarryCorpseRpc(seat, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestCarryCorpseRpc(int seat, RpcParams rpcParams = default) { if (!RuntimeLaunch.IsQa) ApplyRequestCarryCorpse(seat, rpcParams); }
        [Rpc(SendTo.Server)]
        private void RequestCarryCorpseQaRpc(ulong qaEpoch, int seat, RpcParams rpcParams = default)
        {
            // The gate is given the request epoch and whether the sender is the server's own local
            // client, and the request is dropped unless it accepts.
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestCarryCorpse(seat, rpcParams);
        }
        /// <summary>
        /// The sender's player object comes from the receive-side sender id, not from any argument.
        /// Both that object and the player in the target seat must exist, or nothing happens.
        /// </summary>
        private void ApplyRequestCarryCorpse(int seat, RpcParams rpcParams = default)
        {
            NetworkObject targetObject = FindPlayerObjectBySeat(seat);
            NetworkObject clientObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            if (targetObject == null || clientObject == null) return;

            NetworkPlayer target = targetObject.GetComponent<NetworkPlayer>();
            target?.ServerTryCarryCorpse(clientObject.GetComponent<NetworkPlayer>());
        }

        public void RequestDropCorpseRequest(int seat, ulong originalOwner, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) RequestDropCorpseQaRpc(QaGameplayGate.Epoch(NetworkManager), seat, originalOwner, rpcParams);
            else RequestDropCorpseRpc(seat, originalOwner, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestDropCorpseRpc(int seat, ulong originalOwner, RpcParams rpcParams = default) { if (!RuntimeLaunch.IsQa) ApplyRequestDropCorpse(seat, originalOwner, rpcParams); }
        [Rpc(SendTo.Server)]
        private void RequestDropCorpseQaRpc(ulong qaEpoch, int seat, ulong originalOwner, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestDropCorpse(seat, originalOwner, rpcParams);
        }
        private void ApplyRequestDropCorpse(int seat, ulong originalOwner, RpcParams rpcParams = default)
        {
            NetworkObject targetObject = FindPlayerObjectBySeat(seat);
            if (targetObject == null) return;

            NetworkPlayer target = targetObject.GetComponent<NetworkPlayer>();
            NetworkObject clientObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            // The caller's originalOwner must match the target's recorded original owner, so a
            // drop request aimed at a seat whose body now belongs to someone else is ignored.
            if (target == null || clientObject == null || target.OriginalOwnerClientId != originalOwner) return;

            target.ServerTryDropCorpse(clientObject.GetComponent<NetworkPlayer>());
        }

        public void RequestPlaceBodyRequest(int seat, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) RequestPlaceBodyQaRpc(QaGameplayGate.Epoch(NetworkManager), seat, rpcParams);
            else RequestPlaceBodyRpc(seat, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestPlaceBodyRpc(int seat, RpcParams rpcParams = default) { if (!RuntimeLaunch.IsQa) ApplyRequestPlaceBody(seat, rpcParams); }
        [Rpc(SendTo.Server)]
        private void RequestPlaceBodyQaRpc(ulong qaEpoch, int seat, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestPlaceBody(seat, rpcParams);
        }
        /// <summary>
        /// The server does not act on the request here; it only raises an event with the sender id
        /// and seat for server-side listeners.
        /// </summary>
        private void ApplyRequestPlaceBody(int seat, RpcParams rpcParams = default)
        {
            OnServerPlaceBodyRequested?.Invoke(rpcParams.Receive.SenderClientId, seat);
        }

        public void RequestRemoveBodyRequest(int seat, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) RequestRemoveBodyQaRpc(QaGameplayGate.Epoch(NetworkManager), seat, rpcParams);
            else RequestRemoveBodyRpc(seat, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestRemoveBodyRpc(int seat, RpcParams rpcParams = default) { if (!RuntimeLaunch.IsQa) ApplyRequestRemoveBody(seat, rpcParams); }
        [Rpc(SendTo.Server)]
        private void RequestRemoveBodyQaRpc(ulong qaEpoch, int seat, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestRemoveBody(seat, rpcParams);
        }
        private void ApplyRequestRemoveBody(int seat, RpcParams rpcParams = default)
        {
            OnServerRemoveBodyRequested?.Invoke(rpcParams.Receive.SenderClientId, seat);
        }

        /// <summary>
        /// Raised on the server only, from the Apply path, with the requesting client's id followed
        /// by the seat.
        /// </summary>
        public event System.Action<ulong, int> OnServerPlaceBodyRequested;
        public event System.Action<ulong, int> OnServerRemoveBodyRequested;

        [Rpc(SendTo.ClientsAndHost)]
        public void AnnounceRevivalRpc(int seat, double endServerTime)
        {
            // Entries are written by seat, so a repeated announcement for the same seat replaces
            // its end time instead of adding a second entry.
            activeRevivals[seat] = endServerTime;
            OnRevivalAnnounced?.Invoke(seat, endServerTime);
        }

        [Rpc(SendTo.ClientsAndHost)]
        public void AnnounceRevivalCancelledRpc(int seat)
        {
            activeRevivals.Remove(seat);
            OnRevivalCancelled?.Invoke(seat);
        }

        [Rpc(SendTo.ClientsAndHost)]
        public void AnnounceRevivalCompletedRpc(int seat)
        {
            activeRevivals.Remove(seat);
            OnRevivalCompleted?.Invoke(seat);
        }

        public event System.Action<int> OnRevivalCompleted;

        /// <summary>
        /// Maps a seat to the server time at which its revival ends. Each peer keeps its own copy,
        /// filled by the announce RPCs or by a snapshot.
        /// </summary>
        private readonly Dictionary<int, double> activeRevivals = new Dictionary<int, double>();

        public IReadOnlyDictionary<int, double> ActiveRevivals => activeRevivals;

        /// <summary>
        /// Only non-host clients ask, because the server already holds the authoritative table.
        /// </summary>
        public void RequestRevivalSnapshot()
        {
            if (IsSpawned && !IsServer) RequestRevivalSnapshotRequest();
        }

        private void RequestRevivalSnapshotRequest(RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) RequestRevivalSnapshotQaRpc(QaGameplayGate.Epoch(NetworkManager), rpcParams);
            else RequestRevivalSnapshotRpc(rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestRevivalSnapshotRpc(RpcParams rpcParams = default) { if (!RuntimeLaunch.IsQa) ApplyRequestRevivalSnapshot(rpcParams); }
        [Rpc(SendTo.Server)]
        private void RequestRevivalSnapshotQaRpc(ulong qaEpoch, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestRevivalSnapshot(rpcParams);
        }
        /// <summary>
        /// Flattens the dictionary into two parallel arrays of equal length, with seats[i] paired
        /// with deadlines[i], so they can be sent as RPC arguments.
        /// </summary>
        private void ApplyRequestRevivalSnapshot(RpcParams rpcParams = default)
        {
            int[] seats = new int[activeRevivals.Count];
            double[] deadlines = new double[activeRevivals.Count];
            int i = 0;
            foreach (KeyValuePair<int, double> pair in activeRevivals)
            {
                seats[i] = pair.Key;
                deadlines[i++] = pair.Value;
            }
            
            // The reply is addressed only to the client that asked, so other peers keep their
            // tables untouched.
            ReceiveRevivalSnapshotClientRpc(seats, deadlines, new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new[] { rpcParams.Receive.SenderClientId }
                }
            });
        }

        [ClientRpc]
        private void ReceiveRevivalSnapshotClientRpc(int[] seats, double[] deadlines, ClientRpcParams rpcParams = default)
        {
            // Old seats are copied before clearing because the loop below must compare them
            // against the new contents.
            List<int> oldSeats = new List<int>(activeRevivals.Keys);
            activeRevivals.Clear();
            for (int i = 0; i < seats.Length; i++)
            {
                activeRevivals[seats[i]] = deadlines[i];
            }

            // Cancelled fires only for seats missing from the snapshot. A seat present both before
            // and after gets no cancel, just the announce below.
            foreach (int seat in oldSeats)
            {
                if (!activeRevivals.ContainsKey(seat)) OnRevivalCancelled?.Invoke(seat);
            }

            // Every seat in the snapshot is announced again, including ones this peer already
            // knew, so listeners must tolerate a repeated announcement for the same seat.
            for (int i = 0; i < seats.Length; i++)
            {
                OnRevivalAnnounced?.Invoke(seats[i], deadlines[i]);
            }
        }

        public event System.Action<int, double> OnRevivalAnnounced;
        public event System.Action<int> OnRevivalCancelled;

        public double ServerNow =>
            NetworkManager != null ? SimulationTime.Server(NetworkManager.ServerTime.Time) : 0;

        /// <summary>
        /// Scans every NetworkPlayer in the scene on each call and returns the first with a
        /// matching seat, or null when none matches.
        /// </summary>
        private NetworkObject FindPlayerObjectBySeat(int seat)
        {
            NetworkPlayer[] players = FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None);
            foreach (NetworkPlayer player in players)
            {
                if (player.Seat == seat) return player.GetComponent<NetworkObject>();
            }
            return null;
        }

        private void HandleStageStateChanged(int previous, int current)
        {
            // Any stage state other than 1 ends all revivals on this peer: the table is emptied
            // and a cancel event is raised for each seat that had one.
            if (current != 1)
            {
                List<int> oldSeats = new List<int>(activeRevivals.Keys);
                activeRevivals.Clear();
                foreach (int seat in oldSeats) OnRevivalCancelled?.Invoke(seat);
            }
            // Raised after the revival cleanup, so stage-state listeners see an empty table
            // whenever the new state is not 1.
            OnStageStateReplicated?.Invoke(current);
        }

        private void HandleMoodChanged(float previous, float current)
        {
            OnKingMoodReplicated?.Invoke(current);
        }

        private void HandleMaxMoodChanged(float previous, float current)
        {
            OnKingMoodReplicated?.Invoke(KingMood);
        }

        private void HandleHeadFeedbackChanged(KingHeadFeedbackState previous, KingHeadFeedbackState current)
        {
            OnKingHeadFeedbackReplicated?.Invoke(current);
        }
    }
}
