namespace CallaDex.Interaction
{
    /// <summary>
    /// 공격, 채집, 설치가 같은 대상을 겨눌 때 쓰는 고정 순서다.
    /// </summary>
    public enum WorkPriority
    {
        /// <summary>
        /// When several kinds of work aim at the same target, this fixed order decides between
        /// them. Attack is lowest at 1.
        /// </summary>
        Attack = 1,
        Gather = 2,
        InstallRoad = 3,
        InstallBridge = 4,
        RecoverRoad = 5
    }
}
