/*
 * Builds HUD and result screens the way their scenes hold them and checks that they follow live
 * game state. The boss bar tracks the mammoth's hp, the result screen names the MVP from the stats
 * tracker, and the waiting room HUD shows the join code and enables start once the guest is ready.
 * Each screen is built inactive, has its private fields set through CoreFixture.Set, then is
 * activated, and frames run before anything is read. The tests that open a session close it in
 * finally.
 */
using System.Linq;
using CallaDex.Boss;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Tests.Core;
using CallaDex.Tests.Network;
using CallaDex.UI;
using Unity.Netcode;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using RoomPhase = CallaDex.Network.RoomPhase;

namespace CallaDex.Tests.UI
{
    /// <summary>Screens a scene holds with their references wired, built as the scene would hold them.</summary>
    [Collection("Engine")]
    public class SceneViewTests
    {
        [Fact]
        public void TheBossBarAppearsWhenTheMammothWakesAndFollowsItsHp()
        {
            CoreFixture.Reset();
            CoreFixture.Start();
            var hud = new GameObject("In-game HUD").AddComponent<InGameHudView>();
            var boss = new GameObject("Mammoth");
            boss.SetActive(false);
            var encounter = boss.AddComponent<MammothEncounter>();
            PlayerLoopHost.ActivateSceneObjects(boss);
            PlayerLoopHost.RunFrames(2);
            // The boss panel is found by name under the HUD and must stay hidden until the mammoth
            // is hit.
            Transform panel = hud.transform.Find("BossHealth");
            Assert.False(panel.gameObject.activeSelf);

            float max = encounter.Core.MaxHp;
            // After a hit for 100, the label shows remaining and maximum hp rounded up, and the
            // fill is their ratio. For example, a max of 1000 gives a label of "900 / 1000" and a
            // fill of 0.9.
            Assert.True(encounter.TryApplyHit(5, 100f, 1.0, out _));
            PlayerLoopHost.RunFrames(1);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal($"{Mathf.CeilToInt(max - 100f)} / {Mathf.CeilToInt(max)}", panel.Find("Value").GetComponent<TMP_Text>().text);
            Assert.Equal((max - 100f) / max, panel.GetComponentsInChildren<Image>(true).First(i => i.name == "Fill").fillAmount, 4);

            // A hit equal to the full max hp must hide the panel again.
            encounter.TryApplyHit(5, max, 2.0, out _);
            PlayerLoopHost.RunFrames(1);
            Assert.False(panel.gameObject.activeSelf);
        }
        [Fact]
        public void TheResultScreenShowsTheRunsMvpFromTheStatsTracker()
        {
            CoreFixture.Reset();
            ConnectionManager connection = CoreFixture.Start().Connection;
            try
            {
                Assert.True(SessionTests.Await(connection.HostAsync(SessionMode.Direct)).Success);
                PlayerLoopHost.RunFrames(2);
                RunStatsTracker tracker = RunStatsTracker.Instance;
                // The tracker is reset so that only the records made below count, and before any
                // are made the name label shows its shared fallback text.
                tracker.ResetRun();
                // The result scene's screen: the stats table and the MVP labels beside it.
                var screen = new GameObject("Result screen");
                screen.SetActive(false);
                screen.AddComponent<RunStatsTableView>();
                var view = screen.AddComponent<ResultScreenView>();
                TMP_Text name = HudTests.Part<TextMeshProUGUI>("MVP name", screen.transform), summary = HudTests.Part<TextMeshProUGUI>("MVP summary", screen.transform);
                CoreFixture.Set(view, "mvpNameLabel", name);
                CoreFixture.Set(view, "mvpSummaryLabel", summary);
                PlayerLoopHost.ActivateSceneObjects(screen);
                PlayerLoopHost.RunFrames(1);
                Assert.Equal("함께 완주했습니다", name.text);

                ulong host = connection.LocalClientId;
                // Stone 4 and wood 2 add up to the 6 gathered in the summary, alongside 3 carried
                // and 1 road placed.
                tracker.RecordGather(host, ResourceType.Stone, 4);
                tracker.RecordGather(host, ResourceType.Wood, 2);
                tracker.RecordCarried(host, 3);
                tracker.RecordRoadPlaced(host);
                tracker.CompleteRun();
                PlayerLoopHost.RunFrames(1);

                // The name label must show the first snapshot entry's name followed by a suffix.
                Assert.Equal($"{RunResults.NameOf(RunResults.Snapshot()[0])} 님", name.text);
                Assert.Equal("채굴 6개 · 운반 3개 · 설치 1개", summary.text);
            }
            finally { connection.Leave(); PlayerLoopHost.RunFrames(2); }
        }
        /// <summary>
        /// Builds a button with a text label child, the shape the waiting room HUD is given for its
        /// buttons.
        /// </summary>
        static Button LabelledButton(string name, Transform parent)
        {
            Button button = HudTests.Part<Button>(name, parent);
            HudTests.Part<TextMeshProUGUI>("Label", button.transform);
            return button;
        }

        [Fact]
        public void TheWaitingRoomHudShowsTheRoomAddressAndOpensStartOnceTheGuestIsReady()
        {
            GameManager manager = null;
            SessionTests.Peer guest = null;
            try
            {
                SessionDirector director = WaitingRoomTests.OpenRoomWithGuest(out manager, out guest);
                // The waiting room's HUD as its scene holds it: the room banner with the code cells and
                // the copy button, and the start and ready buttons in the corner.
                var root = new GameObject("Waiting room HUD", typeof(RectTransform));
                root.SetActive(false);
                var banner = HudTests.Part<RectTransform>("Room banner", root.transform);
                // Six code cells are built under the banner.
                var cells = Enumerable.Range(0, 6).Select(i => (TMP_Text)HudTests.Part<TextMeshProUGUI>("Code " + i, banner)).ToArray();
                Button copy = LabelledButton("Copy", banner), start = LabelledButton("Start", root.transform), ready = LabelledButton("Ready", root.transform);
                var hud = root.AddComponent<WaitingRoomHud>();
                CoreFixture.Set(hud, "inviteCodeCharacters", cells);
                CoreFixture.Set(hud, "copyButton", copy);
                CoreFixture.Set(hud, "startJourneyButton", start);
                CoreFixture.Set(hud, "readyButton", ready);
                CoreFixture.Set(hud, "readyCheckmark", HudTests.Part<RectTransform>("Ready status", root.transform).gameObject);
                PlayerLoopHost.ActivateSceneObjects(root);
                PlayerLoopHost.RunFrames(2);

                // A direct room's join code ends with port 7777, and the full code is read from a
                // label named "Full invite code" under the banner.
                Assert.EndsWith(":7777", RoomSession.Current.JoinCode);
                Assert.Equal(RoomSession.Current.JoinCode, banner.Find("Full invite code").GetComponent<TMP_Text>().text);
                Assert.True(copy.gameObject.activeSelf);
                // For the host, copy and start are shown but ready is not, and start stays
                // disabled until the guest is ready.
                Assert.False(ready.gameObject.activeSelf);
                Assert.True(start.gameObject.activeSelf);
                Assert.False(start.interactable);

                // The RPC params name the guest as sender, so the roster applies the ready toggle
                // to the guest. The current settings version is passed along with it.
                var fromGuest = new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guest.Netcode.LocalClientId } };
                director.Roster.RequestReadyToggleRpc(true, director.Roster.SettingsVersion, fromGuest);
                PlayerLoopHost.RunFrames(1);
                Assert.True(start.interactable);
            }
            finally
            {
                WaitingRoomTests.CloseRoom(manager, guest);
            }
        }
    }
}

