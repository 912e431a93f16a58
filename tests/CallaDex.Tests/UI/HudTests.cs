/*
 * Exercises the team signal HUD, the in-game HUD and the execution panel against UI objects built
 * in code. Part and Wheel build the pieces that TeamSignalHudView reads. The prefab installer
 * hands those pieces to the loaded TeamSignalAssets and restarts TeamSignalHud so that it picks
 * them up. The tests then drive the mouse and keyboard devices, run frames, and read back the
 * signal sent, the HUD's bound context or the panel's active state. Every test starts from
 * CoreFixture.Reset, and two of them also call CoreFixture.Start.
 */
using System.Collections.Generic;
using System.Reflection;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using RunMode = CallaDex.Network.Proto.RunMode;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using TeamSignalMessage = CallaDex.Network.TeamSignalMessage;

namespace CallaDex.Tests.UI
{
    [Collection("Engine")]
    public class HudTests
    {
        /// <summary>
        /// Creates a child UI object that has a RectTransform and returns the requested component.
        /// It reuses a component the new object already has, as when T is RectTransform, and adds
        /// one otherwise; other test classes call it too.
        /// </summary>
        internal static T Part<T>(string name, Transform parent) where T : Component
        {
            var part = new GameObject(name, typeof(RectTransform));
            part.transform.SetParent(parent, false);
            return part.GetComponent<T>() ?? part.AddComponent<T>();
        }

        /// <summary>
        /// Builds a wheel with a pointer, a selection label and the given number of choice images,
        /// each with its own label child, so choices and labels always have the same length.
        /// </summary>
        static TeamSignalHudView.Wheel Wheel(string name, Transform parent, int choices)
        {
            var wheel = new TeamSignalHudView.Wheel { root = Part<RectTransform>(name, parent) };
            wheel.pointer = Part<RectTransform>("Pointer", wheel.root);
            wheel.selectionLabel = Part<TextMeshProUGUI>("Selection", wheel.root);
            wheel.choices = new Image[choices];
            wheel.labels = new TMP_Text[choices];
            for (int i = 0; i < choices; i++)
            {
                wheel.choices[i] = Part<Image>("Choice" + i, wheel.root);
                wheel.labels[i] = Part<TextMeshProUGUI>("Label" + i, wheel.choices[i].transform);
            }
            return wheel;
        }

        /// <summary>
        /// The two prefabs TeamSignalAssets names (built in the editor by Tools/UI/Build Team Signal
        /// Assets): the HUD canvas with four seat markers and the two wheels, and the profile column.
        /// </summary>
        static void InstallTeamSignalPrefabs()
        {
            GameObject hud = PlayerLoopHost.CreatePrefab("TeamSignalHud");
            var view = hud.AddComponent<TeamSignalHudView>();
            view.canvas = hud.AddComponent<Canvas>();
            hud.AddComponent<CanvasScaler>();
            view.surface = Part<RectTransform>("Surface", hud.transform);
            // Four slots are built, each pairing a head marker (with an icon and a fade group)
            // with a ping marker (with a name label and a fade group).
            view.slots = new TeamSignalHudView.PlayerSlot[4];
            for (int i = 0; i < 4; i++)
            {
                RectTransform head = Part<RectTransform>("Head" + i, view.surface), ping = Part<RectTransform>("Ping" + i, view.surface);
                view.slots[i] = new TeamSignalHudView.PlayerSlot
                {
                    head = head, headIcon = Part<Image>("Icon", head), headGroup = head.gameObject.AddComponent<CanvasGroup>(),
                    ping = ping, pingGroup = ping.gameObject.AddComponent<CanvasGroup>(), pingName = Part<TextMeshProUGUI>("Name", ping),
                };
            }
            // The solo wheel gets five choices and the team wheel gets eight.
            view.soloWheel = Wheel("Solo wheel", view.surface, 5);
            view.multiplayerWheel = Wheel("Team wheel", view.surface, 8);
            // The loaded asset is edited in place, so later loads in the same run see the prefabs
            // set here.
            var assets = Resources.Load<TeamSignalAssets>("TeamSignalAssets");
            assets.hudPrefab = view;
            assets.playerProfilesPrefab = PlayerLoopHost.CreatePrefab("PlayerProfilesHud").AddComponent<PlayerProfilesHudView>();
            // The HUD installed at start found no prefabs and switched itself off; the next start builds it again.
            Object.DestroyImmediate(Object.FindAnyObjectByType<TeamSignalHud>(FindObjectsInactive.Include).gameObject);
            // The replacement HUD is marked DontDestroyOnLoad, so it survives later scene loads.
            Object.DontDestroyOnLoad(new GameObject(nameof(TeamSignalHud)).AddComponent<TeamSignalHud>().gameObject);
        }

