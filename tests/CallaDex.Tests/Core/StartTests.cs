/*
 * Tests how the program starts from its entry scene. The first start on a fresh data folder opens
 * the tutorial with MainMenu as the state, and a second start on the same folder opens the main
 * menu. The entry refuses a runtime prefab that is saved active, and it also fails when a required
 * service reference is missing. A developer QA start attaches its home component and loads no
 * further scene.
 */
using CallaDex.Core;
using CallaDex.QA.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Program = CallaDex.Bootstrap.Program;

namespace CallaDex.Tests.Core
{
    [Collection("Engine")]
    public class StartTests
    {
        /// <summary>
        /// Registers the normal or QA scene list. For QA, the launch is frozen before the entry
        /// scene loads, so the entry sees the QA origin from its first frame.
        /// </summary>
        static RuntimeEntryPoint Boot(bool qa)
        {
            PlayerLoopHost.RegisterBuildScenes(Program.BuildScenes(qa));
            if (qa) CoreFixture.FreezeQaLaunch();
            return Program.LoadEntryScene();
        }

        static bool Loaded(string name) => SceneManager.GetSceneByName(name).isLoaded;

        [Fact]
        public void FirstStartOpensTheTutorialAndTheNextTheMainMenu()
        {
            string data = CoreFixture.Reset();
            RuntimeEntryPoint entry = Boot(false);
            // On failure the message shows the entry's error, or else the manager's initialization
            // error.
            Assert.True(PlayerLoopHost.RunUntil(() => Loaded("Tutorial"), 600), entry.Error ?? GameManager.Instance?.InitializationError);
            Assert.True(GameManager.Instance.RuntimeReady);
            Assert.Equal(GameStateType.MainMenu, GameManager.Instance.CurrentState);

            // The second start of the program, on the same data folder.
            CoreFixture.Reset(data);
            entry = Boot(false);
            Assert.True(PlayerLoopHost.RunUntil(() => Loaded("MainMenu"), 600), entry.Error ?? GameManager.Instance?.InitializationError);
            Assert.True(GameManager.Instance.RuntimeReady);
            Assert.False(Loaded("Tutorial"));
        }

        [Fact]
        public void EntryRefusesARuntimePrefabSavedActive()
        {
            CoreFixture.Reset();
            PlayerLoopHost.RegisterBuildScenes(Program.BuildScenes(false));
            // The bootstrap scene is loaded directly, so a hand-built runtime prefab can be given
            // to the entry.
            PlayerLoopHost.LoadFirstScene(Program.BootstrapScenePath);
            RuntimeComposition prefab = Program.BuildRuntimePrefab(false);
            // The prefab is made active, which the entry must refuse.
            prefab.gameObject.SetActive(true);
            RuntimeEntryPoint entry = Program.BuildEntryScene(prefab, RuntimeLaunchOrigin.Normal);
            PlayerLoopHost.RunFrames(10);
            Assert.Equal("비활성 공통 런타임 프리팹이 연결되지 않았습니다.", entry.Error);
            // No runtime composition or GameManager may survive the refused start.
            Assert.True(RuntimeComposition.Active == null);
            Assert.True(GameManager.Instance == null);
        }

        [Fact]
        public void DeveloperQaStartAttachesTheHomeAndLoadsNoScene()
        {
            CoreFixture.Reset();
            Boot(true);
            Assert.True(PlayerLoopHost.RunUntil(() => GameManager.Instance != null && GameManager.Instance.RuntimeReady, 600));
            // Extra frames give any scene load time to begin; only the entry scene remains.
            PlayerLoopHost.RunFrames(30);
            Assert.NotNull(GameManager.Instance.GetComponent<DeveloperQaHome>());
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.False(Loaded("MainMenu") || Loaded("Tutorial"));
        }

        [Fact]
        public void MissingServiceReferenceIsAnInitializationError()
        {
            CoreFixture.Reset();
            PlayerLoopHost.RegisterBuildScenes(Program.BuildScenes(false));
            PlayerLoopHost.LoadFirstScene(Program.BootstrapScenePath);
            RuntimeComposition prefab = Program.BuildRuntimePrefab(false);
            // Clears the GameManager's uiManager field on the prefab through reflection, so
            // startup finds a service reference missing.
            typeof(GameManager).GetField("uiManager", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(prefab.Manager, null);
            RuntimeEntryPoint entry = Program.BuildEntryScene(prefab, RuntimeLaunchOrigin.Normal);
            PlayerLoopHost.RunFrames(10);
            Assert.NotNull(entry.Error);
            Assert.True(GameManager.Instance == null);
        }
    }
}
