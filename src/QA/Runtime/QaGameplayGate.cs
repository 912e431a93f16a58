using CallaDex.Stage;
using Unity.Netcode;

namespace CallaDex.QA.Runtime {
    /// <summary>
    /// Every gate answers false or zero regardless of input, so nothing is blocked and no epoch is
    /// accepted.
    /// </summary>
    public static class QaGameplayGate {
        public static bool BlockStart(StageManager stage) => false;
        public static bool Blocked(NetworkManager netcode = null) => false;
        public static ulong Epoch(NetworkManager netcode) => 0;
        public static bool Accept(NetworkManager netcode, ulong epoch, bool localStep = false) => false;
        public static bool AcceptState(NetworkManager netcode, ulong epoch) => false;
    }
}
