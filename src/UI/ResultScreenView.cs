/*
 * Fills the team result screen from RunResults and the current endless-journey state. It re-runs
 * Refresh every time the attached stats table reports a refresh. OnEnable and OnDisable pair up
 * the listeners, the gameplay input suspension and cursor visibility. The title comes from the
 * challenge first, then the endless journey; otherwise the authored text is left alone. The MVP
 * labels use MvpSelector or fall back to mode-specific text. Start-screen and quit buttons both go
 * through one confirmation dialog. A leaving flag stops new prompts once an exit has begun.
 */
using System.Globalization;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>The team result screen after a campaign, an endless journey or a challenge.</summary>
    [RequireComponent(typeof(RunStatsTableView))]
    public sealed class ResultScreenView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text completionTitle;
        [SerializeField]
        private TMP_Text mvpNameLabel;
        [SerializeField]
        private TMP_Text mvpSummaryLabel;
        [SerializeField]
        private MvpSelector.Weights mvpWeights = MvpSelector.Weights.Default;
        /// <summary>
        /// {0} receives the MVP's display name.
        /// </summary>
        [SerializeField]
        private string mvpNameFormat = "{0} 님";
        /// <summary>
        /// The three slots are the MVP's combined stone, sand and wood count, then items carried,
        /// then roads placed.
        /// </summary>
        [SerializeField]
        private string mvpSummaryFormat = "채굴 {0}개 · 운반 {1}개 · 설치 {2}개";
        [SerializeField]
        private string emptyMvpName = "함께 완주했습니다";
        [SerializeField]
        private string emptyMvpSummary = "기록을 불러오는 중입니다";
        [SerializeField]
        private Button startScreenButton;
        [SerializeField]
        private Button quitButton;
        [SerializeField]
        private string startScreenConfirmation = "시작 화면으로 돌아가시겠습니까?";
        [SerializeField]
        private string quitConfirmation = "게임을 종료하시겠습니까?";

        private RunStatsTableView table;
        /// <summary>
        /// Handle returned by CursorPolicy.SuspendGameplay; disposed in OnDisable.
        /// </summary>
        private System.IDisposable inputScope;
        /// <summary>
        /// Built on the first confirmation request and reused for every later one.
        /// </summary>
        private ConfirmationDialog confirmation;
        /// <summary>
        /// Set when an exit starts, so Ask ignores further button presses.
        /// </summary>
        private bool leaving;

        private void OnEnable()
        {
            table = GetComponent<RunStatsTableView>();
            // The subscription happens before the first Refresh, so later table updates also
            // rewrite the labels.
            table.OnRefreshed += Refresh;
            if (startScreenButton != null) startScreenButton.onClick.AddListener(AskStartScreen);
            if (quitButton != null) quitButton.onClick.AddListener(AskQuit);
            inputScope = CursorPolicy.SuspendGameplay(false);
            CursorPolicy.SetCursorVisible(this, true);
            Refresh();
        }

        private void OnDisable()
        {
            if (table != null) table.OnRefreshed -= Refresh;
            if (startScreenButton != null) startScreenButton.onClick.RemoveListener(AskStartScreen);
            if (quitButton != null) quitButton.onClick.RemoveListener(AskQuit);
            // Any open confirmation is cancelled before input and cursor state are released.
            CloseConfirmation();
            inputScope?.Dispose();
            inputScope = null;
            CursorPolicy.SetCursorVisible(this, false);
        }

        private void Refresh()
        {
            // In a demo launch, or on the demo thank-you screen, these labels are left untouched.
            if (GetComponent<DemoCompletionScreen>()?.IsThankYouScreen == true) return;
            if (DemoStageSession.IsDemoLaunch) return;
            EndlessJourneyState journey = AdvanceLink.Session.Journey;

            // The challenge check comes first, so a forward distance wins over the endless title
            // even if the journey is also endless.
            if (completionTitle != null
                && RunResults.ForwardDistanceCm is uint challengeDistance)
            {
                completionTitle.text = ChallengeTitle(challengeDistance);
                JourneyTypography.SingleLine(completionTitle, 58f, FontWeight.Bold, true);
                TMP_Text challengeSubtitle = transform.Find("Backdrop/Subtitle")?
                    .GetComponent<TMP_Text>();
                if (challengeSubtitle != null)
                {
                    challengeSubtitle.text = "이번 도전은 종료되었습니다.";
                }
            }
            else if (completionTitle != null && journey.IsEndless)
            {
                completionTitle.text = journey.ResultTitle;
                JourneyTypography.SingleLine(completionTitle, 58f, FontWeight.Bold, true);
                TMP_Text endlessSubtitle = transform.Find("Backdrop/Subtitle")?
                    .GetComponent<TMP_Text>();
                if (endlessSubtitle != null)
                {
                    endlessSubtitle.text = $"{journey.ResultDetail} " +
                        "이번 행차는 이어서 진행할 수 없습니다.";
                }
            }

            var rows = RunResults.Snapshot();
            bool selected = MvpSelector.TrySelect(rows, mvpWeights, out PlayerRunStats mvp);

            if (mvpNameLabel != null)
            {
                // The name goes through SafeText before formatting. A player marked Left gets the
                // table's left tag appended in parentheses.
                mvpNameLabel.text = selected
                    ? $"{string.Format(mvpNameFormat, RunStatsTableView.SafeText(RunResults.NameOf(mvp)))}"
                      + (mvp.Left ? $" ({RunStatsTableView.SafeText(table.LeftTag)})" : string.Empty)
                    : MvpFallbackName(
                        RunResults.ForwardDistanceCm,
                        journey.IsEndless,
                        emptyMvpName);
            }

            if (mvpSummaryLabel != null)
            {
                mvpSummaryLabel.text = selected
                    ? string.Format(
                        mvpSummaryFormat,
                        (long)mvp.Stone + (long)mvp.Sand + mvp.Wood,
                        mvp.Carried,
                        mvp.RoadsPlaced)
                    : MvpFallbackSummary(
                        RunResults.ForwardDistanceCm,
                        journey.IsEndless,
                        journey.ResultDetail,
                        rows.Count,
                        emptyMvpSummary);
            }

        }

        /// <summary>
        /// Integer division drops partial metres, and the invariant culture groups with commas.
        /// Example: 123456789 cm gives "1,234,567 m".
        /// </summary>
        public static string ChallengeTitle(uint centimeters)
        {
            return $"도전 결과 · 전진 거리 "
                   + (centimeters / 100u).ToString("N0", CultureInfo.InvariantCulture) + " m";
        }

        /// <summary>
        /// The challenge case is checked first, then endless; otherwise the caller's default text
        /// is returned unchanged.
        /// </summary>
        public static string MvpFallbackName(
            uint? forwardDistanceCm,
            bool endless,
            string campaignName)
        {
            if (forwardDistanceCm != null) return "함께한 도전";
            return endless ? "함께 이어 온 행차" : campaignName;
        }

        /// <summary>
        /// Priority is challenge, then endless detail. A campaign with no rows shows the empty
        /// summary. A campaign whose rows yielded no MVP shows the completion line.
        /// </summary>
        public static string MvpFallbackSummary(
            uint? forwardDistanceCm,
            bool endless,
            string endlessDetail,
            int rowCount,
            string emptySummary)
        {
            if (forwardDistanceCm != null) return "이번 도전 기록";
            if (endless) return endlessDetail;
            return rowCount == 0 ? emptySummary
                : "모두 함께 행차를 완주했습니다";
        }

        private void AskStartScreen() { Ask(startScreenConfirmation, ReturnToStartScreen); }
        private void AskQuit() { Ask(quitConfirmation, Quit); }

        /// <summary>
        /// The dialog borrows the title's font when a title is assigned.
        /// </summary>
        private void Ask(string message, System.Action action)
        {
            if (leaving) return;
            if (confirmation == null)
            {
                confirmation = ConfirmationDialog.Create(transform,
                    completionTitle != null ? completionTitle.font : null, "확인", false);
            }
            confirmation.Show(message, action);
        }

        private void CloseConfirmation()
        {
            if (confirmation != null) confirmation.Cancel();
        }

        private void ReturnToStartScreen()
        {
            // The scene flow comes from the GameManager singleton, or is looked up in the scene if
            // there is none. A missing flow or one already transitioning makes the press do
            // nothing.
            SceneFlowManager flow = GameManager.Instance != null
                ? GameManager.Instance.SceneFlow
                : Object.FindAnyObjectByType<SceneFlowManager>();
            if (flow == null || flow.IsTransitioning) return;
            // The flag is raised before leaving the room. It is cleared again if the scene load
            // reports failure, so the buttons respond once more.
            leaving = true;
            RoomSession.Current.Leave(RoomLeaveReason.ToMenu);
            DemoCompletionScreen.Dismiss();
            GameManager.Instance?.RequestState(GameStateType.MainMenu);
            if (!flow.LoadScene(SceneId.MainMenu, true)) leaving = false;
        }

        private void Quit()
        {
            // The flag is not cleared here, so no further prompts open while the application
            // quits.
            leaving = true;
            RoomSession.Current.Leave(RoomLeaveReason.AppQuit);
            Application.Quit();
        }
    }
}
