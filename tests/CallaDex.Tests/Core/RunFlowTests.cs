/*
 * Follows a run from a played stage onward. Entering maintenance after a stage loads the
 * intermission sandbox, unloads the stage, and saves the campaign with one more cleared stage.
 * Gameplay stays the state while it waits for departure. If the maintenance scene cannot load, no
 * departure wait is left. Clearing the last stage goes to Result instead. A stage scene missing
 * from the build fails while the loading view is shown, and the flow then returns to the main
 * menu.
 */
using System.Collections.Generic;
using System.Linq;
using CallaDex.Core;
using CallaDex.Stage;
using CallaDex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Program = CallaDex.Bootstrap.Program;

namespace CallaDex.Tests.Core
{
    [Collection("Engine")]
    public class RunFlowTests
    {
        /// <summary>The crew enters Gameplay and the stage scene loads; its StageContext registers as the scene object does.</summary>
        static GameManager PlayStage(StageDefinition stage, string[] buildScenes = null)
        {
            // Starts the runtime, opens a new campaign session, enters Gameplay and loads the
            // stage scene, waiting up to 600 frames for the flow to settle on it.
            GameManager manager = CoreFixture.Start(buildScenes);
            CampaignSaveSession.BeginNew("행차 1");
            manager.RequestState(GameStateType.Gameplay);
            Assert.True(manager.SceneFlow.LoadScene(stage.SceneId));
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, stage.SceneId), 600));
            // The StageContext is created by hand, and the check below confirms that the manager
            // took it as ActiveStage inside the loaded stage scene.
            new GameObject("StageContext").AddComponent<StageContext>();
            Assert.Equal(stage.SceneName, manager.ActiveStage.gameObject.scene.name);
            return manager;
        }

        [Fact]
        public void ClearingAStageLoadsMaintenanceAndSavesTheCampaign()
        {
            CoreFixture.Reset();
            StageDefinition first = StageDefinitionRegistry.LoadDefault().ActiveStages[0];
            GameManager manager = PlayStage(first);

            // Maintenance follows a cleared stage; the wait settles on the maintenance scene.
            manager.EnterMaintenance();
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Maintenance), 600));
            Assert.True(SceneManager.GetSceneByName("IntermissionSandbox").isLoaded);
            Assert.False(SceneManager.GetSceneByName(first.SceneName).isLoaded);
            // The state stays Gameplay while the manager waits for the crew to depart maintenance.
            Assert.True(manager.AwaitingMaintenanceDeparture);
            Assert.Equal(GameStateType.Gameplay, manager.CurrentState);
            CampaignSaveData saved = Assert.Single(CampaignSaveStore.List());
            Assert.Equal(CampaignSaveSession.Current.id, saved.id);
            // The first stage cleared raises the saved cleared count from 0 to 1, and departure is
            // not yet recorded.
            Assert.Equal(1, saved.clearedStage);
            Assert.False(saved.departed);
        }

        [Fact]
        public void AMaintenanceLoadThatFailsAfterAClearedStageLeavesNoMaintenanceWait()
        {
            CoreFixture.Reset();
            StageDefinition first = StageDefinitionRegistry.LoadDefault().ActiveStages[0];
            // The sandbox scene is left out of the build, so loading maintenance is sure to fail.
            string[] scenes = Program.BuildScenes(false).Where(path => !path.EndsWith("/IntermissionSandbox.unity")).ToArray();
            GameManager manager = PlayStage(first, scenes);
            bool failed = false;
            // |= keeps the flag true once a maintenance failure has been seen, even if later
            // failures name other scenes.
            manager.SceneFlow.OnSceneLoadFailed += (scene, reason) => failed |= scene == SceneId.Maintenance;

            manager.EnterMaintenance();
            Assert.True(PlayerLoopHost.RunUntil(() => failed, 600));
            // The failed load must not leave the manager waiting for a departure it can never get.
            Assert.False(manager.AwaitingMaintenanceDeparture);
        }

        [Fact]
        public void ClearingTheLastStageEndsTheCampaignAtResult()
        {
            CoreFixture.Reset();
            IReadOnlyList<StageDefinition> stages = StageDefinitionRegistry.LoadDefault().ActiveStages;
            GameManager manager = PlayStage(stages[stages.Count - 1]);
            // The stage index counts from one, so the last of N stages reports N.
            Assert.Equal(stages.Count, manager.CurrentStageIndex);

            // Clearing the last stage goes to Result, and the sandbox is never loaded.
            manager.EnterMaintenance();
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Result), 600));
            Assert.Equal(GameStateType.Result, manager.CurrentState);
            Assert.False(SceneManager.GetSceneByName("IntermissionSandbox").isLoaded);
        }

        [Fact]
        public void AStageMissingFromTheBuildFailsUnderTheLoadingViewAndReturnsToTheMenu()
        {
            CoreFixture.Reset();
            StageDefinition first = StageDefinitionRegistry.LoadDefault().ActiveStages[0];
            // Only the first stage's scene is left out of the build, so every other scene still
            // loads.
            string[] scenes = Program.BuildScenes(false).Where(path => !path.EndsWith("/" + first.SceneName + ".unity")).ToArray();
            GameManager manager = CoreFixture.Start(scenes);
            // The loading view is an object of the entry scene, which stays loaded.
            var overlay = new GameObject("SceneLoadingOverlay").AddComponent<SceneLoadingOverlay>();
            // Moved into scene 0, the entry scene, so the overlay survives the load and the fall
            // back to the main menu.
            SceneManager.MoveGameObjectToScene(overlay.gameObject, SceneManager.GetSceneAt(0));
            // The view must first go hidden after startup, so the later check shows that the
            // failed load showed it again.
            Assert.True(PlayerLoopHost.RunUntil(() => !overlay.IsVisible, 600));

            string failure = null;
            bool shownAtFailure = false;
            // Visibility is captured at the moment of failure, to prove the failure happened under
            // the loading view.
            manager.SceneFlow.OnSceneLoadFailed += (scene, reason) => { failure = reason; shownAtFailure = overlay.IsVisible; };
            manager.RequestState(GameStateType.Gameplay);
            Assert.True(manager.SceneFlow.LoadScene(first.SceneId));
            // The view appears as soon as the load is requested, before any frame runs.
            Assert.True(overlay.IsVisible);
            Assert.True(PlayerLoopHost.RunUntil(() => failure != null, 600));
            Assert.Contains("빌드에 없습니다", failure);
            Assert.True(shownAtFailure);

            // After the failure the flow settles on the main menu with the view hidden, and the
            // state is MainMenu.
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.MainMenu) && !overlay.IsVisible, 600));
            Assert.Equal(GameStateType.MainMenu, manager.CurrentState);
        }
    }
}
