/*
 * Drives the developer QA home for the GameManager. Open starts a scene load and hides the home.
 * The return path tears down any network session, waits for it and any scene transition to end
 * under the return-home policy, then unloads back to the home. The returning and recoveryFailed
 * flags gate every entry point. A return that times out or hits a cleanup error leaves
 * recoveryFailed set, which blocks Open and further returns and keeps the failure notice on
 * screen.
 */
using System.Collections;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.QA.Contracts;
using CallaDex.UI;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.QA.Runtime {
    /// <summary>Scene-independent developer QA launcher/home for the common GameManager.</summary>
    public sealed class DeveloperQaHome : MonoBehaviour {
        GameManager manager;
        bool visible = true, returning, recoveryFailed;
        string notice;
        public bool IsHomeVisible => visible;
        public bool IsRecovering => returning || recoveryFailed;
        /// <summary>
        /// Reuses an existing component on the manager's object, so attaching twice gives the same
        /// home with its manager refreshed.
        /// </summary>
        public static DeveloperQaHome Attach(GameManager manager) {
            var home = manager.GetComponent<DeveloperQaHome>();
            if (home == null) home = manager.gameObject.AddComponent<DeveloperQaHome>();
            home.manager = manager; return home;
        }
        public bool Open(SceneId scene) {
            if (IsRecovering || (scene != SceneId.MainMenu && scene != SceneId.Tutorial) || manager == null || !manager.RuntimeReady) return false;
            // A refused load keeps the home visible and posts a notice instead.
            if (!manager.SceneFlow.LoadScene(scene, true)) { notice = "현재 씬 전환이 끝난 뒤 다시 시도해 주세요."; return false; }
            visible = false; notice = null; return true;
        }
        public IEnumerator ReturnHome() {
            // A second caller during a running return waits for it to end instead of starting
            // another.
            if (returning) { while (returning) yield return null; yield break; }
            if (recoveryFailed) yield break;
            yield return ReturnHomeRoutine(null, false);
        }
        public void RecoverPreparationFailure(string reason) {
            if (manager == null || IsRecovering) return;
            // Unlike ReturnHome, this path does not give up on an ongoing scene transition; the
            // body's loop waits it out.
            StartCoroutine(ReturnHomeRoutine(reason, true));
        }
        /// <summary>
        /// The home offers the two scenes Open accepts; away from home it offers the way back, and
        /// any notice stays on screen.
        /// </summary>
        void OnGUI() {
            if (manager == null) return;
            if (!string.IsNullOrEmpty(notice)) GUI.Box(new Rect(20, 20, 560, 60), notice);
            if (visible) {
                if (GUI.Button(new Rect(20, 90, 270, 40), "MainMenu")) Open(SceneId.MainMenu);
                if (GUI.Button(new Rect(310, 90, 270, 40), "Tutorial")) Open(SceneId.Tutorial);
            }
            else if (!IsRecovering && GUI.Button(new Rect(20, 90, 270, 40), "QA 홈으로")) StartCoroutine(ReturnHome());
        }
        IEnumerator ReturnHomeRoutine(string failure, bool waitForTransition) {
            if (manager == null || IsRecovering) yield break;
            if (!waitForTransition && manager.SceneFlow.IsTransitioning) yield break;
            // recoveryFailed is raised up front and cleared only at the end of a successful body,
            // so any early exit counts as failed. returning is cleared in the finally block.
            returning = true; recoveryFailed = true; notice = failure;
            try { yield return ReturnHomeBody(failure); }
            finally { returning = false; }
        }
        IEnumerator ReturnHomeBody(string failure) {
            DedicatedSessionClient.Active?.Disconnect(DisconnectReason.ToMenu);
            manager.Connection?.Leave();
            var started = Time.realtimeSinceStartupAsDouble;
            var policy = RuntimeComposition.Active.Settings.ReturnHome;
            yield return null; yield return null; yield return null;
            while (manager.Connection.IsSessionActive ||
                NetworkManager.Singleton is { IsListening: true } ||
                (NetworkManager.Singleton?.ShutdownInProgress ?? false) ||
                manager.SceneFlow.IsTransitioning) {
                // The deadline counts real time from the start of this body; the unload below
                // receives the same start and policy, so both stages share one budget.
                if (policy.HasExpired(started, Time.realtimeSinceStartupAsDouble)) {
                    notice = "세션/씬 정리가 끝나지 않아 QA 홈 복귀를 중단했습니다. Play를 종료해 주세요."; yield break; }
                yield return null;
            }
            // The state change to MainMenu is requested only after netcode has stopped listening
            // and finished shutting down.
            manager.RequestState(GameStateType.MainMenu);
            yield return manager.SceneFlow.UnloadForDeveloperHome(policy, started);
            if (!string.IsNullOrEmpty(manager.SceneFlow.DeveloperHomeCleanupError)) {
                notice = manager.SceneFlow.DeveloperHomeCleanupError; yield break;
            }
            // Visibility returns, and recoveryFailed is cleared, only after a clean unload.
            visible = true;
            SceneLoadingOverlay.Instance?.HideImmediate();
            recoveryFailed = false;
        }
    }
}
