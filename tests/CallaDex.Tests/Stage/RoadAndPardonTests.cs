/*
 * Three groups of checks. On the stage 2 layout, road placement refuses a closed river cell
 * without spending a carried tile, and lays a tile on the cell beside it. A campaign run's
 * authority answers a pardon request for a living player with a NotDead result. The pure pardon
 * rules need ten seconds on the ground and a survivor.
 */
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;
using Envelope = CallaDex.Network.Proto.Envelope;
using PardonResult = CallaDex.Network.Proto.PardonResult;
using RunMode = CallaDex.Network.Proto.RunMode;

namespace CallaDex.Tests.Stage
{
    [Collection("Engine")]
    public class RoadPlacementTests
    {
        [Fact]
        public void RoadIsRefusedOnAClosedRiverCellAndLaidBesideIt()
        {
            CoreFixture.Reset();
            var world = new GameObject("World");
            var player = new GameObject("Player");
            try
            {
                var map = world.AddComponent<StageObstructionMap>();
                var roads = world.AddComponent<RoadManager>();
                world.AddComponent<RoadPlacementValidator>();
                map.ConfigureRuntime(StageLayoutData.CreateFromSource(2, Resources.Load<TextAsset>("StageData/stage2-layout")), null);

                var carry = player.AddComponent<PlayerRoadTileCarry>();
                carry.AddRoadTile(2);
                var installer = player.AddComponent<RoadInstaller>();
                CoreFixture.Set(installer, "roadManager", roads);
                CoreFixture.Set(installer, "validator", world.GetComponent<RoadPlacementValidator>());
                // The player stands on (10, 24), directly beside the closed river cell (10, 25).
                player.transform.position = RoadGrid.CellToWorld(new Vector2Int(10, 24), 0f);
                var straight = new RoadTilePiece(RoadTileShape.Straight, 0);

                Assert.True(map.IsRiverClosed(new Vector2Int(10, 25)));
                Assert.False(installer.TryInstall(new Vector2Int(10, 25), straight));
                Assert.Equal(RoadPlacementBlockReason.Obstructed, installer.LastBlockReason);
                Assert.False(roads.TryGetPiece(new Vector2Int(10, 25), out _));
                // The refused attempt leaves no piece on the cell and both carried tiles in hand.
                Assert.Equal(2, carry.Count);

                Assert.True(installer.TryInstall(new Vector2Int(10, 24), straight));
                Assert.True(roads.TryGetPiece(new Vector2Int(10, 24), out _));
                // The accepted install spends exactly one tile.
                Assert.Equal(1, carry.Count);
            }
            finally
            {
                Object.DestroyImmediate(player);
                Object.DestroyImmediate(world);
            }
        }
    }

    [Collection("Engine")]
    public class PardonServiceTests
    {
        [Fact]
        public void AuthorityRefusesAPardonForAPlayerWhoIsNotDead()
        {
            CoreFixture.Reset();
            // Runs the AfterSceneLoad startup phase before AdvanceLink is used.
            PlayerLoopHost.RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);
            IAdvanceLink link = AdvanceLink.Current;
            var stage = StageFlowTests.StageRoot(out var session, out _);
            var root = stage.gameObject;
            // A zero countdown makes SetReady start the stage at once, as the InProgress check
            // below shows.
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            PlayerLoopHost.ActivateSceneObjects(root);
            PardonResult result = null;
            // Keeps only PardonResult envelopes and ignores any other message the link delivers.
            void Capture(Envelope envelope)
            {
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.PardonResult) result = envelope.PardonResult;
            }
            link.Received += Capture;
            try
            {
                link.Authority.BeginRun(RunMode.Campaign, false, 42UL);
                session.AddPlayer(new PlayerInfo { PlayerId = 1, DisplayName = "A" });
                session.SetReady(1, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);
                PlayerLoopHost.RunFrames(2);

                uint request = PardonService.RequestPardon();
                // The request and its answer pass through the link, so frames run before the
                // result is read.
                PlayerLoopHost.RunFrames(2);

                Assert.NotEqual(0u, request);
                Assert.NotNull(result);
                // The answer is matched to the request by its id.
                Assert.Equal(request, result.RequestId);
                Assert.Equal(CallaDex.Network.Proto.PardonReject.NotDead, result.Reason);
            }
            finally
            {
                // Unsubscribing first keeps envelopes from later runs away from this handler.
                link.Received -= Capture;
                link.Authority.EndRun();
                Object.DestroyImmediate(root);
            }
        }
    }

    public class PardonRuleTests
    {
        static PardonClock Waited(double seconds)
        {
            // Ticks the clock on the ground at time 0 and again at the given time, so the ground
            // wait equals seconds.
            var clock = new PardonClock();
            clock.Tick(0d, PardonBody.Ground);
            clock.Tick(seconds, PardonBody.Ground);
            return clock;
        }

        [Fact]
        public void PardonWaitsTenSecondsOnTheGroundAndNeedsASurvivor()
        {
            // 9.5 seconds is short of the wait. At 10 seconds the result is NoSurvivor when the
            // last argument is 0, and null, meaning no reject, when it is 1.
            Assert.Equal(PardonReject.Waiting, PardonRules.Check(Waited(9.5d), PardonBody.Ground, 2, 1));
            Assert.Equal(PardonReject.NoSurvivor, PardonRules.Check(Waited(10d), PardonBody.Ground, 2, 0));
            Assert.Null(PardonRules.Check(Waited(10d), PardonBody.Ground, 2, 1));
        }
    }
}
