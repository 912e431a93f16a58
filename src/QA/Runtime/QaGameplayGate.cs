using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Stage;
using Unity.Netcode;

namespace CallaDex.QA.Runtime {
    /// <summary>
    /// The QA epoch is the run and attempt every peer sees in its Advance session (run id in the
    /// high 32 bits, attempt id in the low 32). A QA request carries the epoch its sender saw, and
    /// the host admits it only while that is still the current epoch, so a request from an earlier
    /// run or attempt is refused. No QA preparation is driven in this build (the QA host that runs
    /// the preparation steps is not part of it), so neither the stage start nor input is held back.
    /// </summary>
    public static class QaGameplayGate {
        public static bool BlockStart(StageManager stage) => false;
        public static bool Blocked(NetworkManager netcode = null) => false;
        public static ulong Epoch(NetworkManager netcode) => RuntimeLaunch.IsQa
            ? ((ulong)AdvanceLink.Session.RunId << 32) | AdvanceLink.Session.AttemptId
            : 0;
        /// <summary>
        /// localStep marks the host's own request, which is admitted while play is held back; the
        /// epoch must match in every case.
        /// </summary>
        public static bool Accept(NetworkManager netcode, ulong epoch, bool localStep = false) =>
            RuntimeLaunch.IsQa && (localStep || !Blocked(netcode)) && epoch == Epoch(netcode);
        /// <summary>State reports are admitted whenever they belong to the current epoch.</summary>
        public static bool AcceptState(NetworkManager netcode, ulong epoch) =>
            RuntimeLaunch.IsQa && epoch == Epoch(netcode);
    }
}
