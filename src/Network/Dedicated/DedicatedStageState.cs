/*
 * Holds the dedicated client's replica of stage state received from the server and raises events
 * when it changes. Versioned StageState blocks feed Apply, and carriage poses ordered by server
 * time feed ApplyCarriage. Revival, execution and maintenance messages feed their own Apply
 * methods without any ordering check. The interface's Publish and Announce members do nothing
 * here. Request members wrap the player's actions in Envelopes for the optional send delegate,
 * which drops them when absent. The server clock delegate drives CountdownRemaining, and Reset
 * returns every value to its starting default.
 */
using System;
using System.Collections.Generic;
using CallaDex.Stage;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    public sealed class DedicatedStageState : IStageNetworkState
    {
        /// <summary>
        /// Mood and max mood start at this value and return to it on Reset.
        /// </summary>
        private const float DefaultMaxMood = 100f;

        /// <summary>
        /// Required: the constructor throws on null, because ServerNow and CountdownRemaining call
        /// it.
        /// </summary>
        private readonly Func<double> serverNow;
        private readonly Action<Envelope> send;
        /// <summary>
        /// Maps each seat to the server time its revival ends; entries are added on announce and
        /// removed on cancel, completion or ClearRevivals.
        /// </summary>
        private readonly Dictionary<int, double> activeRevivals = new Dictionary<int, double>();
        /// <summary>
        /// Version of the last accepted block; it starts at 0, so only a block with version 1 or
        /// more is accepted.
        /// </summary>
        private uint version;
        /// <summary>
        /// Zero or below means no countdown is running.
        /// </summary>
        private double countdownDeadline;
        /// <summary>
        /// Starts at negative infinity so the first pose is accepted whatever its time.
        /// </summary>
        private double carriageTime = double.NegativeInfinity;

        public DedicatedStageState(Func<double> serverNow, Action<Envelope> send = null)
        {
            this.serverNow = serverNow ?? throw new ArgumentNullException("serverNow");
            this.send = send;
        }

        public int StageState { get; private set; }
        public float KingMood { get; private set; } = DefaultMaxMood;
        public float KingMaxMood { get; private set; } = DefaultMaxMood;
        /// <summary>
        /// -1 means no seat is targeted.
        /// </summary>
        public int ExecutionTargetSeat { get; private set; } = -1;
        /// <summary>
        /// READY의 분자/분모. 상태가 들어오기 전에는 -1을 유지한다.
        /// </summary>
        public int StageReadyCount { get; private set; } = -1;
        public int StageMemberCount { get; private set; } = -1;
        public double ServerNow { get { return serverNow(); } }
        public float CountdownRemaining
        {
            get
            {
                // A deadline of 120.5 read at server time 118 gives 2.5; once the deadline has
                // passed the value stays at 0 instead of going negative.
                if (countdownDeadline <= 0d)
                {
                    return 0f;
                }
                return (float)Math.Max(0d, countdownDeadline - ServerNow);
            }
        }

        public event Action<int> OnStageStateReplicated;
        public event Action<float> OnKingMoodReplicated;
        public event Action<KingHeadFeedbackState> OnKingHeadFeedbackReplicated;
        public KingHeadFeedbackState KingHeadFeedback { get; private set; }
        /// <summary>
        /// Needs at least one applied block as well as valid feedback.
        /// </summary>
        public bool KingHeadFeedbackAvailable => Applied > 0 && KingHeadFeedback.IsValid;

        public int Applied { get; private set; }

        public Vector3 CarriagePosition { get; private set; }
        public float CarriageYaw { get; private set; }
        public bool CarriageMoving { get; private set; }
        public bool CarriagePoseAvailable => CarriageApplied > 0;
        public int CarriageResetCount { get; private set; }
        public int CarriageApplied { get; private set; }

        public event Action<int> OnExecutionPlayed;
        public event Action<int, double> OnRevivalAnnounced;
        public event Action<int> OnRevivalCancelled;
        public event Action<int> OnRevivalCompleted;
        public IReadOnlyDictionary<int, double> ActiveRevivals => activeRevivals;

        public void RequestRevivalSnapshot()
        {
        }
        /// <summary>
        /// Raised only from ApplyRevival, and only when the message names a nonzero client id.
        /// </summary>
        public event Action<ulong, int> OnServerPlaceBodyRequested;
        public event Action<ulong, int> OnServerRemoveBodyRequested;
        /// <summary>
        /// Counts accepted maintenance, execution and revival messages, including revival phases
        /// that have no effect.
        /// </summary>
        public int EventsApplied { get; private set; }
        public int MaintenanceInside { get; private set; }
        public int MaintenanceTotal { get; private set; }
        public double MaintenanceEndTime { get; private set; }

        /// <summary>
        /// No version check: every non-null state overwrites the previous values, and no event is
        /// raised, so readers poll these properties.
        /// </summary>
        public void ApplyMaintenance(MaintenanceState state)
        {
            if (state == null)
            {
                return;
            }
            MaintenanceInside = state.InsideCount;
            MaintenanceTotal = state.Total;
            MaintenanceEndTime = state.EndServerTime;
            EventsApplied++;
        }

        public void PublishMaintenanceDeparture(int inside, int total, double endTime)
        {
        }

        public void RequestMaintenanceReady(bool inside)
        {
            // Dropped silently when no send delegate was given.
            send?.Invoke(new Envelope { MaintenanceReady = new MaintenanceReady { Inside = inside } });
        }

        public void ApplyExecution(ExecutionPlayed played)
        {
            if (played == null)
            {
                return;
            }
            EventsApplied++;
            OnExecutionPlayed?.Invoke(played.Seat);
        }

        public void ApplyRevival(RevivalState state)
        {
            if (state == null)
            {
                return;
            }
            EventsApplied++;
            // Phase 0 records and announces, 1 cancels and 2 completes; any other phase is only
            // counted. Removing a seat that was never announced still raises its event.
            switch (state.Phase)
            {
                case 0:
                    activeRevivals[state.Seat] = state.EndServerTime;
                    OnRevivalAnnounced?.Invoke(state.Seat, state.EndServerTime);
                    // A client id names the member whose PlaceBody the server served.
                    if (state.ClientId != 0UL) OnServerPlaceBodyRequested?.Invoke(state.ClientId, state.Seat);
                    break;
                case 1:
                    activeRevivals.Remove(state.Seat);
                    OnRevivalCancelled?.Invoke(state.Seat);
                    // Likewise for the member whose RemoveBody took the body off the cart.
                    if (state.ClientId != 0UL) OnServerRemoveBodyRequested?.Invoke(state.ClientId, state.Seat);
                    break;
                case 2:
                    activeRevivals.Remove(state.Seat);
                    OnRevivalCompleted?.Invoke(state.Seat);
                    break;
            }
        }

        public void PlayExecution(int seat)
        {
            // Authoritative.
        }

        public void AnnounceRevival(int seat, double endServerTime)
        {
            // Authoritative.
        }

        public void AnnounceRevivalCancelled(int seat)
        {
            // Authoritative.
        }

        public void AnnounceRevivalCompleted(int seat)
        {
            // Authoritative.
        }

        public void RequestPlaceBody(int seat)
        {
            // Negative seats are ignored without sending; the other body and corpse requests do
            // the same.
            if (seat < 0)
            {
                return;
            }
            send?.Invoke(new Envelope { PlaceBody = new PlaceBody { Seat = seat } });
        }

        public void RequestRemoveBody(int seat)
        {
            if (seat < 0)
            {
                return;
            }
            send?.Invoke(new Envelope { RemoveBody = new RemoveBody { Seat = seat } });
        }

        public void RequestCarryCorpse(int seat)
        {
            if (seat < 0)
            {
                return;
            }
            send?.Invoke(new Envelope { CorpseCarry = new CorpseCarry { Seat = seat, Carrying = true } });
        }

        public void RequestDropCorpse(int seat, ulong originalOwner)
        {
            if (seat < 0)
            {
                return;
            }
            // originalOwner is not sent over the network.
            send?.Invoke(new Envelope { CorpseCarry = new CorpseCarry { Seat = seat, Carrying = false } });
        }

        public bool ApplyCarriage(CarriagePose pose)
        {
            // Poses must advance in server time, and an equal time is refused. Example: after a
            // pose at 10.0, another at 10.0 returns false and one at 10.05 is applied.
            if (pose == null || pose.ServerTimeSeconds <= carriageTime)
            {
                return false;
            }
            carriageTime = pose.ServerTimeSeconds;
            CarriagePosition = new Vector3(pose.X, pose.Y, pose.Z);
            CarriageYaw = pose.Yaw;
            CarriageMoving = pose.Moving;
            CarriageResetCount = (int)pose.ResetCount;
            CarriageApplied++;
            return true;
        }

        public void Reset()
        {
            // Clearing revivals first gives listeners one OnRevivalCancelled per active seat;
            // stage state and mood events are not raised, only the head feedback event with its
            // default value.
            ClearRevivals();
            version = 0;
            countdownDeadline = 0d;
            StageState = 0;
            KingMood = DefaultMaxMood;
            KingMaxMood = DefaultMaxMood;
            ExecutionTargetSeat = -1;
            StageReadyCount = -1;
            StageMemberCount = -1;
            Applied = 0;
            carriageTime = double.NegativeInfinity;
            CarriagePosition = Vector3.zero;
            CarriageYaw = 0f;
            CarriageMoving = false;
            CarriageResetCount = 0;
            CarriageApplied = 0;
            EventsApplied = 0;
            MaintenanceInside = 0;
            MaintenanceTotal = 0;
            MaintenanceEndTime = 0d;
            KingHeadFeedback = default;
            OnKingHeadFeedbackReplicated?.Invoke(KingHeadFeedback);
        }

        private void ClearRevivals()
        {
            // The seats are copied and the dictionary emptied before any event is raised, so
            // handlers see no active revivals and the loop never walks a collection being changed.
            var seats = new List<int>(activeRevivals.Keys);
            activeRevivals.Clear();
            foreach (var seat in seats)
            {
                OnRevivalCancelled?.Invoke(seat);
            }
        }

        public bool Apply(StageState block)
        {
            // Versions must rise strictly: holding 4, a block with version 4 is refused.
            if (block == null || block.Version <= version)
            {
                return false;
            }

            version = block.Version;
            countdownDeadline = block.CountdownDeadlineServerSeconds;
            // Each change flag is taken before its field is overwritten.
            bool changedMaxMood = KingMaxMood != block.KingMaxMood;
            KingMaxMood = block.KingMaxMood;
            // The wire value is seat plus one, so 0 means none: 0 gives -1 and 3 gives seat 2.
            ExecutionTargetSeat = block.ExecutionTargetSeatPlusOne - 1;
            StageReadyCount = block.ReadyCount;
            StageMemberCount = block.MemberCount;
            bool changedState = StageState != block.State;
            bool changedMood = KingMood != block.KingMood;
            StageState = block.State;
            // A change to any state other than 1 cancels all active revivals, raising
            // OnRevivalCancelled for each.
            if (changedState && StageState != 1)
            {
                ClearRevivals();
            }
            KingMood = block.KingMood;
            Applied++;
            var feedback = new KingHeadFeedbackState(block.Attempt, block.HeadContactCount, block.HeadMoodLoss);
            // Invalid feedback leaves the previous value in place rather than clearing it.
            bool changedFeedback = feedback.IsValid && !feedback.Equals(KingHeadFeedback);
            if (changedFeedback)
            {
                KingHeadFeedback = feedback;
            }
            // Events fire only after every field is updated, so handlers read a consistent state;
            // the order is stage state, then mood, then feedback.
            if (changedState)
            {
                OnStageStateReplicated?.Invoke(StageState);
            }
            if (changedMood || changedMaxMood)
            {
                // Raised when either mood or max mood changed, and carries the current mood.
                OnKingMoodReplicated?.Invoke(KingMood);
            }
            if (changedFeedback)
            {
                OnKingHeadFeedbackReplicated?.Invoke(KingHeadFeedback);
            }
            return true;
        }

        // Client-authoritative stage state is a no-op for the dedicated client.
        public void PublishStageState(int state) { }
        public void PublishCountdownEnd(double endTime) { }
        public void PublishKingMood(float mood, float maxMood) { }
        public void PublishKingHeadFeedback(KingHeadFeedbackState feedback) { }
        public void PublishCarriagePose(Vector3 position, Vector3 forward) { }
        public void PublishCarriageReset(Vector3 position, Vector3 forward) { }
        public bool RequestRetryStage(bool toMaintenance = false)
        {
            // Returns false without a send delegate, so the caller can tell the request went
            // nowhere.
            if (send == null) return false;
            send(new Envelope { RetryStage = new RetryStage { ToMaintenance = toMaintenance } });
            return true;
        }
    }
}
