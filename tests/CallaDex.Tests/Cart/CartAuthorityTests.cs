/*
 * Tests cart authorities against hand-written worlds. SlotAuthority and StopCartAuthority take
 * numbered requests carrying the ledger's context, report rejections with a reason through one
 * callback and broadcast outcomes through another, and advance on Tick with an explicit time. The
 * slot reserves its reward from the run's Slot stream when started and pays it out on TakeOutput;
 * the stop cart counts its uses and enforces a recharge. BlastRules.Resolve is checked as a pure
 * function over players, bandits, nodes and the king.
 */
using System.Collections.Generic;
using CallaDex.BattleRules.Runtime;
using CallaDex.Cart;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;
using Xunit;
using FunctionalCartState = CallaDex.Cart.FunctionalCartState;

namespace CallaDex.Tests.Cart
{
    public class CartAuthorityTests
    {
        /// <summary>
        /// Stub slot world where every player is a member, alive, in reach and empty-handed; it
        /// keeps the slot state and records the mood paid and the road tiles given to each player.
        /// </summary>
        sealed class SlotWorld : ISlotWorld
        {
            public FunctionalCartState Slot = new FunctionalCartState { Kind = (byte)CartKind.Slot, OutputItem = -1 };
            public float MoodPaid;
            public readonly Dictionary<ulong, int> Tiles = new Dictionary<ulong, int>();
            public bool InProgress { get; set; } = true;
            public bool Playing => true;
            public bool TryGetSlot(out FunctionalCartState state) { state = Slot; return true; }
            public void SetSlot(FunctionalCartState state) => Slot = state;
            public bool IsMember(ulong playerId) => true;
            public bool IsAlive(ulong playerId) => true;
            public bool HandsEmpty(ulong playerId) => true;
            public bool TryGetPosition(ulong playerId, out Vector2 position) { position = Vector2.zero; return true; }
            public bool InReach(ulong playerId) => true;
            public void PayMood(float cost) => MoodPaid += cost;
            public void AwardAcorns(int amount) { }
            public int RoadTileItem => 3;
            public int TributeItem(string sheetId) => 7;
            /// <summary>
            /// Gives the full amount and records it by player, so the test can read what TakeOutput
            /// paid out.
            /// </summary>
            public int GiveRoadTiles(ulong playerId, int amount) { Tiles[playerId] = amount; return amount; }
            public bool GiveItem(ulong playerId, int itemIndex) => true;
        }

        /// <summary>
        /// Stub for an upgraded stop cart; no player counts as a slot user, so that check never
        /// refuses a request.
        /// </summary>
        sealed class StopWorld : IStopCartWorld
        {
            public FunctionalCartState Stop = new FunctionalCartState { Kind = (byte)CartKind.Stop, Upgraded = true, OutputItem = -1 };
            public bool InProgress { get; set; } = true;
            public bool TryGetStop(out FunctionalCartState state) { state = Stop; return true; }
            public void SetStop(FunctionalCartState state) => Stop = state;
            public bool IsAlive(ulong playerId) => true;
            public bool HandsEmpty(ulong playerId) => true;
            public bool InReach(ulong playerId) => true;
            public bool IsSlotUser(ulong playerId) => false;
        }

        /// <summary>
        /// A ledger with a run and an attempt already begun, whose Context every request carries.
        /// </summary>
        static AdvanceLedger RunningLedger()
        {
            var ledger = new AdvanceLedger();
            ledger.BeginRun(default, false);
            ledger.BeginAttempt(1, 0);
            return ledger;
        }

        /// <summary>
        /// Shared across tests, so each request gets a new id and none is treated as a repeat of an
        /// earlier one.
        /// </summary>
        static uint nextRequest;
        static CartActionRequest Request(AdvanceLedger ledger, CartKind kind, CartAction action) => new CartActionRequest
        {
            Context = ledger.Context, RequestId = ++nextRequest, CartKind = (int)kind, Action = action
        };

        /// <summary>The first slot roll of run seed <paramref name="seed"/> as the authority draws it.</summary>
        static SlotReward? FirstRoll(ulong seed) =>
            SlotRewards.Reserve(ref new RunRandom(seed, 0).Stream(RunStream.Slot), false, _ => 7);

