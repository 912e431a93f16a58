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
        static (StageManager Stage, Item Loot) StageThree(ulong seed)
        {
            CoreFixture.Reset();
            var loot = ScriptableObject.CreateInstance<ItemDefinition>();
            JsonUtility.FromJsonOverwrite("{\"category\":3,\"displayName\":\"Crown\"}", loot);
            var catalog = ScriptableObject.CreateInstance<ItemCatalog>();
            CoreFixture.Set(catalog, "definitions", new[] { loot });
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            layout.Fill(3, new Vector2Int(30, 30), new Vector2Int(-1, -1), new Vector2Int[0], new Vector2Int[0]);

            Item item = null;
            var stage = Scene(layout, seed, new Vector2Int(15, 2), new Vector2Int(15, 4), 180f, 1, root =>
            {
                CoreFixture.Set(root.AddComponent<ItemSpawner>(), "catalog", catalog);
                var tribute = new GameObject("Tribute");
                tribute.SetActive(false);
                tribute.transform.position = RoadGrid.CellToWorld(new Vector2Int(15, 9));
                item = tribute.AddComponent<Item>();
                item.Configure(loot, 1);
                tribute.AddComponent<ItemPickup>();
                return tribute;
            });
            return (stage, item);
        }

        /// <summary>
        /// A stage scene on the given map: the king's carriage at <paramref name="king"/>, the local
        /// player at <paramref name="player"/> looking along <paramref name="yaw"/>, what
        /// <paramref name="furnish"/> adds, and a run on the map's stage begun with the given seed and
        /// <paramref name="humans"/> players, all ready.
        /// </summary>
        static StageManager Scene(StageLayoutData layout, ulong seed, Vector2Int king, Vector2Int player, float yaw,
            int humans, System.Func<GameObject, GameObject> furnish = null)
        {
            var stage = Stage.StageFlowTests.StageRoot(out var session, out _);
            var root = stage.gameObject;
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            root.AddComponent<StageObstructionMap>().ConfigureRuntime(layout, null);

            var carriage = new GameObject("KingCarriage");
            carriage.SetActive(false);
            carriage.transform.position = RoadGrid.CellToWorld(king);
            carriage.AddComponent<KingCarriage>();
            var body = new GameObject("Player");
            body.SetActive(false);
            body.transform.position = RoadGrid.CellToWorld(player);
            body.transform.eulerAngles = new Vector3(0f, yaw, 0f);
            body.AddComponent<PlayerExecutionState>();
            body.AddComponent<PlayerLook>();
            var extra = furnish?.Invoke(root);
            PlayerLoopHost.ActivateSceneObjects(extra == null ? new[] { root, carriage, body } : new[] { root, carriage, body, extra });
            PlayerLoopHost.RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);

            var authority = AdvanceLink.Current.Authority;
            authority.BeginRun(RunMode.Campaign, false, seed);
            authority.BeginAttempt((uint)layout.StageNumber);
            for (int id = 0; id < humans; id++)
                session.AddPlayer(new PlayerInfo { PlayerId = id, DisplayName = "P" + id });
            for (int id = 0; id < humans; id++)
                session.SetReady(id, true);
            Assert.Equal(StageStateType.InProgress, stage.CurrentState);
            return stage;
        }

        [Fact]
        public void ABookedBanditAppearsOnTheShippedStageFiveMap()
        {
            // Stage 5 as shipped, two players, the king's carriage and a player on their spawn cells.
            CoreFixture.Reset();
            var layout = StageLayoutData.CreateFromSource(5, Resources.Load<TextAsset>("StageData/stage5-layout"));
            Scene(layout, 1UL, new Vector2Int(10, 8), new Vector2Int(8, 3), 0f, 2);
            try
            {
                // A round is drawn every 30 s and the third in a row at the latest books bandits,
                // which appear 5 s after their warning.
                var service = EnemySpawnService.Instance;
                Assert.True(PlayerLoopHost.RunUntil(() => service.Bandits.Count > 0, 60 * 100));
            }
            finally
            {
                AdvanceLink.Current.Authority.EndRun();
            }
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

                // The site may lie up to 40 m from the king; the bomber walks 1.5 m/s.
                Assert.True(PlayerLoopHost.RunUntil(() => blasts.Count > 0, 60 * 30));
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
