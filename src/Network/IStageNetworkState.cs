/*
 * Declares the replicated stage state: stage progress, the king's mood, the carriage pose,
 * execution and revival notices, body and corpse requests, and maintenance departure counts. Each
 * group pairs read-only values and change events with Publish and Request methods that feed them.
 * Members with default bodies report absence: -1 for seats and counts, false for availability,
 * default or null for values. Their publish and request methods do nothing, so an implementer may
 * leave them out.
 */
using System;
using System.Collections.Generic;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 스테이지 진행·왕의 기분·마차·부활·정비 출발을 네트워크로 주고받는 상태.
    /// </summary>
    public interface IStageNetworkState
    {
        int StageState { get; }
        float KingMood { get; }
        float KingMaxMood { get; }
        float CountdownRemaining { get; }
        double ServerNow { get; }
        Vector3 CarriagePosition { get; }
        float CarriageYaw { get; }
        bool CarriageMoving { get; }
        int CarriageResetCount { get; }

        event Action<int> OnStageStateReplicated;
        event Action<float> OnKingMoodReplicated;

        void PublishStageState(int state);
        void PublishCountdownEnd(double endTime);
        void PublishKingMood(float mood, float maxMood);
        void PublishCarriagePose(Vector3 position, Vector3 forward);
        void PublishCarriageReset(Vector3 position, Vector3 forward);
        bool RequestRetryStage(bool toMaintenance = false);

        event Action<int> OnExecutionPlayed;
        event Action<int, double> OnRevivalAnnounced;
        event Action<int> OnRevivalCancelled;
        event Action<int> OnRevivalCompleted;
        event Action<ulong, int> OnServerPlaceBodyRequested;
        event Action<ulong, int> OnServerRemoveBodyRequested;

        void PlayExecution(int seat);
        void AnnounceRevival(int seat, double endServerTime);
        void AnnounceRevivalCancelled(int seat);
        void AnnounceRevivalCompleted(int seat);
        void RequestPlaceBody(int seat);
        void RequestRemoveBody(int seat);
        void RequestCarryCorpse(int seat);
        void RequestDropCorpse(int seat, ulong originalOwner);

        int MaintenanceInside { get; }
        int MaintenanceTotal { get; }
        double MaintenanceEndTime { get; }

        void PublishMaintenanceDeparture(int inside, int total, double endTime);
        void RequestMaintenanceReady(bool inside);

        KingHeadFeedbackState KingHeadFeedback => default;

        bool KingHeadFeedbackAvailable => false;

        /// <summary>
        /// These default accessors throw subscribers away, so a handler added through them never
        /// runs.
        /// </summary>
        event Action<KingHeadFeedbackState> OnKingHeadFeedbackReplicated
        {
            add { }
            remove { }
        }

        void PublishKingHeadFeedback(KingHeadFeedbackState feedback)
        {
        }

        /// <summary>
        /// Under the default, -1 means no seat is targeted.
        /// </summary>
        int ExecutionTargetSeat => -1;

        void PublishExecutionTarget(int seat)
        {
        }

        /// <summary>
        /// The -1 default for both counts lets callers tell "not reported" apart from a real count
        /// of zero.
        /// </summary>
        int StageReadyCount => -1;

        int StageMemberCount => -1;

        /// <summary>
        /// A carriage that is standing still and has never been reset reports no pose, and a
        /// nonzero reset count alone is enough to report one.
        /// </summary>
        bool CarriagePoseAvailable => CarriageMoving || CarriageResetCount > 0;

        void PublishCarriageStopped(Vector3 position, Vector3 forward)
        {
            // By default a stopped carriage is sent as an ordinary pose update.
            PublishCarriagePose(position, forward);
        }

        /// <summary>
        /// The default is null, not an empty dictionary, so callers must check for null.
        /// </summary>
        IReadOnlyDictionary<int, double> ActiveRevivals => null;

        void RequestRevivalSnapshot()
        {
        }
    }
}
