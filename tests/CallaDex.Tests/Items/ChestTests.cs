/*
 * Checks that an opened LootChest drops a loot item plus a bonus acorn pile sized by the run's
 * seed. Definition and Spawner build item definitions from asset JSON and an inactive spawner, and
 * other item tests share them. The chest test needs a run on the shared authority, which it ends
 * in finally whatever the asserts do.
 */
using System.Linq;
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
        /// <summary>An item definition from its asset text, with a world prefab that is an Item and its pickup.</summary>
        internal static ItemDefinition Definition(string json)
        {
            // Fields are filled from JSON the way an asset would be. The world prefab is not in
            // the text, so it is set through the fixture afterwards.
            var definition = ScriptableObject.CreateInstance<ItemDefinition>();
            JsonUtility.FromJsonOverwrite(json, definition);
            var prefab = PlayerLoopHost.CreatePrefab("Drop");
            prefab.AddComponent<Item>();
            prefab.AddComponent<ItemPickup>();
            CoreFixture.Set(definition, "worldPrefab", prefab);
            return definition;
        }

        /// <summary>An ItemSpawner whose catalog holds the given definitions, left inactive.</summary>
        internal static ItemSpawner Spawner(params ItemDefinition[] definitions)
        {
            var catalog = ScriptableObject.CreateInstance<ItemCatalog>();
            CoreFixture.Set(catalog, "definitions", definitions);
            var host = new GameObject("Spawner");
            // Returned inactive so the caller activates it together with whatever uses it.
            host.SetActive(false);
            var spawner = host.AddComponent<ItemSpawner>();
            CoreFixture.Set(spawner, "catalog", catalog);
            return spawner;
        }

        [Fact]
        public void OpenedChestDropsItsLootAndTheRunsBonusAcorns()
        {
            CoreFixture.Reset();
            // One chest-droppable loot item per row of the tribute table, and the acorn.
            var definitions = SlotCartRules.Current.tributes
                .Select(row => Definition("{\"sheetId\":\"" + row.sheetId + "\",\"category\":3,\"chestDrop\":true,\"searchSeconds\":1}"))
                .Append(Definition("{\"category\":4}")).ToArray();
            ItemSpawner spawner = Spawner(definitions);
            var chestHost = new GameObject("Chest");
            chestHost.SetActive(false);
            chestHost.AddComponent<BoxCollider>();
            var chest = chestHost.AddComponent<LootChest>();
            chest.ConfigureProcedural();
            PlayerLoopHost.ActivateSceneObjects(spawner.gameObject, chestHost);

            // A run seed whose first chest bonus ticket wins acorns.
            ulong seed = 1;
            while (ChestBonusRules.Draw(new RunRandom(seed, 1)) == 0) seed++;
            // Draw is deterministic for a seed and stream, so a new RunRandom with the same
            // arguments gives the amount the chest is expected to drop.
            int bonus = ChestBonusRules.Draw(new RunRandom(seed, 1));
            var authority = AdvanceLink.Current.Authority;
            authority.BeginRun(RunMode.Campaign, false, seed);
            try
            {
                // The attempt begins after the run; the chest is opened inside that attempt.
                authority.BeginAttempt(1);
                Item loot = null;
                chest.OnOpened += (_, drop, _) => loot = drop;
                var player = new GameObject("Player");

                Assert.True(chest.Interact(player));
                Assert.True(chest.IsOpening);
                // A second interaction is refused while the chest is still opening.
                Assert.False(chest.Interact(player));
                // The search gets up to 600 frames to finish.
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
