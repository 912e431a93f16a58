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

    /// <summary>한 배달 구간의 적재를 뺏을 수 있는 곳 종류다.</summary>
    public enum EnemyTheftSource
    {
        Floor,
        Cart,
        SlotCart,
        Chest,
        ParaidBase,
        KingBase
    }
}
