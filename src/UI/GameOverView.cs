/*
 * Shows a failure panel while the bound stage is failed, outside endless and challenge runs.
 * Update builds the panel when first needed, opens it with gameplay input suspended and the cursor
 * shown, and refreshes the maintenance button and status every frame. Hide undoes all of that and
 * clears the pending and leaving flags. Every button goes through a confirmation dialog. A
 * successful maintenance request opens a pending window during which further requests are refused.
 */
using System;

using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Stage;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>실패 종료 화면</summary>
    [DisallowMultipleComponent]
    public sealed class GameOverView : MonoBehaviour
    {
        /// <summary>
        /// Length of the window after a successful maintenance request during which the button
        /// stays disabled. Once the window passes, the button can be used again.
        /// </summary>
        const float RequestTimeoutSeconds = 5f;
        StageManager stage;
        GameObject root;
        Button maintenanceButton;
        TMP_Text status;
        ConfirmationDialog confirmation;
        IDisposable inputScope;
        float maintenancePendingUntil;
        bool leaving;

        public void BindStage(StageManager value)
        {
            stage = value;
        }

        /// <summary>
        /// A challenge run is recognised either by the session's run mode or by a recorded forward
        /// distance.
        /// </summary>
        bool IsChallengeRun => AdvanceLink.Session.Run?.Mode == Network.Proto.RunMode.Challenge
            || RunResults.ForwardDistanceCm != null;

        /// <summary>
        /// Only a room host, or a player outside any network session, may send the party back, and
        /// never in endless or challenge runs.
        /// </summary>
        bool CanReturnToMaintenance => !AdvanceLink.Session.Journey.IsEndless && !IsChallengeRun
            && (!NetworkAuthority.IsSessionActive || NetworkAuthority.IsRoomHost);

        bool MaintenancePending => Time.unscaledTime < maintenancePendingUntil;
        bool Busy => MaintenancePending || leaving;

        public static string StatusText(bool maintenancePending, bool canReturn)
        {
            if (maintenancePending) return "모두 함께 정비소로 돌아가고 있습니다.";
            return canReturn ? "정비소에서 정비한 뒤 이 스테이지에 다시 도전할 수 있습니다."
                : "방장이 정비소 복귀를 선택할 때까지 기다려 주세요.";
        }

        void Update()
        {
            if (AdvanceLink.Session.Journey.IsEndless || IsChallengeRun)
            {
                Hide();
                return;
            }
            bool failed = stage != null && stage.isActiveAndEnabled
                && stage.CurrentState == StageStateType.Failed;
            if (!failed)
            {
                Hide();
                return;
            }
            if (root == null) Build();
            // Drops any pending window once returning is no longer allowed, so the status stops
            // claiming that a return is under way.
            if (!CanReturnToMaintenance) maintenancePendingUntil = 0f;
            // The input scope and the cursor are taken only on the change to visible, so the scope
            // is acquired once per showing and released in Hide.
            if (!root.activeSelf)
            {
                root.SetActive(true);
                inputScope = CursorPolicy.SuspendGameplay(false);
                CursorPolicy.SetCursorVisible(this, true);
            }
            bool canReturn = CanReturnToMaintenance;
            maintenanceButton.interactable = canReturn && !Busy;
            if (!leaving) status.text = StatusText(MaintenancePending, canReturn);
        }

        void Build()
        {
            var canvas = GameplayStatusUi.Canvas("GameOver", transform, 200, true);
            root = GameplayStatusUi.Overlay("GameOverPanel", canvas);
            var panel = GameplayStatusUi.Panel("Panel", root.transform, new Vector2(1160f, 370f));
            GameplayStatusUi.Label("Title", panel, new Vector2(0f, 110f), new Vector2(1060f, 60f), 42f).text = "행차가 중단되었습니다";
            status = GameplayStatusUi.Label("Status", panel, new Vector2(0f, 35f), new Vector2(1060f, 70f), 25f);
            GameplayStatusUi.Button(panel, "시작 화면", new Vector2(-320f, -100f),
                () => Ask("시작 화면으로 돌아가시겠습니까?", ReturnToStartScreen), false);
            maintenanceButton = GameplayStatusUi.Button(panel, "정비소로", new Vector2(0f, -100f),
                AskReturnToMaintenance, false);
            GameplayStatusUi.Button(panel, "게임 종료", new Vector2(320f, -100f),
                () => Ask("게임을 종료하시겠습니까?", Quit), false);
            confirmation = ConfirmationDialog.Create(root.transform, null, "확인", false);
            root.SetActive(false);
        }

        void AskReturnToMaintenance()
        {
            if (!CanReturnToMaintenance || Busy) return;
            // The conditions are checked again inside the callback because state may change while
            // the dialog is open. The pending window starts only if RetryViaMaintenance reports
            // success.
            Ask("정비소로 돌아가 정비한 뒤 다시 도전하시겠습니까?", () =>
            {
                if (CanReturnToMaintenance && !Busy && stage != null
                    && stage.CurrentState == StageStateType.Failed && stage.RetryViaMaintenance())
                    maintenancePendingUntil = Time.unscaledTime + RequestTimeoutSeconds;
            });
        }

        void Ask(string message, Action action)
        {
            // Once leaving has started, no new dialog opens.
            if (!leaving) confirmation.Show(message, action);
        }

        void ReturnToStartScreen()
        {
            var flow = GameManager.Instance != null
                ? GameManager.Instance.SceneFlow
                : FindAnyObjectByType<SceneFlowManager>();
            // Nothing happens without a scene flow or while a transition is running.
            if (flow == null || flow.IsTransitioning) return;
            leaving = true;
            RoomSession.Current.Leave(RoomLeaveReason.ToMenu);
            GameManager.Instance?.RequestState(GameStateType.MainMenu);
            // If the scene load is refused, leaving is cleared so the buttons work again.
            if (!flow.LoadScene(SceneId.MainMenu, true)) leaving = false;
        }

        void Quit()
        {
            leaving = true;
            RoomSession.Current.Leave(RoomLeaveReason.AppQuit);
            Application.Quit();
        }

        void Hide()
        {
            if (root != null && root.activeSelf) root.SetActive(false);
            // Hide runs every frame while the panel is not needed, so nulling after Dispose
            // releases the scope only once.
            inputScope?.Dispose();
            inputScope = null;
            CursorPolicy.SetCursorVisible(this, false);
            leaving = false;
            maintenancePendingUntil = 0f;
        }

        void OnDisable()
        {
            Hide();
        }
    }
}