        [Fact]
        public void HoldingSignalOpensTheWheelAndAPickSendsThatSignal()
        {
            CoreFixture.Reset();
            CoreFixture.Start();
            // This must follow CoreFixture.Start, because the installer looks up and destroys the
            // HUD object that start created.
            InstallTeamSignalPrefabs();
            var root = new GameObject("Stage");
            // The stage root stays inactive while its components and fields are set, then
            // everything is activated together.
            root.SetActive(false);
            var stage = root.AddComponent<StageManager>();
            CoreFixture.Set(stage, "kingManager", root.AddComponent<KingManager>());
            CoreFixture.Set(stage, "autoStartWhenReady", false);
            var player = new GameObject("Player");
            player.transform.SetParent(root.transform, false);
            player.AddComponent<PlayerLook>();
            PlayerLoopHost.ActivateSceneObjects(root);
            PlayerLoopHost.RunFrames(2);
            var sent = new List<TeamSignalMessage>();
            // Every signal raised while the wheel is in use is recorded. The handler is removed in
            // finally so that later tests do not add to this list.
            TeamSignal.Received += sent.Add;
            try
            {
                Mouse.current.middleButton.Press();
                // Holding the middle button for 0.3 seconds must be enough to open the wheel, as
                // the next assertion requires.
                PlayerLoopHost.RunSeconds(0.3f);
                Assert.True(TeamSignal.WheelOpen);
                // Moving the pointer 100 units to the right must land on the choice that the final
                // assertion expects to be Sand.
                Mouse.current.Move(new Vector2(100f, 0f));
                PlayerLoopHost.RunFrames(2);
                Mouse.current.middleButton.Release();
                PlayerLoopHost.RunFrames(2);
            }
            finally { TeamSignal.Received -= sent.Add; }

            Assert.False(TeamSignal.WheelOpen);
            // Releasing the button must send exactly one message.
            TeamSignalMessage signal = Assert.Single(sent);
            Assert.Equal(TeamSignalKind.Sand, signal.Kind);
        }

        [Fact]
        public void TheRegisteredStageBindsTheInGameHudAndEscapeOpensThePauseNotebook()
        {
            CoreFixture.Reset();
            CoreFixture.Start();
            var hudHost = new GameObject("In-game HUD");
            hudHost.SetActive(false);
            var hud = hudHost.AddComponent<InGameHudView>();
            var root = new GameObject("Stage");
            root.SetActive(false);
            var stage = root.AddComponent<StageManager>();
            var king = root.AddComponent<KingManager>();
            CoreFixture.Set(stage, "kingManager", king);
            CoreFixture.Set(stage, "autoStartWhenReady", false);
            var context = root.AddComponent<StageContext>();
            // The context gets both managers. The assertion reads the HUD's private context field
            // by reflection to prove the HUD bound to this context.
            CoreFixture.Set(context, "stageManager", stage);
            CoreFixture.Set(context, "kingManager", king);
            PlayerLoopHost.ActivateSceneObjects(hudHost, root);
            PlayerLoopHost.RunFrames(2);
            Assert.Same(context, typeof(InGameHudView).GetField("context", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hud));

            // Escape is held for one frame and released for one. The null-conditional turns a
            // missing notebook into a null that fails the assertion instead of throwing.
            Keyboard.current.Press(Key.Escape);
            PlayerLoopHost.Frame();
            Keyboard.current.Release(Key.Escape);
            PlayerLoopHost.Frame();
            Assert.True(hud.GetComponent<PauseNotebookView>()?.IsOpen);
        }

        [Fact]
        public void TheExecutionPanelShowsForTheExecutedLocalPlayerAndOffersNoRequestWithoutItsLedgerRow()
        {
            CoreFixture.Reset();
            // The link begins a campaign run here and ends it in finally, so the run is closed
            // even when an assertion fails.
            IAdvanceLink link = AdvanceLink.Current;
            var root = new GameObject("Stage");
            root.SetActive(false);
            var session = root.AddComponent<PlayerSessionManager>();
            var stage = root.AddComponent<StageManager>();
            CoreFixture.Set(stage, "playerSessionManager", session);
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            var player = new GameObject("Player");
            player.transform.SetParent(root.transform, false);
            player.AddComponent<PlayerLook>();
            var life = player.AddComponent<PlayerExecutionState>();
            // The view camera under the body, through which an executed (paused) player is still found.
            var eye = new GameObject("Camera") { tag = "MainCamera" };
            eye.AddComponent<Camera>();
            eye.transform.SetParent(player.transform, false);
            PlayerLoopHost.ActivateSceneObjects(root);
            link.Authority.BeginRun(RunMode.Campaign, false, 42UL);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
                session.SetReady(0, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);
                var view = stage.GetComponent<PlayerExecutionView>();
                // Both lookups are local functions, so each check searches the execution view's
                // children afresh, inactive ones included. The panel is taken as the request
                // button's parent.
                Button request() => System.Array.Find(view.GetComponentsInChildren<Button>(true), b => b.name == "Pardon request");
                Transform panel() => request()?.transform.parent;

                PlayerLoopHost.RunFrames(2);
                // Before execution the panel may not exist yet; if it does, it must be inactive.
                Assert.True(panel() == null || !panel().gameObject.activeSelf);
                life.Execute();
                PlayerLoopHost.RunFrames(2);
                Assert.True(panel().gameObject.activeSelf);
                // No pardon ledger names this player (no spawned network body), so the request stays off.
                Assert.False(request().interactable);
                // Reviving the player must hide the panel again.
                life.Revive();
                PlayerLoopHost.RunFrames(2);
                Assert.False(panel().gameObject.activeSelf);
            }
            finally { link.Authority.EndRun(); }
        }
    }
}
