/*
 * Exercises the production carts the way a player reaches them. A player is built with the
 * interaction components at some x, and pressing interact lets the PlayerInteractor act on
 * whichever box its detector aims at. The helpers place interaction boxes 1.5 units north of a
 * chosen x, so moving the player along x switches between a cart's input and output points. Carts
 * are assembled inactive, given their fields, activated and run for a frame before the first
 * press. The tests then advance time with RunSeconds to cross each cart's process, cook, convert
 * or revive time.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Items;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Cart
{
    /// <summary>
    /// The production carts on the authority, each reached the way the interact key reaches it:
    /// the player's PlayerInteractor picks what its detector aims at and calls its Interact.
    /// </summary>
    [Collection("Engine")]
    public class ProductionCartTests
    {
        /// <summary>
        /// Items here differ only by category, and the tests compare them by reference.
        /// </summary>
        internal static ItemDefinition Item(ItemCategory category)
        {
            var item = ScriptableObject.CreateInstance<ItemDefinition>();
            CoreFixture.Set(item, "category", category);
            return item;
        }

        /// <summary>A player at <paramref name="x"/> facing north, with the hands a player has.</summary>
        static GameObject Player(float x)
        {
            // The player stays inactive until every hand component is added, so all of them start
            // together when it is activated.
            var player = new GameObject("Player");
            player.SetActive(false);
            player.transform.position = new Vector3(x, 0f, 0f);
            player.AddComponent<InteractionDetector>();
            player.AddComponent<PlayerInteractor>();
            player.AddComponent<PlayerCarry>();
            player.AddComponent<PlayerRoadTileCarry>();
            player.AddComponent<PlayerLootCarry>();
            PlayerLoopHost.ActivateSceneObjects(player);
            return player;
        }

        /// <summary>A box in front of a player at <paramref name="x"/> carrying <typeparamref name="T"/>.</summary>
        static T Point<T>(Transform parent, float x) where T : Component
        {
            var point = new GameObject(typeof(T).Name);
            point.transform.SetParent(parent, false);
            // The world position is set after parenting, so the box sits 1.5 units north of x
            // wherever its parent is. The collider is what the detector can find.
            point.transform.position = new Vector3(x, 0f, 1.5f);
            point.AddComponent<BoxCollider>();
            return point.AddComponent<T>();
        }

        static bool Press(GameObject player) => player.GetComponent<PlayerInteractor>().TryInteract();

        [Fact]
        public void CraftCartTurnsDepositedMaterialsIntoRoadTilesAfterItsProcessTime()
        {
            PlayerLoopHost.Reset();
            var recipe = ScriptableObject.CreateInstance<CartRecipe>();
            // Recipe: two inputs of one unit each, storage for 3, one output per cycle and a 2 s
            // process.
            JsonUtility.FromJsonOverwrite("{\"resourceInputs\":[{\"resourceType\":0,\"amount\":1},{\"resourceType\":2,\"amount\":1}],\"storageCapacity\":3,\"outputAmount\":1,\"processDuration\":2}", recipe);
            CoreFixture.Set(recipe, "outputDefinition", Item(ItemCategory.RoadTile));
            var body = new GameObject("CraftCart");
            body.SetActive(false);
            // The body sits at z 20, out of reach; only its points at z 1.5 face the player.
            body.transform.position = new Vector3(0f, 0f, 20f);
            var cart = body.AddComponent<TrainCart>();
            CoreFixture.Set(cart, "recipe", recipe);
            CoreFixture.Set(cart, "role", CartRole.Craft);
            body.AddComponent<CartItemOutput>();
            // The delivery point is in front of a player at x 0, and the pickup point is in front
            // of x 5.
            Point<ResourceDeliveryPoint>(body.transform, 0f);
            Point<CartOutputPickupPoint>(body.transform, 5f);
            PlayerLoopHost.ActivateSceneObjects(body);
            var player = Player(0f);
            var carry = player.GetComponent<PlayerCarry>();
            PlayerLoopHost.RunFrames(1);

            // Two stones alone cannot start a cycle: after 3 s nothing is processing and nothing
            // has been made.
            Assert.True(carry.TryCarry(ResourceType.Stone, 2));
            Assert.True(Press(player));
            Assert.Equal(2, cart.Inventory.GetStored(ResourceType.Stone));
            Assert.True(carry.IsEmpty);
            PlayerLoopHost.RunSeconds(3);
            Assert.False(cart.IsProcessing);
            Assert.Equal(0, cart.Inventory.StoredOutput);

            Assert.True(carry.TryCarry(ResourceType.Wood, 1));
            Assert.True(Press(player));
            // Once wood is added the cycle runs. It is still processing at 1.5 s, and after 0.6 s
            // more (2.1 s in all, past the 2 s duration) one tile is stored.
            PlayerLoopHost.RunSeconds(1.5);
            Assert.True(cart.IsProcessing);
            Assert.Equal(0, cart.Inventory.StoredOutput);
            PlayerLoopHost.RunSeconds(0.6);
            Assert.Equal(1, cart.Inventory.StoredOutput);
            // One cycle's inputs are spent; the second stone waits for more wood.
            Assert.Equal(1, cart.Inventory.GetStored(ResourceType.Stone));
            Assert.Equal(0, cart.Inventory.GetStored(ResourceType.Wood));

            // Moving to x 5 aims the detector at the pickup point, which hands the tile to the
            // road-tile carry.
            player.transform.position = new Vector3(5f, 0f, 0f);
            Assert.True(Press(player));
            Assert.Equal(1, player.GetComponent<PlayerRoadTileCarry>().Count);
            Assert.Equal(0, cart.Inventory.StoredOutput);
        }
        /// <summary>
        /// Builds a functional cart and leaves it inactive so callers can set more fields first.
        /// The input port faces x 0 and the output port, flagged as output, faces x 5, and both
        /// point back to the cart.
        /// </summary>
        static FunctionalCart Functional(CartKind kind, out FunctionalCartPort input, out FunctionalCartPort output)
        {
            var body = new GameObject(kind + "Cart");
            body.SetActive(false);
            body.transform.position = new Vector3(2.5f, 0f, 2f);
            var cart = body.AddComponent<FunctionalCart>();
            CoreFixture.Set(cart, "kind", kind);
            input = Point<FunctionalCartPort>(body.transform, 0f);
            CoreFixture.Set(input, "cart", cart);
            output = Point<FunctionalCartPort>(body.transform, 5f);
            CoreFixture.Set(output, "cart", cart);
            CoreFixture.Set(output, "output", true);
            return cart;
        }

        [Fact]
        public void RotisserieCooksARawChickenGoldenAndBurnsOneLeftTooLong()
        {
            PlayerLoopHost.Reset();
            var cart = Functional(CartKind.Rotisserie, out _, out _);
            ItemDefinition raw = Item(ItemCategory.Loot), golden = Item(ItemCategory.Loot), burnt = Item(ItemCategory.Loot);
            CoreFixture.Set(cart, "rawChicken", raw);
            CoreFixture.Set(cart, "goldenChicken", golden);
            CoreFixture.Set(cart, "burntChicken", burnt);
            PlayerLoopHost.ActivateSceneObjects(cart.gameObject);
            var player = Player(0f);
            var loot = player.GetComponent<PlayerLootCarry>();
            PlayerLoopHost.RunFrames(1);

            // The raw chicken moves from the loot hands onto the spit.
            Assert.True(loot.TryStore(raw));
            Assert.True(Press(player));
            Assert.True(loot.IsEmpty);
            // Half a second before CookSeconds the chicken is still raw; 0.1 s after CookSeconds
            // it is golden.
            PlayerLoopHost.RunSeconds(cart.CookSeconds - 0.5);
            Assert.Equal(ChickenStage.Raw, cart.State.Chicken);
            PlayerLoopHost.RunSeconds(0.6);
            Assert.Equal(ChickenStage.Golden, cart.State.Chicken);
            // Pressing moves the golden chicken into the loot hands and leaves the spit empty.
            Assert.True(Press(player));
            Assert.Same(golden, loot.Peek());
            Assert.Equal(ChickenStage.Empty, cart.State.Chicken);

            // The hands are emptied first so that the next raw chicken can be stored.
            Assert.True(loot.TryTake(out _));
            Assert.True(loot.TryStore(raw));
            Assert.True(Press(player));
            // Left past CookSeconds plus BurnGrace, the chicken burns, and the press hands out the
            // burnt item.
            PlayerLoopHost.RunSeconds(cart.CookSeconds + cart.BurnGrace + 0.1);
            Assert.Equal(ChickenStage.Burnt, cart.State.Chicken);
            Assert.True(Press(player));
            Assert.Same(burnt, loot.Peek());
        }

        [Fact]
        public void ConverterTurnsStoneIntoSandOneAtATimeAndHandsItOutAtItsOutputPort()
        {
            PlayerLoopHost.Reset();
            var cart = Functional(CartKind.Converter, out _, out _);
            PlayerLoopHost.ActivateSceneObjects(cart.gameObject);
            var player = Player(0f);
            var carry = player.GetComponent<PlayerCarry>();
            PlayerLoopHost.RunFrames(1);

            // Two stones become the converter's stock and set its output type to sand.
            Assert.True(carry.TryCarry(ResourceType.Stone, 2));
            Assert.True(Press(player));
            Assert.True(carry.IsEmpty);
            Assert.Equal(ResourceType.Sand, cart.State.OutputType);
            Assert.Equal(2, cart.State.ConverterStock);

            // Sand is refused while the converter holds stone.
            Assert.True(carry.TryCarry(ResourceType.Sand, 1));
            Assert.False(Press(player));
            // The refused sand is discarded so the hands are empty for the pickup at the end.
            Assert.True(carry.TryConsumeAll());

            // Sand comes one unit per ConvertSeconds. After the first interval there is one unit
            // and the second is still processing; after another interval there are two.
            PlayerLoopHost.RunSeconds(cart.ConvertSeconds + 0.1);
            Assert.Equal(1, cart.State.Output);
            Assert.True(cart.State.Processing);
            PlayerLoopHost.RunSeconds(cart.ConvertSeconds);
            Assert.Equal(2, cart.State.Output);

            // At x 5 the player faces the output port and receives both units of sand at once,
            // which empties the stock.
            player.transform.position = new Vector3(5f, 0f, 0f);
            Assert.True(Press(player));
            Assert.Equal(ResourceType.Sand, carry.HeldResourceType);
            Assert.Equal(2, carry.HeldAmount);
            Assert.Equal(0, cart.State.ConverterStock);
        }

        [Fact]
        public void AnEmptyConverterShowsWhyItRefusesWood()
        {
            PlayerLoopHost.Reset();
            var cart = Functional(CartKind.Converter, out _, out _);
            CoreFixture.Set(cart.gameObject.AddComponent<FunctionalCartVisual>(), "cart", cart);
            PlayerLoopHost.ActivateSceneObjects(cart.gameObject);
            var player = Player(0f);
            PlayerLoopHost.RunFrames(1);

            Assert.True(player.GetComponent<PlayerCarry>().TryCarry(ResourceType.Wood, 1));
            // The press result is not asserted; only the notice it leaves behind is checked.
            Press(player);
            // Two frames give the visual time to show its notice.
            PlayerLoopHost.RunFrames(2);
            // The notice is looked up at this path under the cart.
            var notice = cart.transform.Find("ConverterStatus/Notice").GetComponent<TMPro.TMP_Text>();
            Assert.True(notice.gameObject.activeSelf);
            Assert.Equal("돌이나 모래를 들고 넣어 주세요", notice.text);
        }
        [Fact]
        public void ReviveCartJoinsTheTrainForTwoPlayersAndRevivesAPlacedTeammateBesideIt()
        {
            // The revival manager is bound to the session, which starts with one player. The
            // carriage at z 5.5 is what the revive cart follows.
            PlayerLoopHost.Reset();
            var stage = new GameObject("Stage");
            var session = stage.AddComponent<PlayerSessionManager>();
            var revival = stage.AddComponent<RevivalCartManager>();
            revival.BindPlayerSession(session);
            session.AddPlayer(new PlayerInfo { PlayerId = 0 });
            var carriage = new GameObject("Carriage");
            carriage.transform.position = new Vector3(0f, 0f, 5.5f);

            // The presence host stays inactive until the body, its collider, the cart and the
            // follower are in place.
            var presence = new GameObject("ReviveCartPresence");
            presence.SetActive(false);
            presence.AddComponent<ReviveCartPresence>();
            var body = new GameObject("ReviveCart");
            body.transform.SetParent(presence.transform, false);
            // At z 1.5 the body is in front of a player at x 0, so a press reaches the revive
            // cart.
            body.transform.position = new Vector3(0f, 0f, 1.5f);
            body.AddComponent<BoxCollider>();
            var cart = body.AddComponent<ReviveCart>();
            CoreFixture.Set(body.AddComponent<CartTrainFollower>(), "front", carriage.transform);
            PlayerLoopHost.ActivateSceneObjects(presence);

            var teammate = new GameObject("Teammate");
            var down = teammate.AddComponent<PlayerExecutionState>();
            down.AssignPlayerId(1);
            var corpse = teammate.AddComponent<PlayerCorpse>();
            var player = Player(0f);
            var hands = player.AddComponent<PlayerCorpseCarrier>();
            // Two frames let the presence react to the one-player session.
            PlayerLoopHost.RunFrames(2);
            var presenceOf = presence.GetComponent<ReviveCartPresence>();
            // Alone, the team has no revive cart behind the train.
            Assert.False(presenceOf.IsPresent);
            Assert.False(body.activeSelf);

            // A second player makes the cart present and shows the body at its set position.
            session.AddPlayer(new PlayerInfo { PlayerId = 1 });
            Assert.True(presenceOf.IsPresent);
            Assert.Equal(new Vector3(0f, 0f, 1.5f), body.transform.position);

            // Seat 1 is marked executed both on its own state and in the session before its corpse
            // is carried to the cart.
            down.Execute();
            session.SetExecuted(1);
            Assert.True(hands.TryPickUp(corpse));
            Assert.True(Press(player));
            Assert.Same(corpse, cart.HeldCorpse);
            Assert.True(corpse.IsStored);
            Assert.False(hands.IsCarrying);
            Assert.True(revival.IsReviving(1));

            // At 14.5 s the teammate is still down; 0.6 s later the teammate is alive again, the
            // corpse is released and the session shows Alive.
            PlayerLoopHost.RunSeconds(14.5);
            Assert.True(down.IsExecuted);
            PlayerLoopHost.RunSeconds(0.6);
            Assert.False(down.IsExecuted);
            Assert.False(revival.IsReviving(1));
            Assert.Null(cart.HeldCorpse);
            Assert.Equal(PlayerLifeState.Alive, session.FindBySeat(1).LifeState);
            // The revived player stands at the cart's side.
            Assert.Equal(1.5f, teammate.transform.position.x, 3);
            // The cart body is at x 0, z 1.5, and the revived teammate lands at x 1.5 on the same
            // z, 1.5 units to its side.
            Assert.Equal(1.5f, teammate.transform.position.z, 3);
        }
    }
}