        [Fact]
        public void SlotReservesItsRewardAtStartAndPaysItOnTakeOutput()
        {
            // Seeds are tried from 1 upward until the first slot roll gives road tiles, so the
            // expected payout is known in advance.
            ulong seed = 1;
            while (FirstRoll(seed) is not { Kind: SlotRewardKind.RoadTiles }) seed++;
            uint tiles = FirstRoll(seed).Value.Amount;

            var ledger = RunningLedger();
            var world = new SlotWorld();
            var rejected = new List<CartActionResult>();
            var broadcast = new List<CartActionResult>();
            // The authority draws from a RunRandom built from the same seed, so its first roll
            // matches FirstRoll.
            var slot = new SlotAuthority(ledger, world, (id, e) => rejected.Add(e.CartActionResult),
                e => broadcast.Add(e.CartActionResult), () => new RunRandom(seed, 0));

            // Starting at time 10 makes player 1 the user and charges the mood cost up front.
            Assert.True(slot.HandleRequest(1, Request(ledger, CartKind.Slot, CartAction.Start), 10));
            Assert.Equal(1UL, world.Slot.UserId);
            Assert.Equal(SlotCartRules.Current.MoodCost(false), world.MoodPaid);

            // The cart has one user: a second player is refused while the first spins.
            Assert.False(slot.HandleRequest(2, Request(ledger, CartKind.Slot, CartAction.Start), 11));
            Assert.Equal(CartActionReason.Busy, rejected[^1].Reason);

            // At 10 + useSeconds the spin completes, the reserved tiles become the slot's output
            // and the user is cleared.
            slot.Tick(10 + SlotCartRules.Current.useSeconds);
            Assert.Equal(CartActionOutcome.Completed, broadcast[^1].Outcome);
            Assert.Equal(SlotRewardKind.RoadTiles, broadcast[^1].Reward);
            Assert.Equal((int)tiles, world.Slot.Output);
            Assert.Equal(0UL, world.Slot.UserId);

            // Any player may take the output: player 2 receives all the tiles and the output drops
            // to 0.
            Assert.True(slot.HandleRequest(2, Request(ledger, CartKind.Slot, CartAction.TakeOutput), 20));
            Assert.Equal((int)tiles, world.Tiles[2]);
            Assert.Equal(0, world.Slot.Output);
            Assert.Equal(CartActionOutcome.Taken, broadcast[^1].Outcome);
            // With the output gone, a second take is refused.
            Assert.False(slot.HandleRequest(2, Request(ledger, CartKind.Slot, CartAction.TakeOutput), 21));
            Assert.Equal(CartActionReason.NothingToTake, rejected[^1].Reason);
        }

        [Fact]
        public void StopCartCountsItsUsesAndWaitsForTheRecharge()
        {
            var ledger = RunningLedger();
            var world = new StopWorld();
            var rejected = new List<CartActionResult>();
            var broadcast = new List<CartActionResult>();
            var stop = new StopCartAuthority(ledger, world, (id, e) => rejected.Add(e.CartActionResult),
                e => broadcast.Add(e.CartActionResult));
            var rules = StopCartRules.Current;

            Assert.True(stop.HandleRequest(1, Request(ledger, CartKind.Stop, CartAction.Start), 1));
            // The stop ends Duration after its start at time 1.
            stop.Tick(1 + rules.Duration);
            Assert.Equal(CartActionOutcome.Completed, broadcast[^1].Outcome);

            // The upgraded cart has a second use, but only once the first use's recharge is over.
            Assert.False(stop.HandleRequest(1, Request(ledger, CartKind.Stop, CartAction.Start), 1 + rules.Duration + 1));
            Assert.Equal(CartActionReason.Recharging, rejected[^1].Reason);
            Assert.True(stop.HandleRequest(1, Request(ledger, CartKind.Stop, CartAction.Start), 1 + rules.rechargeSeconds));
            Assert.Equal(2u, world.Stop.StopUses);

            // A stage that ends mid-stop cancels it as StageEnded.
            world.InProgress = false;
            // Ticking while the stage is no longer in progress cancels the running stop instead of
            // completing it.
            stop.Tick(2 + rules.rechargeSeconds);
            Assert.Equal(CartActionOutcome.Cancelled, broadcast[^1].Outcome);
            Assert.Equal(CartActionReason.StageEnded, broadcast[^1].Reason);
            Assert.False(world.Stop.Processing);

            world.InProgress = true;
            // Long after any recharge a third start is still refused: the cancelled second stop
            // counted as a use, and the upgraded cart has only two.
            Assert.False(stop.HandleRequest(1, Request(ledger, CartKind.Stop, CartAction.Start), 10 * rules.rechargeSeconds));
            Assert.Equal(CartActionReason.UsesExhausted, rejected[^1].Reason);
        }

        [Fact]
        public void BlastFootprintHitsEachEntityOnce()
        {
            // Cells are 2 units wide; radius 1 around the centre cell covers x and z in -2..4.
            var players = new[]
            {
                new BlastPlayer(2, new Vector2(1, 1), true, 100),
                new BlastPlayer(2, new Vector2(1, 1), true, 100),
                new BlastPlayer(3, new Vector2(9, 1), true, 100),
                new BlastPlayer(4, new Vector2(-1, 3), false, 0),
            };
            var bandits = new[]
            {
                new BlastBandit(7, new Vector2(3, -1), 80),
                new BlastBandit(7, new Vector2(3, -1), 80),
                new BlastBandit(8, new Vector2(3, 7), 80),
            };
            var nodes = new[]
            {
                new BlastNode(5, new Vector2Int(1, 1), false),
                new BlastNode(5, new Vector2Int(1, 1), false),
                new BlastNode(6, new Vector2Int(-1, 0), true),
            };

            // Blast centre (1,1), radius 1 cell and 50 damage, with the king standing at (-1,-1).
            var outcome = BlastRules.Resolve(new Vector2(1, 1), 1, players, bandits, new Vector2(-1, -1), nodes, 50);

            // Player 2 is listed once despite its two entries; player 3 at x 9 lies outside, and
            // player 4 stands inside but its false flag keeps it out.
            Assert.Equal(new ulong[] { 2 }, outcome.Killed);
            var hit = Assert.Single(outcome.Bandits);
            Assert.Equal(7UL, hit.Id);
            // Bandit 7 is resolved once, 80 − 50 = 30, and bandit 8 at z 7 lies outside the
            // footprint.
            Assert.Equal(30f, hit.HpAfter);
            // Node 5 appears once despite its two entries, and node 6, flagged true, is left out.
            Assert.Equal(new[] { 5 }, outcome.Nodes);
            // The king at (-1,-1) lies inside -2..4 on both axes.
            Assert.True(outcome.KingHit);
        }
    }
}
