/*
 * Drives three stage UI paths through the engine loop: the prepare notice moving from the
 * gathering message to the departure countdown as players ready up, a stolen-item notice from the
 * run authority appearing as a row on the enemy notice HUD, and a failed stage whose game-over
 * maintenance button, once confirmed, loads the maintenance scene. Each test resets the core
 * fixture, builds scene objects inactive so references can be set before they wake, then advances
 * frames with PlayerLoopHost and checks text and activity.
 */
using System.Linq;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using CallaDex.Tests.Network;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CallaDex.Tests.UI
{
    /// <summary>
    /// Tests in the Engine collection share the engine loop and core fixture, so xUnit runs them
    /// one at a time rather than in parallel.
    /// </summary>
    [Collection("Engine")]
    public class StageNoticeTests
    {
        /// <summary>
        /// Finds a text element by object name under root, inactive ones included, and throws if
        /// none matches.
        /// </summary>
        static string Text(Component root, string name) =>
            root.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == name).text;

        [Fact]
        public void ThePrepareNoticeShowsTheGatheringAndThenTheDepartureCountdown()
        {
            CoreFixture.Reset();
            ConnectionManager connection = CoreFixture.Start().Connection;
            try
            {
                Assert.True(SessionTests.Await(connection.HostAsync(SessionMode.Direct)).Success);
                var root = new GameObject("Stage");
                // The root stays inactive while components are added, so their Awake and OnEnable
                // wait until the manager references below have been set.
                root.SetActive(false);
                var session = root.AddComponent<PlayerSessionManager>();
                var stage = root.AddComponent<StageManager>();
                CoreFixture.Set(stage, "playerSessionManager", session);
                CoreFixture.Set(stage, "kingManager", root.AddComponent<KingManager>());
                // The HUD as the stage scene holds it: the prepare notice and its view beneath it.
                var hud = new GameObject("HUD");
                hud.SetActive(false);
                var notice = hud.AddComponent<StagePrepareNotice>();
                new GameObject("Departure view").transform.SetParent(hud.transform, false);
                // The departure view is the HUD's only child, so index 0 is the object just
                // created.
                var view = hud.transform.GetChild(0).gameObject.AddComponent<MaintenanceDepartureView>();
                PlayerLoopHost.ActivateSceneObjects(root, hud);
                session.AddPlayer(new PlayerInfo { PlayerId = 1, DisplayName = "A" });
                session.AddPlayer(new PlayerInfo { PlayerId = 2, DisplayName = "B" });
                // With one of two players ready, the notice should be up with the gathering
                // message, of which only the prefix is checked.
                session.SetReady(1, true);
                PlayerLoopHost.RunFrames(2);

                Assert.True(notice.IsShown);
                Assert.StartsWith("출발 집결", Text(view, "Message"));
                session.SetReady(2, true);
                PlayerLoopHost.RunFrames(2);
                Assert.Equal($"10초 후 출발\n출발 영역 안에서 기다려 주세요", Text(view, "Message"));

                // Waits, within the bound given, for the countdown to finish and the stage to
                // reach InProgress; one more frame lets the notice react before it and its child
                // under the view are checked as hidden.
                Assert.True(PlayerLoopHost.RunUntil(() => stage.CurrentState == StageStateType.InProgress, 2000));
                PlayerLoopHost.RunFrames(1);
                Assert.False(notice.IsShown);
                Assert.False(view.transform.Find("StagePrepareNotice").gameObject.activeSelf);
            }
            finally { connection.Leave(); PlayerLoopHost.RunFrames(2); }
        }

        [Fact]
        public void AStolenItemNoticeFromTheAuthorityShowsOnTheEnemyNoticeHud()
        {
            CoreFixture.Reset();
            CoreFixture.Start();
            IAdvanceLink link = AdvanceLink.Current;
            var hud = Object.FindAnyObjectByType<EnemyNoticeHud>();
            Assert.NotNull(hud);
            // The run begins before the try and always ends in finally, so its state does not
            // carry into later tests.
            link.Authority.BeginRun(RunMode.Campaign, false, 7UL);
            try
            {
                link.Authority.BeginAttempt(1);
                PlayerLoopHost.RunFrames(1);
                // Reports instance 9 with an amount of 3 as stolen; the row must start with the
                // stolen label and end with that amount, its middle left unchecked.
                EnemyNoticeWire.Item(11UL, 5UL, BanditNoticeKind.Stolen,
                    new Holding { InstanceId = 9, Category = 0, Amount = 3 }, 1.0, "stolen", link.Authority.Ledger.Context);
                PlayerLoopHost.RunFrames(1);

                Assert.True(hud.Canvas.gameObject.activeSelf);
                TMP_Text row = hud.GetComponentsInChildren<TMP_Text>(true).First(t => t.transform.parent.name == "Event 1");
                Assert.True(row.transform.parent.gameObject.activeSelf);
                Assert.StartsWith("도적 절도 · ", row.text);
                Assert.EndsWith(" 3개", row.text);
            }
            finally { link.Authority.EndRun(); }
        }
        [Fact]
        public void AFailedStageShowsGameOverAndItsMaintenanceButtonTakesTheCrewBackToMaintenance()
        {
            CoreFixture.Reset();
            GameManager manager = CoreFixture.Start();
            StageDefinition first = StageDefinitionRegistry.LoadDefault().ActiveStages[0];
            CampaignSaveSession.BeginNew("행차 1");
            manager.RequestState(GameStateType.Gameplay);
            Assert.True(manager.SceneFlow.LoadScene(first.SceneId));
            Assert.True(PlayerLoopHost.RunUntil(() => manager.SceneFlow.CurrentAdditiveScene == first.SceneId && !manager.SceneFlow.IsTransitioning, 600));
            var root = new GameObject("Stage");
            root.SetActive(false);
            var stage = root.AddComponent<StageManager>();
            var king = root.AddComponent<KingManager>();
            CoreFixture.Set(stage, "kingManager", king);
            // With auto start off the stage stays idle, so the only state change is the failure
            // the test triggers.
            CoreFixture.Set(stage, "autoStartWhenReady", false);
            var context = root.AddComponent<StageContext>();
            CoreFixture.Set(context, "stageManager", stage);
            CoreFixture.Set(context, "kingManager", king);
            PlayerLoopHost.ActivateSceneObjects(root);
            PlayerLoopHost.RunFrames(1);
            // GameOverView is never added here, so the test relies on it being on the stage object
            // after activation.
            var view = stage.GetComponent<GameOverView>();
            // The button is looked up afresh on each call, by its label text, because it should
            // not exist until the stage fails.
            Button maintenance() => view.GetComponentsInChildren<Button>(true).FirstOrDefault(b => b.GetComponentInChildren<TMP_Text>(true)?.text == "정비소로");
            Assert.Null(maintenance());

            stage.NotifyStageFailed();
            PlayerLoopHost.RunFrames(1);
            Assert.True(maintenance().gameObject.activeInHierarchy);
            Assert.True(maintenance().interactable);
            maintenance().onClick.Invoke();
            // After the click, the confirmation dialog beneath the view is confirmed, and only
            // then is the move to the maintenance scene awaited.
            view.GetComponentInChildren<ConfirmationDialog>().Confirm();

            Assert.True(PlayerLoopHost.RunUntil(() => manager.SceneFlow.CurrentAdditiveScene == SceneId.Maintenance && !manager.SceneFlow.IsTransitioning, 600));
        }
    }
}
