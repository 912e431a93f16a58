using System.Linq;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using CallaDex.UI;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Enemy
{
    [Collection("Engine")]
    public class EnemySpawnServiceTests
    {
        /// <summary>A run seed whose stage-3 stream makes the first round succeed and draw a role roll in [from, to).</summary>
        static ulong SeedFor(uint from, uint to)
        {
            for (ulong seed = 1; ; seed++)
            {
                var random = new EnemySpawnRandom(seed, 3);
                if (random.Draw(EnemySpawnRandomStream.Success, 10000u) >= 5000u) continue;
                uint role = random.Draw(EnemySpawnRandomStream.Role, 10000u);
                if (role >= from && role < to) return seed;
            }
        }

        /// <summary>
        /// A stage-3 scene on an open 30×30 map: the king's carriage at cell (15,2), one player at (15,4)
        /// looking south, a tribute (a catalogued loot item) on the ground at (15,9), and a run on
        /// stage 3 begun with the given seed.
        /// </summary>
        static (StageManager Stage, Item Loot, GameObject Carriage) StageThree(ulong seed)
        {
            CoreFixture.Reset();
            var loot = ScriptableObject.CreateInstance<ItemDefinition>();
            JsonUtility.FromJsonOverwrite("{\"category\":3,\"displayName\":\"Crown\"}", loot);
            var catalog = ScriptableObject.CreateInstance<ItemCatalog>();
            CoreFixture.Set(catalog, "definitions", new[] { loot });

            var stage = Stage.StageFlowTests.StageRoot(out var session, out _);
            var root = stage.gameObject;
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            CoreFixture.Set(root.AddComponent<ItemSpawner>(), "catalog", catalog);
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            layout.Fill(3, new Vector2Int(30, 30), new Vector2Int(-1, -1), new Vector2Int[0], new Vector2Int[0]);
            root.AddComponent<StageObstructionMap>().ConfigureRuntime(layout, null);

            var carriage = new GameObject("KingCarriage");
            carriage.SetActive(false);
            carriage.transform.position = RoadGrid.CellToWorld(new Vector2Int(15, 2));
            carriage.AddComponent<KingCarriage>();
            var player = new GameObject("Player");
            player.SetActive(false);
            player.transform.position = RoadGrid.CellToWorld(new Vector2Int(15, 4));
            player.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            player.AddComponent<PlayerExecutionState>();
            player.AddComponent<PlayerLook>();
            var tribute = new GameObject("Tribute");
            tribute.SetActive(false);
            tribute.transform.position = RoadGrid.CellToWorld(new Vector2Int(15, 9));
            var item = tribute.AddComponent<Item>();
            item.Configure(loot, 1);
            tribute.AddComponent<ItemPickup>();
            PlayerLoopHost.ActivateSceneObjects(root, carriage, player, tribute);
            PlayerLoopHost.RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);

            var authority = AdvanceLink.Current.Authority;
            authority.BeginRun(RunMode.Campaign, false, seed);
            authority.BeginAttempt(3);
            session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
            session.SetReady(0, true);
            Assert.Equal(StageStateType.InProgress, stage.CurrentState);
            return (stage, item, carriage);
        }

        [Fact]
        public void AThiefSpawnsOnStageThreeWalksToTheGroundTributeAndStealsItWithNoticesOnTheHud()
        {
            var scene = StageThree(SeedFor(5000u, 8000u));
            try
            {
                var service = EnemySpawnService.Instance;
                var hud = Object.FindAnyObjectByType<EnemyNoticeHud>();
                Assert.True(PlayerLoopHost.RunUntil(() => service.Bandits.Count > 0, 60 * 40));
                var thief = service.Bandits.Single();
                Assert.Equal(EnemyRole.Thief, thief.Role);
                float start = Vector2.Distance(thief.Position, new Vector2(31f, 19f));
                Assert.True(start > 8f);

                Assert.True(PlayerLoopHost.RunUntil(() => thief.Theft.HasStolen, 60 * 15));
                Assert.Equal(3, thief.Theft.Stolen.Category);
                Assert.True(Vector2.Distance(thief.Position, new Vector2(31f, 19f)) <= EnemyTheft.Range);
                // The tribute left the ground with the thief.
                Assert.True(scene.Loot == null || !scene.Loot.isActiveAndEnabled);
                PlayerLoopHost.RunFrames(2);
                var texts = hud.State.Notices.Select(n => n.Text).ToList();
                Assert.Contains(texts, t => t.StartsWith("도적 1마리 출현"));
                Assert.Contains("도적 절도 · Crown 1개", texts);
            }
            finally
            {
                AdvanceLink.Current.Authority.EndRun();
            }
        }

        [Fact]
        public void ABomberSpawnsWalksToTheKingAndBlowsUpOnTheAuthority()
        {
            var scene = StageThree(SeedFor(8000u, 10000u));
            var blasts = new System.Collections.Generic.List<BombExploded>();
            void Received(Envelope message) { if (message.BombExploded != null) blasts.Add(message.BombExploded); }
            AdvanceLink.Current.Received += Received;
            try
            {
                var service = EnemySpawnService.Instance;
                var hud = Object.FindAnyObjectByType<EnemyNoticeHud>();
                Assert.True(PlayerLoopHost.RunUntil(() => service.Bandits.Count > 0, 60 * 40));
                var bomber = service.Bandits.Single();
                Assert.Equal(EnemyRole.Bomber, bomber.Role);

                Assert.True(PlayerLoopHost.RunUntil(() => blasts.Count > 0, 60 * 20));
                var blast = blasts.Single();
                Assert.Equal(bomber.InstanceId, blast.BomberInstanceId);
                Assert.True(blast.KingHit);
                Assert.True(Vector2.Distance(new Vector2(blast.X, blast.Z), new Vector2(31f, 5f)) < 8f);
                Assert.Empty(service.Bandits);
                PlayerLoopHost.RunFrames(2);
                Assert.Contains("자폭병이 폭발했습니다!", hud.State.Notices.Select(n => n.Text));
            }
            finally
            {
                AdvanceLink.Current.Received -= Received;
                AdvanceLink.Current.Authority.EndRun();
            }
        }
    }
}
