using System.Linq;
using System.Reflection;
using CallaDex.BattleRules.Runtime;
using CallaDex.Cart;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Items
{
    [Collection("Engine")]
    public class ChestTests
    {
        static readonly BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic;

        static ItemDefinition Definition(string json)
        {
            var definition = ScriptableObject.CreateInstance<ItemDefinition>();
            JsonUtility.FromJsonOverwrite(json, definition);
            var prefab = PlayerLoopHost.CreatePrefab("Drop");
            prefab.AddComponent<Item>();
            prefab.AddComponent<ItemPickup>();
            typeof(ItemDefinition).GetField("worldPrefab", Field).SetValue(definition, prefab);
            return definition;
        }

        [Fact]
        public void OpenedChestDropsItsLootAndTheRunsBonusAcorns()
        {
            CoreFixture.Reset();
            // One chest-droppable loot item per row of the tribute table, and the acorn.
            var definitions = SlotCartRules.Current.tributes
                .Select(row => Definition("{\"sheetId\":\"" + row.sheetId + "\",\"category\":3,\"chestDrop\":true,\"searchSeconds\":1}"))
                .Append(Definition("{\"category\":4}")).ToArray();
            var catalog = ScriptableObject.CreateInstance<ItemCatalog>();
            typeof(ItemCatalog).GetField("definitions", Field).SetValue(catalog, definitions);
            var spawnerHost = new GameObject("Spawner");
            spawnerHost.SetActive(false);
            typeof(ItemSpawner).GetField("catalog", Field).SetValue(spawnerHost.AddComponent<ItemSpawner>(), catalog);
            var chestHost = new GameObject("Chest");
            chestHost.SetActive(false);
            chestHost.AddComponent<BoxCollider>();
            var chest = chestHost.AddComponent<LootChest>();
            chest.ConfigureProcedural();
            PlayerLoopHost.ActivateSceneObjects(spawnerHost, chestHost);

            // A run seed whose first chest bonus ticket wins acorns.
            ulong seed = 1;
            while (ChestBonusRules.Draw(new RunRandom(seed, 1)) == 0) seed++;
            int bonus = ChestBonusRules.Draw(new RunRandom(seed, 1));
            var authority = AdvanceLink.Current.Authority;
            authority.BeginRun(RunMode.Campaign, false, seed);
            try
            {
                authority.BeginAttempt(1);
                Item loot = null;
                chest.OnOpened += (_, drop, _) => loot = drop;
                var player = new GameObject("Player");

                Assert.True(chest.Interact(player));
                Assert.True(chest.IsOpening);
                Assert.False(chest.Interact(player));
                Assert.True(PlayerLoopHost.RunUntil(() => chest.IsOpened, 600));

                Assert.NotNull(loot);
                Assert.Equal(ItemCategory.Loot, loot.Definition.Category);
                Assert.Equal(bonus, chest.BonusAmount);
                Assert.Equal(ItemCategory.Acorn, chest.DroppedAcorn.Definition.Category);
                Assert.Equal(bonus, chest.DroppedAcorn.Amount);
                Assert.False(chest.IsInteractable);
            }
            finally { authority.EndRun(); }
        }
    }
}
