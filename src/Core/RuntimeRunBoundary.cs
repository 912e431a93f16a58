namespace CallaDex.Core
{
    /// <summary>
    /// 전역 런타임을 다시 소각하지 않고 한 작동을 되돌리는 세대 경계.
    /// </summary>
    public sealed class RuntimeRunBoundary
    {
        private object authority;
        private uint run;

        /// <summary>권한과 세대를 함께 받아 다른 런타임/중복 실행을 무효화한다.</summary>
        public bool TryBegin(object authorityInstance, uint runId)
        {
            if (authorityInstance == null || runId == 0)
                throw new System.ArgumentException(
                    "A real authority and run ID are required.");
            // The same authority must give a strictly greater run id; a different authority is
            // accepted with any nonzero id and replaces the current one.
            if (authority == authorityInstance && runId <= run)
                return false;
            authority = authorityInstance;
            run = runId;
            return true;
        }

        public void Clear()
        {
            authority = null;
            // After Clear, any authority and any nonzero run id begins again.
            run = 0;
        }
    }
}
