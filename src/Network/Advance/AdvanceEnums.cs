/*
 * Advance enums for admitting run attempts, confirming challenges, ordering event phases and
 * naming random streams, all with explicit values.
 */
namespace CallaDex.Network.Advance
{
    /// <summary>
    /// Current is 0, so a default Admission reads as Current.
    /// </summary>
    public enum Admission
    {
        Current = 0,
        NoRun = 1,
        OtherRun = 2,
        StaleAttempt = 3,
        FutureAttempt = 4
    }

    public enum ChallengeConfirmation
    {
        Ignored = 0,
        Accepted = 1,
        Resend = 2,
        Failed = 3
    }

    public enum EventPhase
    {
        /// <summary>
        /// EventPhase starts at 1, so a zero default matches no named phase.
        /// </summary>
        Input = 1,
        Reward = 2,
        Damage = 3,
        Death = 4,
        Recovery = 5,
        Clear = 6,
        Behavior = 7
    }

    public enum RunStream
    {
        ChestTribute = 0,
        ChestBonus = 1,
        Slot = 2,
        EnemyInterval = 3,
        EnemySuccess = 4,
        EnemyCount = 5,
        EnemyPlacement = 6,
        Terrain = 7,
        EnemyRole = 8,
        CombatStun = 9,
        GatherInstant = 10
    }
}
