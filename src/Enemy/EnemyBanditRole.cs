namespace CallaDex.Enemy
{
    /// <summary>
    /// Declaration order gives the implicit values 0 to 3, which match the BanditRole numbers on
    /// the wire, so do not reorder.
    /// </summary>
    public enum EnemyRole
    {
        Legacy,
        Aggressor,
        Thief,
        Bomber
    }

    /// <summary>
    /// The values are implicit, so inserting a member shifts every later number.
    /// </summary>
    public enum EnemyBanditBehavior
    {
        Approach,
        Chase,
        Defeated,
        Steal,
        Flee
    }

    /// <summary>한 배달 구간의 적재를 뺏을 수 있는 곳 종류다.</summary>
    public enum EnemyTheftSource
    {
        Floor,
        Cart,
        SlotCart,
        Chest
    }

    /// <summary>끝난 추적이 어디에서 왔는지 호출자가 구분하도록 받는 사유다.</summary>
    public enum EnemyBanditReleaseReason
    {
        Gone,
        Distance,
        PathLost
    }
}
