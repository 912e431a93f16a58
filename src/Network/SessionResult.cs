namespace CallaDex.Network
{
    /// <summary>
    /// The outcome of preparing, hosting or joining a session: the join code on success, the
    /// message to show on failure.
    /// </summary>
    public sealed class SessionResult
    {
        public bool Success { get; }
        public string Error { get; }
        public string JoinCode { get; }

        private SessionResult(bool success, string error, string joinCode)
        {
            Success = success;
            Error = error;
            JoinCode = joinCode;
        }

        public static SessionResult Ok(string joinCode) => new SessionResult(true, null, joinCode);

        public static SessionResult Fail(string error) => new SessionResult(false, error, null);
    }
}
