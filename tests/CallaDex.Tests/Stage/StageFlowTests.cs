/*
 * Builds stage scenes by hand and drives StageManager through its states. Once both players are
 * ready, a countdown moves the stage into InProgress, and the king's carriage then follows road
 * laid north from (5, 0). If the carriage reaches the goal the stage clears and maintenance
 * follows. If it stops at the end of the road the stage fails and every player is executed. Other
 * tests cover a death still queued when the king arrives, the danger warning restarting when its
 * sound player is re-enabled, and how carriage speed scales with player count.
 */
using CallaDex.Core;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    [Collection("Engine")]
    public class StageFlowTests
    {
        /// <summary>A stage scene's root, left inactive: the session, the king and the stage manager that reads them.</summary>
        internal static StageManager StageRoot(out PlayerSessionManager session, out KingManager king)
        {
            var root = new GameObject("Stage");
            // The root stays inactive so the manager's references are set before it enables.
            // Callers activate it after adding what they need.
            root.SetActive(false);
            session = root.AddComponent<PlayerSessionManager>();
            king = root.AddComponent<KingManager>();
            var stage = root.AddComponent<StageManager>();
            CoreFixture.Set(stage, "playerSessionManager", session);
            CoreFixture.Set(stage, "kingManager", king);
            return stage;
        }

        /// <summary>
        /// A stage scene as it is placed: session, king, stage manager, an open map whose goal is
        /// the given cell, and the king's carriage on cell (5,0) facing north with its road reader.
        /// </summary>
        sealed class StageScene
        {
            /// <summary>
            /// Root holds the session, king, stage manager, road manager and obstruction map, while
            /// the carriage is a separate object.
            /// </summary>
            public GameObject Root, Carriage;
            public PlayerSessionManager Session;
            public StageManager Stage;
            public RoadManager Roads;
            public KingCarriageMover Mover;

            public StageScene(Vector2Int goal)
            {
                Stage = StageRoot(out Session, out _);
                Root = Stage.gameObject;
                Roads = Root.AddComponent<RoadManager>();
                var layout = ScriptableObject.CreateInstance<StageLayoutData>();
                // A 12 × 12 map with no cells in either list, and the goal that the test passes
                // in.
                layout.Fill(1, new Vector2Int(12, 12), goal, new Vector2Int[0], new Vector2Int[0]);
                Root.AddComponent<StageObstructionMap>().ConfigureRuntime(layout, null);
                CoreFixture.Set(Stage, "roadManager", Roads);
                Carriage = new GameObject("KingCarriage");
                Carriage.SetActive(false);
                // The carriage starts on (5, 0), and its path provider follows the road laid north
                // of it.
                Carriage.transform.position = RoadGrid.CellToWorld(new Vector2Int(5, 0));
                Carriage.AddComponent<RoadKingPathProvider>();
                Mover = Carriage.AddComponent<KingCarriageMover>();
                // Root and carriage are activated only after all wiring is done, root first.
                PlayerLoopHost.ActivateSceneObjects(Root);
                PlayerLoopHost.ActivateSceneObjects(Carriage);
                Session.AddPlayer(new PlayerInfo { PlayerId = 1, DisplayName = "A" });
                // There are two players, so the stage waits for both to be ready.
                Session.AddPlayer(new PlayerInfo { PlayerId = 2, DisplayName = "B" });
            }

            public void LayNorth(int fromRow, int toRow)
            {
                // Rows are inclusive: LayNorth(1, 4) lays four straight tiles on (5, 1) through
                // (5, 4), asserting that each install succeeds.
                for (int row = fromRow; row <= toRow; row++)
                    Assert.True(Roads.TryInstallTile(new Vector2Int(5, row), new RoadTilePiece(RoadTileShape.Straight, 0)));
            }

            public void Destroy()
            {
                Object.DestroyImmediate(Carriage);
                Object.DestroyImmediate(Root);
            }
        }

        [Fact]
        public void StageStartsWhenAllPlayersAreReadyClearsWhenTheCarriageReachesTheGoalAndEntersMaintenance()
        {
            CoreFixture.Reset();
            GameManager manager = CoreFixture.Start();
            var scene = new StageScene(new Vector2Int(5, 4));
            try
            {
                var stage = scene.Stage;
                Assert.Equal(StageStateType.Prepare, stage.CurrentState);
                scene.Session.SetReady(1, true);
                PlayerLoopHost.RunFrames(5);
                // With one of two players ready, the stage stays in Prepare and no countdown runs.
                Assert.Equal(StageStateType.Prepare, stage.CurrentState);
                Assert.Equal(0f, stage.CountdownRemaining);

                scene.Session.SetReady(2, true);
                Assert.True(stage.CountdownRemaining > 0f);
                // The frame budget is StartCountdownSeconds × 60 plus 120 spare frames.
                Assert.True(PlayerLoopHost.RunUntil(() => stage.CurrentState == StageStateType.InProgress,
                    (int)(stage.StartCountdownSeconds * 60) + 120));

                // The road is laid in play: the countdown's reset clears whatever lay before it.
                scene.LayNorth(1, 4);
                // The carriage runs over rows 1 to 4 and stops on the goal (5, 4), which clears
                // the stage.
                Assert.True(PlayerLoopHost.RunUntil(() => stage.CurrentState != StageStateType.InProgress, 600));
                Assert.Equal(StageStateType.Clear, stage.CurrentState);
                Assert.True(scene.Mover.HasArrived);
                Assert.Equal(new Vector2Int(5, 4), RoadGrid.WorldToCell(scene.Carriage.transform.position));
                // Clearing sets the maintenance wait, after which the maintenance scene loads
                // additively.
                Assert.True(manager.AwaitingMaintenanceDeparture);
                Assert.True(PlayerLoopHost.RunUntil(() => manager.SceneFlow.CurrentAdditiveScene == SceneId.Maintenance, 600));
            }
            finally
            {
                scene.Destroy();
            }
        }

        [Fact]
        public void CarriageStoppedAtTheEndOfTheRoadExecutesEveryoneAndFailsTheStage()
        {
            CoreFixture.Reset();
            // The goal on row 8 lies past a road that will end on row 2.
            var scene = new StageScene(new Vector2Int(5, 8));
            try
            {
                // With no countdown, the second SetReady moves the stage straight to InProgress.
                CoreFixture.Set(scene.Stage, "startCountdownSeconds", 0f);
                scene.Session.SetReady(1, true);
                scene.Session.SetReady(2, true);
                Assert.Equal(StageStateType.InProgress, scene.Stage.CurrentState);

                scene.LayNorth(1, 2);
                // The carriage stops on (5, 2) with no road ahead. Within 1200 frames that blocks
                // it, fails the stage and executes both players.
                Assert.True(PlayerLoopHost.RunUntil(() => scene.Stage.CurrentState != StageStateType.InProgress, 60 * 20));
                Assert.Equal(StageStateType.Failed, scene.Stage.CurrentState);
                Assert.True(scene.Mover.IsBlocked);
                Assert.Equal(new Vector2Int(5, 2), RoadGrid.WorldToCell(scene.Carriage.transform.position));
                Assert.All(scene.Session.Players, p => Assert.Equal(PlayerLifeState.Executed, p.LifeState));
            }
            finally
            {
                scene.Destroy();
            }
        }

        [Fact]
        public void ADeathSettledAtTheClearBoundaryFailsTheStageAndEntersNoMaintenance()
        {
            CoreFixture.Reset();
            GameManager manager = CoreFixture.Start();
            var stage = StageRoot(out _, out var king);
            var root = stage.gameObject;
            // The death flow executes seats in the runtime's session.
            var session = manager.PlayerSession;
            // The stage reads the runtime's session instead of the root's own, because the death
            // flow executes seats in that session.
            CoreFixture.Set(stage, "playerSessionManager", session);
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            var player = new GameObject("Player");
            // The player sits under the stage root and carries the look and execution state that
            // the death flow uses.
            player.transform.SetParent(root.transform, false);
            player.AddComponent<CallaDex.Player.PlayerLook>();
            player.AddComponent<CallaDex.Player.PlayerExecutionState>();
            PlayerLoopHost.ActivateSceneObjects(root);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
                session.SetReady(0, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);

                // The solo player's death is still queued when the king arrives.
                CallaDex.Combat.CombatDeathFlow.Queue(1, CallaDex.Combat.CombatDeathCause.Combat);
                // The king arrives while the death is still unsettled, which fails the stage, so
                // no maintenance wait is set.
                king.NotifyArrivedAtDestination();
                Assert.Equal(StageStateType.Failed, stage.CurrentState);
                Assert.False(manager.AwaitingMaintenanceDeparture);
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void TheKingsDangerWarningSoundsAgainWhenItsPlayerIsEnabledAgain()
        {
            CoreFixture.Reset();
            var root = new GameObject("King");
            root.SetActive(false);
            var king = root.AddComponent<KingManager>();
            var sounds = root.AddComponent<KingMoodSoundPlayer>();
            // A sound definition is assigned so the danger warning has a sound to play.
            CoreFixture.Set(sounds, "dangerSound", ScriptableObject.CreateInstance<CallaDex.Core.Audio.SoundDefinition>());
            PlayerLoopHost.ActivateSceneObjects(root);
            try
            {
                // Dropping the mood by 90% of its maximum puts the king in danger, which starts an
                // interval emitter under the root.
                king.ApplyMoodDelta(-0.9f * king.MaxMood);
                var warning = root.GetComponentInChildren<CallaDex.Core.Audio.IntervalSoundEmitter>();
                Assert.True(warning.IsRunning);

                sounds.enabled = false;
                Assert.False(warning.IsRunning);
                sounds.enabled = true;
                // Disabling the sound player stops the emitter, and enabling it starts the emitter
                // again.
                Assert.True(warning.IsRunning);
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void CarriageGetsTheBonusForEachPlayerPastTheSecond()
        {
            // A fresh config carries its default values.
            var config = ScriptableObject.CreateInstance<KingConfig>();
            float two = config.GetMoveSpeedFor(2, 1);
            Assert.Equal(config.MoveSpeed, two, 5);
            Assert.Equal(config.SoloMoveSpeed, config.GetMoveSpeedFor(1, 1), 5);
            Assert.Equal(two * (1f + config.SpeedBonusPerExtraPlayer), config.GetMoveSpeedFor(3, 1), 5);
            // Two players move at MoveSpeed and one player at SoloMoveSpeed. Each player past the
            // second adds one bonus step to the two-player speed, so with a bonus of 0.1, three
            // players move at 1.1 times that speed and four at 1.2 times. Values are compared to
            // five decimal places.
            Assert.Equal(two * (1f + 2f * config.SpeedBonusPerExtraPlayer), config.GetMoveSpeedFor(4, 1), 5);
        }
    }
}
