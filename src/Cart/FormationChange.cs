namespace CallaDex.Network
{
    /// <summary>
    /// Action codes of a formation request (CartNetworkState.RequestFormationRequest); the roster
    /// answers Cancel by taking back a cart bought at this stop.
    /// </summary>
    public enum FormationChange
    {
        Cancel = 0
    }
}
