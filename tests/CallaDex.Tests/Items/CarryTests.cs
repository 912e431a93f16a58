/*
 * Covers carrying and dropping a resource stack. World builds a ground slab, a spawner for a stone
 * definition with a stack limit of 3, and a player whose PlayerDropController reads the drop key.
 * Picking up a pile moves its amount into PlayerCarry. The drop key then throws the stack toward
 * the aimed point when that point is beyond placing reach. Within reach, it tops up the aimed pile
 * and piles the remainder beside it.
 */
using System.Linq;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Tests.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CallaDex.Tests.Items
{
    [Collection("Engine")]
    public class CarryTests
    {
        /// <summary>Ground, a spawner whose catalog knows stone stacks, and a player with hands and the drop key.</summary>
        static PlayerDropController World(out ItemSpawner spawner, out ItemDefinition stone)
        {
            PlayerLoopHost.Reset();
            var ground = new GameObject("Ground");
            // A 40 by 40 slab, one unit thick and centred at y -0.5, so its top surface is at y 0.
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.transform.localScale = new Vector3(40f, 1f, 40f);
            ground.AddComponent<BoxCollider>();

            stone = ChestTests.Definition("{\"category\":0,\"resourceType\":0,\"stackable\":true,\"maxStack\":3}");
            // The collider goes on the world prefab, so every spawned pile instantiated from it
            // gets one.
            stone.WorldPrefab.AddComponent<SphereCollider>().radius = 0.2f;
            spawner = ChestTests.Spawner(stone);
            InputManager input = Player.PlayerControlTests.GameInput();

            var player = new GameObject("Player");
            // Inactive while the drop controller's private fields are set. It is then activated
            // together with the spawner and input in one step.
            player.SetActive(false);
            player.transform.position = new Vector3(0f, 1f, 0f);
            player.AddComponent<PlayerCarry>();
            var drop = player.AddComponent<PlayerDropController>();
            CoreFixture.Set(drop, "inputManager", input);
            CoreFixture.Set(drop, "itemSpawner", spawner);
            PlayerLoopHost.ActivateSceneObjects(spawner.gameObject, input.gameObject, player);
            return drop;
        }

        static void PressDrop()
        {
            Keyboard.current.Press(Key.Q);
            InputSystem.Update();
            // Press, input update, one frame, release: the controller's frame runs while the key
            // is held down.
            PlayerLoopHost.RunFrames(1);
            Keyboard.current.Release(Key.Q);
            InputSystem.Update();
        }

        [Fact]
        public void PickedUpStackIsThrownWithTheDropKeyAndLandsWhereAimed()
        {
            var drop = World(out var spawner, out var stone);
            Assert.True(spawner.TrySpawn(stone, new Vector3(0.5f, 0.2f, 0.5f), 3, out var pile));
            PlayerLoopHost.RunFrames(2);

            Assert.True(pile.GetComponent<ItemPickup>().Interact(drop.gameObject));
            var carry = drop.GetComponent<PlayerCarry>();
            Assert.Equal(ResourceType.Stone, carry.HeldResourceType);
            Assert.Equal(3, carry.HeldAmount);
            PlayerLoopHost.RunFrames(1);
            // A frame after pickup, the pile is destroyed or deactivated.
            Assert.True(pile == null || !pile.gameObject.activeInHierarchy);

            // The player looks down at the ground 4 units ahead: out of placing reach, so the key throws.
            var aimed = new Vector3(0f, 0f, 4f);
            // From y 1, the player looks down at the ground 4 units ahead.
            drop.transform.LookAt(aimed);
            PressDrop();
            Assert.True(carry.IsEmpty);
            var thrown = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Single(i => i.isActiveAndEnabled);
            Assert.Equal(3, thrown.Amount);
            // The flight gets up to 600 frames to end. It must land within 0.3 of the aim,
            // measured on the ground plane.
            Assert.True(PlayerLoopHost.RunUntil(() => !thrown.IsInFlight, 600));
            Assert.InRange(Vector3.Distance(new Vector3(thrown.transform.position.x, 0f, thrown.transform.position.z), aimed), 0f, 0.3f);
        }

        [Fact]
        public void DropKeyTopsUpTheAimedPileToItsLimitAndPilesTheRest()
        {
            var drop = World(out var spawner, out var stone);
            var near = new Vector3(0f, 0.2f, 0.6f);
            Assert.True(spawner.TrySpawn(stone, near, 2, out var pile));
            PlayerLoopHost.RunFrames(1);
            var carry = drop.GetComponent<PlayerCarry>();
            Assert.True(carry.TryCarry(ResourceType.Stone, 3));

            // Aiming at the ground within placing reach places instead of throwing.
            drop.transform.LookAt(new Vector3(0f, 0f, 0.6f));
            PressDrop();

            Assert.True(carry.IsEmpty);
            // The pile had 2 and the player carried 3; a remainder of 2 means one stone topped the
            // pile up, so PileLimit is 3 here.
            Assert.Equal(StackRules.PileLimit, pile.Amount);
            var rest = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Single(i => i.isActiveAndEnabled && i != pile);
            Assert.Equal(2, rest.Amount);
        }
    }
}
