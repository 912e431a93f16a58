using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network.Proto;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Enemy
{
    public class EnemyTheftTests
    {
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

            var picked = EnemyTheft.Select(all, p => p.x);
            Assert.Equal(4ul, picked.Value.GroundId);

            // An unreachable single item falls back to the road-tile stack, then to the chest.
            Assert.Equal(2ul, EnemyTheft.Select(all, p => p.x > 5f ? null : p.x).Value.GroundId);
            Assert.Equal(3ul, EnemyTheft.Select(new[] { resource, chest }, p => p.x).Value.GroundId);
            Assert.Null(EnemyTheft.Select(new[] { resource }, p => p.x));
        }

        [Fact]
        public void ReTargetingTheSameSpotKeepsTheTheftTimerAndAnotherSpotRestartsIt()
        {
            var theft = new EnemyTheft();
            var target = Loose(4, ItemCategory.Loot, 1, 0f, itemIndex: 2);
            theft.SetTarget(target);
            Assert.True(theft.Prepare(10.0, Vector2.zero, true));
            Assert.Equal(11.0, theft.CompleteAt);

            theft.SetTarget(Loose(4, ItemCategory.Loot, 1, 0f, itemIndex: 2));
            Assert.Equal(11.0, theft.CompleteAt);

            theft.SetTarget(Loose(4, ItemCategory.Loot, 1, 0.5f, itemIndex: 2));
            Assert.Null(theft.CompleteAt);
        }
    }
}
