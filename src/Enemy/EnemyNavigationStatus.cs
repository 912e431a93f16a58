namespace CallaDex.Enemy
{
    /// <summary>
    /// The result of asking for an escape path. Only Ready means a path can be used.
    /// </summary>
    public enum EnemyEscapePathStatus
    {
        WaitingForReplan,
        Ready,
        WaitingForExit,
        AllExitsBlocked,
        InvalidNavigation
    }

    /// <summary>
    /// Complete is the only status where the search actually ran.
    /// </summary>
    public enum EnemySearchStatus
    {
        Complete,
        InvalidStart,
        UnsupportedGrid
    }

    /// <summary>
    /// The answer of the last TryRoute: RouteUnavailable when the search ran but the target
    /// could not be reached, InvalidSearch when the search itself did not run.
    /// </summary>
    public enum EnemyNavigationStatus
    {
        None,
        Found,
        RouteUnavailable,
        InvalidSearch
    }
}
