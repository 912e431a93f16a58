/*
 * Spawn contracts: reasons a placement is rejected, id and random sources supplied through
 * interfaces, and kinds and statuses for spawn events, notices and reserved slots. Every enum here
 * uses implicit values, so inserting a member shifts each number after it, including logged
 * rejection reasons.
 */
namespace CallaDex.Enemy
{
    /// <summary>왜 실제로 적을 놓지 못했는지 로그와 검증값으로 구분하기 위한 이유다.</summary>
    public enum EnemySpawnReject
    {
        Grid,
        NoKing,
        UnknownViewer,
        Blocked,
        KingDistance,
        NearPlayer,
        InSight,
        NoTarget,
        NoExit,
        ShortExit
    }

    public interface IEnemySpawnIds
    {
        ulong NextEventId();
        ulong NextInstanceId();
    }

    public enum EnemySpawnRandomStream
    {
        /// <summary>
        /// Role is 4 here, while RunStream numbers EnemyRole as 8, so the two enums do not share
        /// integer values.
        /// </summary>
        Interval,
        Success,
        Count,
        Placement,
        Role
    }

    public interface IEnemySpawnRandom
    {
        uint Draw(EnemySpawnRandomStream stream, uint exclusiveMax);
    }

    public enum EnemySpawnCancelReason
    {
        NoCandidate,
        RecheckFailed,
        CapReduced,
        SegmentEnded
    }

    public enum EnemySpawnEventKind
    {
        RoundFailed,
        BudgetBlocked,
        Reserved,
        Cancelled,
        Spawned,
        Removed,
        Stopped
    }

    public enum EnemySpawnNoticeStatus
    {
        Warning,
        Resolved,
        Cancelled
    }

    public enum EnemySpawnSlotStatus
    {
        Pending,
        Spawned,
        Cancelled
    }
}
