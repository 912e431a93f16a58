/*
 * Tests the enemy theft rules. EnemyTheft.Select ranks candidates by category priority before
 * distance. An EnemyTheft keeps or restarts its completion time depending on whether a re-set
 * target sits at the same spot. SceneEnemyTheftWorld offers one cart candidate per crafting cart.
 * Candidates are plain values built by Loose, so the first two tests need no scene; the third
 * builds a stage map, an item catalog and two craft carts, then reads the offers back from the
 * active scene.
 */
using System.Linq;
using CallaDex.Cart;
using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CallaDex.Tests.Enemy
{
    [Collection("Engine")]
    public class EnemyTheftTests
    {
        /// <summary>
        /// Builds a candidate with the given ground id at (x, 0). The holding repeats the id as its
        /// InstanceId and sets Resource to -1; ItemIndex stays -1 unless the caller passes one.
        /// </summary>
        private static EnemyTheftCandidate Loose(ulong id, ItemCategory category, int amount, float x, int itemIndex = -1)
            => new EnemyTheftCandidate(id, new Vector2(x, 0f),
                new Holding { InstanceId = id, Category = (int)category, Amount = amount, ItemIndex = itemIndex, Resource = -1 });

        [Fact]
        public void AThiefPicksTheHighestPriorityStealableOverNearerOnes()
        {
            var resource = Loose(1, ItemCategory.Resource, 1, 1f);
            var tiles = Loose(2, ItemCategory.RoadTile, 3, 2f);
            var chest = new EnemyTheftCandidate(3, new Vector2(3f, 0f),
                new Holding { InstanceId = 3, Category = (int)ItemCategory.Acorn, Amount = 5, Resource = -1 }, EnemyTheftSource.Chest, 9);
            var loot = Loose(4, ItemCategory.Loot, 1, 9f, itemIndex: 2);
            var all = new[] { resource, tiles, chest, loot };

            // The second argument maps a position to a distance, or to null when the position is
            // unreachable. Here the distance is the x coordinate, so loot at 9 is the farthest
            // candidate yet still wins on priority.
            var picked = EnemyTheft.Select(all, p => p.x);
            Assert.Equal(4ul, picked.Value.GroundId);

            // An unreachable single item falls back to the road-tile stack, then to the chest.
            Assert.Equal(2ul, EnemyTheft.Select(all, p => p.x > 5f ? null : p.x).Value.GroundId);
            // With loot and road tiles absent, the chest at 3 beats the resource at 1, though the
            // resource is nearer.
            Assert.Equal(3ul, EnemyTheft.Select(new[] { resource, chest }, p => p.x).Value.GroundId);
            // A lone resource yields no pick at all, so it ranks below every stealable category
            // used here.
            Assert.Null(EnemyTheft.Select(new[] { resource }, p => p.x));
        }

        [Fact]
        public void ReTargetingTheSameSpotKeepsTheTheftTimerAndAnotherSpotRestartsIt()
        {
            var theft = new EnemyTheft();
            var target = Loose(4, ItemCategory.Loot, 1, 0f, itemIndex: 2);
            theft.SetTarget(target);
            // Prepare at time 10, standing at the target's own spot, returns true and sets
            // CompleteAt one second later, at 11.
            Assert.True(theft.Prepare(10.0, Vector2.zero, true));
            Assert.Equal(11.0, theft.CompleteAt);

            // A fresh candidate with the same id and position counts as the same spot, so the
            // timer is kept.
            theft.SetTarget(Loose(4, ItemCategory.Loot, 1, 0f, itemIndex: 2));
            Assert.Equal(11.0, theft.CompleteAt);

            // Moving the position by 0.5 makes it another spot, so the pending completion is
            // cleared.
            theft.SetTarget(Loose(4, ItemCategory.Loot, 1, 0.5f, itemIndex: 2));
            Assert.Null(theft.CompleteAt);
        }

        [Fact]
        public void EachCoupledCraftCartIsOfferedWithItsOwnOutput()
        {
            PlayerLoopHost.Reset();
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            layout.Fill(40, new Vector2Int(5, 5), new Vector2Int(-1, -1), new Vector2Int[0], new Vector2Int[0]);
            var map = new GameObject("Map").AddComponent<StageObstructionMap>();
            map.ConfigureRuntime(layout, null);
            var catalog = ScriptableObject.CreateInstance<ItemCatalog>();
            CoreFixture.Set(catalog, "definitions", new[] { Cart.ProductionCartTests.Item(ItemCategory.RoadTile) });
            CoreFixture.Set(new GameObject("Spawner").AddComponent<ItemSpawner>(), "catalog", catalog);
            var engine = new GameObject("Engine").transform;
            void Craft(float x, int output)
            {
                var recipe = ScriptableObject.CreateInstance<CartRecipe>();
                JsonUtility.FromJsonOverwrite("{\"resourceInputs\":[{\"resourceType\":0,\"amount\":1}],\"storageCapacity\":3,\"outputAmount\":1,\"processDuration\":2}", recipe);
                CoreFixture.Set(recipe, "outputDefinition", catalog.ByCategory(ItemCategory.RoadTile));
                var body = new GameObject("CraftCart");
                // The cart body stays inactive while its private fields are set.
                // ActivateSceneObjects then wakes it with the recipe, role and follower already in
                // place.
                body.SetActive(false);
                body.transform.position = new Vector3(x, 0f, 0f);
                var cart = body.AddComponent<TrainCart>();
                CoreFixture.Set(cart, "recipe", recipe);
                CoreFixture.Set(cart, "role", CartRole.Craft);
                CoreFixture.Set(body.AddComponent<CartTrainFollower>(), "front", engine);
                PlayerLoopHost.ActivateSceneObjects(body);
                cart.Inventory.AddOutput(output);
            }
            // Two carts at x 2 and x 6 hold 3 and 1 crafted outputs. The recipe's storageCapacity
            // is 3, so the first cart is full.
            Craft(2f, 3);
            Craft(6f, 1);

            var world = new SceneEnemyTheftWorld(SceneManager.GetActiveScene(), new EnemyNavigationWorld(map));
            var offers = world.Candidates.Where(c => c.Source == EnemyTheftSource.Cart).ToList();
            // Offers come out in the carts' order, each with its own cart's output amount: [3, 1].
            Assert.Equal(new[] { 3, 1 }, offers.Select(c => c.Holding.Amount));
            // Each offer is judged against its own cart, so the fuller cart's three tiles stay takeable.
            Assert.All(offers, offer => Assert.True(world.Available(offer)));
        }
    }
}
