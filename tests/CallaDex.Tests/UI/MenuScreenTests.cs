/*
 * Builds the journey menu, the host notebook, a room panel and the settings menu in code, and
 * drives them by invoking the clicks of buttons found by caption or object name. ButtonWith
 * matches a button by the text of its first text child, Named matches any component by object
 * name, and both throw when nothing matches. The tests cover a rejected join code, a chosen save
 * being cleared on going home, hosting a LAN room until the waiting room loads, a roster count
 * with two peers, listing, renaming and deleting saves, and a settings preview undone by cancel.
 * Every test starts from CoreFixture.Reset, and the ones that open a network session close it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Tests.Core;
using CallaDex.Tests.Network;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Program = CallaDex.Bootstrap.Program;

namespace CallaDex.Tests.UI
{
    [Collection("Engine")]
    public class MenuScreenTests
    {
        /// <summary>
        /// Only active buttons are searched, because GetComponentsInChildren without true skips
        /// inactive objects; the caption itself may sit on an inactive child.
        /// </summary>
        static Button ButtonWith(Component root, string caption) =>
            root.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<TMP_Text>(true)?.text == caption);

        /// <summary>
        /// Unlike ButtonWith, this also searches inactive objects.
        /// </summary>
        static T Named<T>(Component root, string name) where T : Component =>
            root.GetComponentsInChildren<T>(true).First(c => c.name == name);

        static JourneyMenuView BuildMenu()
        {
            var menu = new GameObject("Journey menu").AddComponent<JourneyMenuView>();
            // One frame lets the menu build its buttons before a test looks for them.
            PlayerLoopHost.RunFrames(1);
            return menu;
        }

        [Fact]
        public void JourneyMenuBuildsAndJoinRefusesAnInvalidCode()
        {
            CoreFixture.Reset();
            JourneyMenuView menu = BuildMenu();
            foreach (string caption in new[] { "HOST GAME", "JOIN GAME", "SETTINGS", "CREDITS", "EXIT" })
                Assert.NotNull(ButtonWith(menu, caption));

            ButtonWith(menu, "JOIN GAME").onClick.Invoke();
            // A code in the wrong format must leave the status showing the service's format guide
            // and the menu not busy once the join is attempted.
            Named<TMP_InputField>(menu, "Address").text = "AB-1";
            ButtonWith(menu, "초대 코드로 참가").onClick.Invoke();
            PlayerLoopHost.RunFrames(2);

            Assert.Equal(NetworkRoomSessionService.JoinFormatGuide, Named<TMP_Text>(menu, "Status").text);
            Assert.False(menu.IsBusy);
        }

        [Fact]
        public void MainMenuBuildsCleanlyAndGoingHomeClearsTheChosenSave()
        {
            CoreFixture.Reset();
            FirstLaunchTutorial.RecordOpened();
            CoreFixture.Start();
            Assert.True(SceneManager.GetSceneByName("MainMenu").isLoaded);
            var exceptions = new List<string>();
            // Only messages logged as exceptions are collected, so building and using the menu
            // must log none. The callback is removed in finally.
            Application.LogCallback record = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
            Application.logMessageReceived += record;
            try
            {
                JourneyMenuView menu = BuildMenu();
                GameObject hostOption = ButtonWith(menu, "HOST GAME").gameObject;
                Assert.Empty(exceptions);
                // The host option must be the first selection, and closing the notebook must give
                // selection back to it.
                Assert.Same(hostOption, EventSystem.current.currentSelectedGameObject);

                ButtonWith(menu, "HOST GAME").onClick.Invoke();
                HostNotebookView notebook = menu.GetComponentInChildren<HostNotebookView>();
                notebook.NewGameButton.onClick.Invoke();
                // Confirming a new game sets a current save session, and closing the notebook with
                // the × button must clear it.
                ButtonWith(notebook, "확인").onClick.Invoke();
                Assert.NotNull(CampaignSaveSession.Current);
                ButtonWith(notebook, "×").onClick.Invoke();

                Assert.Null(CampaignSaveSession.Current);
                Assert.Same(hostOption, EventSystem.current.currentSelectedGameObject);
                Assert.Empty(exceptions);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
        }

        [Fact]
        public void HostDialogStartHostsALanRoomAndOpensTheWaitingRoom()
        {
            CoreFixture.Reset();
            FirstLaunchTutorial.RecordOpened();
            // Registers the scenes Program lists for the build, loads the entry scene, then waits,
            // with a limit of 600, until the main menu is loaded.
            PlayerLoopHost.RegisterBuildScenes(Program.BuildScenes(false));
            Program.LoadEntryScene();
            Assert.True(PlayerLoopHost.RunUntil(() => SceneManager.GetSceneByName("MainMenu").isLoaded, 600));
            JourneyMenuView menu = BuildMenu();

            ButtonWith(menu, "HOST GAME").onClick.Invoke();
            HostNotebookView notebook = menu.GetComponentInChildren<HostNotebookView>();
            notebook.NewGameButton.onClick.Invoke();
            ButtonWith(notebook, "확인").onClick.Invoke();
            // The mode menu must be open after confirming, before the LAN button is pressed.
            Assert.True(notebook.IsModeMenuOpen);
            notebook.LanButton.onClick.Invoke();

            // Once the waiting room loads, the connection must be active, authoritative and the
            // host. Leave then closes the session.
            ConnectionManager connection = GameManager.Instance.Connection;
            Assert.True(PlayerLoopHost.RunUntil(() => SceneManager.GetSceneByName("WaitingRoom").isLoaded, 600));
            Assert.True(connection.IsSessionActive);
            Assert.True(connection.IsAuthority);
            Assert.True(connection.IsHost);
            connection.Leave();
            PlayerLoopHost.RunFrames(2);
        }

        [Fact]
        public void RoomPanelCountsTwoPlayersOfFourInADirectRoom()
        {
            CoreFixture.Reset();
            // Both peers use the same port, and only the host gets a session root. The guest joins
            // over the loopback address and waits for approval.
            SessionTests.Peer host = SessionTests.NewPeer("PanelHost", 7801, SessionTests.NewSessionRoot());
            SessionTests.Peer guest = SessionTests.NewPeer("PanelGuest", 7801);
            try
            {
                Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                Assert.True(SessionTests.Await(guest.Connection.JoinAsync("127.0.0.1:7801", SessionMode.Direct, awaitApproval: true)).Success);
                var panel = new GameObject("Room panel");
                panel.SetActive(false);
                Text rosterText = new GameObject("Roster").AddComponent<Text>();
                // The roster label is wired while the panel is inactive, before activation runs.
                CoreFixture.Set(panel.AddComponent<MultiplayerRoomController>(), "rosterText", rosterText);
                PlayerLoopHost.ActivateSceneObjects(panel);

                // Waits, with a limit of 60, for the roster to contain an opening parenthesis, the
                // point at which the count has been written.
                Assert.True(PlayerLoopHost.RunUntil(() => rosterText.text.Contains("("), 60));
                // Two connected peers against four seats gives "(2 / 4)".
                Assert.EndsWith("(2 / 4)", rosterText.text);
            }
            finally
            {
                SessionTests.Close(host, guest);
            }
        }

        /// <summary>
        /// Reads the title under the slot object named "Empty save N". Slots holding a save keep
        /// that object name and show the save's name in place of the default title.
        /// </summary>
        static string SlotTitle(HostNotebookView notebook, int slot) =>
            Named<Transform>(notebook, "Empty save " + slot).Find("Title").GetComponent<TMP_Text>().text;

        [Fact]
        public void HostNotebookListsRenamesAndDeletesSaves()
        {
            CoreFixture.Reset();
            // Both saves are written before the menu is built, so the notebook lists them.
            foreach (string name in new[] { "행차 1", "행차 2" })
            {
                CampaignSaveSession.BeginNew(name);
                Assert.True(CampaignSaveSession.Write(CampaignSaveSession.Current));
            }
            JourneyMenuView menu = BuildMenu();
            ButtonWith(menu, "HOST GAME").onClick.Invoke();
            HostNotebookView notebook = menu.GetComponentInChildren<HostNotebookView>();
            // The first two titles are sorted because their slot order is not fixed. The third
            // slot, still empty, shows its default title.
            Assert.Equal(new[] { "행차 1", "행차 2" }, new[] { SlotTitle(notebook, 1), SlotTitle(notebook, 2) }.OrderBy(t => t));
            Assert.Equal("SAVE 03", SlotTitle(notebook, 3));

            ButtonWith(notebook, "세이브 정리").onClick.Invoke();
            // Slot 1's title is captured before renaming so the test can check that the old name
            // is gone from the store.
            string renamed = SlotTitle(notebook, 1);
            Named<Button>(Named<Transform>(notebook, "Empty save 1"), "Rename save").onClick.Invoke();
            // The spaces around the new name must be trimmed when it is confirmed.
            Named<TMP_InputField>(notebook, "Name input").text = "  왕의 행차  ";
            ButtonWith(notebook, "확인").onClick.Invoke();
            Assert.Equal("왕의 행차", SlotTitle(notebook, 1));
            Assert.Contains(CampaignSaveStore.List(), s => s.name == "왕의 행차");
            Assert.DoesNotContain(CampaignSaveStore.List(), s => s.name == renamed);

            Named<Button>(Named<Transform>(notebook, "Empty save 1"), "Delete save").onClick.Invoke();
            // Deleting must open exactly one confirmation dialog; Single throws when there is none
            // or more than one.
            notebook.GetComponentsInChildren<ConfirmationDialog>().Single().Confirm();
            Assert.Single(CampaignSaveStore.List());
            Assert.DoesNotContain(CampaignSaveStore.List(), s => s.name == "왕의 행차");
            // With one save left, slot 2 goes back to its default title.
            Assert.Equal("SAVE 02", SlotTitle(notebook, 2));
        }

        [Fact]
        public void SettingsMenuPreviewsVolumeAndCancelRestoresIt()
        {
            CoreFixture.Reset();
            // The SettingsMenu prefab as Resources holds it: a root with the menu and the game's input actions.
            GameObject prefab = PlayerLoopHost.CreatePrefab("SettingsMenu");
            SettingsMenu component = prefab.AddComponent<SettingsMenu>();
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Input", "CallaDexControls.inputactions");
            // The control actions are read from the file beside the test binaries and set on the
            // private field before the prefab is registered under the same resource name.
            typeof(SettingsMenu).GetField("inputActions", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(component, InputActionAsset.FromJson(File.ReadAllText(file)));
            PlayerLoopHost.RegisterResource("SettingsMenu", prefab);
            // The saved volume is kept so the test can check that cancelling and discarding
            // restores it.
            float saved = GameSettings.Current.masterVolume;

            SettingsMenu.Show();
            SettingsMenu menu = SettingsMenu.Instance;
            Assert.True(menu.IsOpen);
            ButtonWith(menu, "음향").onClick.Invoke();
            Slider master = Named<Transform>(menu, "전체").GetComponentInChildren<Slider>();
            // Moving the slider changes the current settings at once and marks them unsaved. The 3
            // is the decimal precision of the comparison.
            master.value = 0.3f;
            Assert.Equal(0.3f, GameSettings.Current.masterVolume, 3);
            Assert.True(GameSettings.HasUnsavedChanges);

            // Cancel followed by the discard button must close the menu without keeping the
            // change.
            ButtonWith(menu, "취소").onClick.Invoke();
            ButtonWith(menu, "저장 안 함").onClick.Invoke();
            Assert.False(menu.IsOpen);
            Assert.Equal(saved, GameSettings.Current.masterVolume);
        }
    }
}
