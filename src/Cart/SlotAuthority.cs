/*
 * Server-side rules for the slot cart, cart kind 6: they validate start, cancel and take requests,
 * run a timed use, and deliver a reward drawn at start time. Requests pass through a shared gate
 * and then TryStart, TryCancel or TryTake. A rejection goes privately to the requester, while
 * every success is broadcast to all. Tick must be called repeatedly; it either cancels the running
 * use or completes it at its deadline, and both paths go through End. The start anchor, the mood
 * cost paid and the reserved reward persist between calls. The cart state itself lives in the
 * world and is read and written on every step.
 */
using System;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    public sealed class SlotAuthority
    {
        /// <summary>The use is moved-cancelled beyond this horizontal distance from its start.</summary>
        public const float MoveCancelDistance = 0.5f;

        private readonly AdvanceLedger ledger;
        private readonly ISlotWorld world;
        private readonly Action<ulong, Envelope> sendTo;
        private readonly Action<Envelope> broadcast;
        private readonly Func<RunRandom> random;
        private readonly Action<CartActionResult> onReward;
        private readonly CartActionRequestGate requests;
        /// <summary>
        /// Fixed-seed stream used when no random source is supplied.
        /// </summary>
        private readonly RunRandom sandboxRandom = new RunRandom(0, 0);
        /// <summary>
        /// The user's horizontal position at start; it is null when no use is running, and Tick
        /// checks for movement only while it is set.
        /// </summary>
        private Vector2? anchor;
        /// <summary>
        /// Reported only in the Started result.
        /// </summary>
        private float costPaid;
        /// <summary>
        /// Reward drawn when a use starts and consumed by End, so the outcome is fixed before the
        /// wait begins.
        /// </summary>
        private SlotReward? reserved;

        public SlotAuthority(AdvanceLedger ledger, ISlotWorld world, Action<ulong, Envelope> sendTo, Action<Envelope> broadcast, Func<RunRandom> random = null, CartActionRequestGate requests = null, Action<CartActionResult> onReward = null)
        {
            this.ledger = ledger ?? throw new ArgumentNullException(nameof(ledger));
            this.world = world ?? throw new ArgumentNullException(nameof(world));
            this.sendTo = sendTo;
            this.broadcast = broadcast;
            this.random = random;
            this.onReward = onReward;
            this.requests = requests ?? new CartActionRequestGate();
        }

        /// <summary>
        /// Returns true only when the action succeeded. A request the gate refuses returns false
        /// without a reply, and any cart kind other than 6 is rejected as Unsupported.
        /// </summary>
        public bool HandleRequest(ulong playerId, CartActionRequest request, double now)
        {
            if (!requests.Accept(ledger, playerId, request)) return false;
            var reason = CartActionReason.Unsupported;
            if (request.CartKind == 6)
            {
                reason = request.Action switch
                {
                    CartAction.Start => TryStart(playerId, request.RequestId, now),
                    CartAction.Cancel => TryCancel(playerId, request.RequestId, now),
                    CartAction.TakeOutput => TryTake(playerId, request.RequestId, now),
                    _ => reason
                };
            }
            // Unspecified means the action already broadcast its own result. Any other reason is
            // sent only to the requester as a Rejected result, with no event id and an item index
            // of -1.
            if (reason != CartActionReason.Unspecified)
            {
                sendTo?.Invoke(playerId, new Envelope
                {
                    Reliable = true,
                    CartActionResult = new CartActionResult
                    {
                        Context = ledger.Context, RequestId = request.RequestId, ClientId = playerId,
                        CartKind = request.CartKind, Outcome = CartActionOutcome.Rejected,
                        Reason = reason, At = now, RewardItemIndex = -1
                    }
                });
                return false;
            }
            return true;
        }

        /// <summary>Steps one use: cancels it when the stage ended or the user left, died or
        /// moved, else completes it at the deadline.</summary>
        public void Tick(double now)
        {
            // Does nothing for a non-finite clock, a missing cart or an empty slot, where a UserId
            // of 0 means no user.
            if (!double.IsFinite(now) || !world.TryGetSlot(out var state) || state.UserId == 0) return;
            var user = state.UserId;
            var deadline = state.StartedAt + SlotCartRules.Current.useSeconds;
            var reason = CartActionReason.Unspecified;
            // Checks run in order and the first reason wins: the stage ending comes first. The
            // scene world answers left or died from one lookup; other worlds fall back to IsMember
            // and then IsAlive.
            if (!world.InProgress) reason = CartActionReason.StageEnded;
            else if (world is SceneSlotWorld scene) reason = scene.UserReason(user);
            else if (!world.IsMember(user)) reason = CartActionReason.UserLeft;
            else if (!world.IsAlive(user)) reason = CartActionReason.UserDied;
            // Movement is checked only when no other reason applies and the position is known.
            // Drifting 0.6 units from the anchor cancels the use; 0.4 does not.
            if (reason == CartActionReason.Unspecified && anchor.HasValue
                && world.TryGetPosition(user, out var position)
                && Vector2.Distance(position, anchor.Value) > MoveCancelDistance)
                reason = CartActionReason.Moved;
            // Completion is stamped at the deadline, not at the tick time: with a start at 10,
            // useSeconds of 5 and a tick at 15.2, the result says 15.
            if (reason != CartActionReason.Unspecified) End(state, CartActionOutcome.Cancelled, reason, 0, now);
            else if (now >= deadline) End(state, CartActionOutcome.Completed, reason, 0, deadline);
        }

        /// <summary>
        /// Clears the gate and the in-use fields without touching the cart state in the world; once
        /// the anchor is null, a still-running use is no longer move-cancelled.
        /// </summary>
        public void Reset()
        {
            requests.Reset();
            anchor = null;
            reserved = null;
        }

        // ----- start ----------------------------------------------------------------------

        private CartActionReason TryStart(ulong playerId, uint requestId, double now)
        {
            // The order of checks decides which reason is reported; a busy slot, for example, is
            // reported before a dead requester.
            if (!world.InProgress) return CartActionReason.NotInProgress;
            if (!world.TryGetSlot(out var state)) return CartActionReason.NotEquipped;
            if (state.UserId != 0) return CartActionReason.Busy;
            if (state.Output > 0) return CartActionReason.OutputOccupied;
            if (!world.IsAlive(playerId)) return CartActionReason.Dead;
            if (!world.HandsEmpty(playerId)) return CartActionReason.HandsFull;
            // The position must be readable because it becomes the anchor.
            if (!world.TryGetPosition(playerId, out var position) || !world.InReach(playerId))
                return CartActionReason.TooFar;

            // The mood cost depends on whether the cart is upgraded.
            var cost = SlotCartRules.Current.MoodCost(state.Upgraded);
            world.PayMood(cost);                       // pay first
            var runRandom = random?.Invoke() ?? sandboxRandom;
            // The draw advances the run's slot stream (or the fixed-seed stream) and uses
            // TributeItem to turn sheet ids into item indexes.
            reserved = SlotRewards.Reserve(ref runRandom.Stream(RunStream.Slot), state.Upgraded, world.TributeItem);
            state.UserId = playerId;
            state.Processing = true;
            state.StartedAt = now;
            // The state is written before the broadcast so that the result carries the new user,
            // start time and deadline.
            world.SetSlot(state);
            anchor = position;
            costPaid = cost;
            Broadcast(state, CartActionOutcome.Started, CartActionReason.Unspecified, requestId, now, null);
            return CartActionReason.Unspecified;
        }

        private CartActionReason TryCancel(ulong playerId, uint requestId, double now)
        {
            // Only the current user can cancel; anyone else, or a missing cart, gets NotUser.
            if (!world.TryGetSlot(out var state) || state.UserId != playerId) return CartActionReason.NotUser;
            // Going through End with Cancelled discards the reserved reward.
            End(state, CartActionOutcome.Cancelled, CartActionReason.SelfCancel, requestId, now);
            return CartActionReason.Unspecified;
        }

        private CartActionReason TryTake(ulong playerId, uint requestId, double now)
        {
            // Uses Playing rather than InProgress, so output can still be collected after the
            // stage is cleared.
            if (!world.Playing) return CartActionReason.NotInProgress;
            if (!world.TryGetSlot(out var state)) return CartActionReason.NotEquipped;
            if (state.Output <= 0) return CartActionReason.NothingToTake;
            if (!world.IsAlive(playerId)) return CartActionReason.Dead;
            if (!world.InReach(playerId)) return CartActionReason.TooFar;
            SlotReward reward;
            // Road tiles can be taken in part: with an output of 4 and room for 3, one tile stays
            // in the cart under the same item. A tribute item is all or nothing.
            if (state.OutputItem == world.RoadTileItem)
            {
                var carried = world.GiveRoadTiles(playerId, state.Output);
                if (carried <= 0) return CartActionReason.HandsFull;
                state.Output -= carried;
                reward = new SlotReward(SlotRewardKind.RoadTiles, (uint)carried, -1);
            }
            else
            {
                if (!world.GiveItem(playerId, state.OutputItem)) return CartActionReason.HandsFull;
                state.Output = 0;
                reward = new SlotReward(SlotRewardKind.Tribute, 1, state.OutputItem);
            }
            // Once the output is empty, its item is reset to -1 so the next use starts clean.
            if (state.Output <= 0) state.OutputItem = -1;
            world.SetSlot(state);
            // Built here rather than in Broadcast, so onReward is not called for a take and no
            // timing or mood fields are filled in.
            var result = new CartActionResult
            {
                Context = ledger.Context, EventId = ledger.NextEventId(), RequestId = requestId, ClientId = playerId,
                CartKind = 6, Outcome = CartActionOutcome.Taken, Reward = reward.Kind,
                RewardAmount = reward.Amount, RewardItemIndex = reward.ItemIndex, At = now
            };
            broadcast?.Invoke(new Envelope { Reliable = true, CartActionResult = result });
            return CartActionReason.Unspecified;
        }

        // ----- end (complete / cancel) ----------------------------------------------------

        /// <summary>Shared end: clear processing, deliver the reward on completion, broadcast.</summary>
        private void End(FunctionalCartState state, CartActionOutcome outcome, CartActionReason reason, uint requestId, double at)
        {
            // A reward is kept only on completion; reserved is cleared in every case.
            var won = outcome == CartActionOutcome.Completed ? reserved : null;
            reserved = null;
            var cleared = state;
            cleared.UserId = 0;
            cleared.Processing = false;
            cleared.StartedAt = 0;
            if (won.HasValue)
            {
                switch (won.Value.Kind)
                {
                    // Acorns are paid straight to the wallet and leave the output empty. Road
                    // tiles and tribute are placed in the output for TryTake: a road-tile reward
                    // of 3 sets Output to 3 and OutputItem to the road tile index.
                    case SlotRewardKind.Acorns: world.AwardAcorns((int)won.Value.Amount); break;
                    case SlotRewardKind.RoadTiles:
                        cleared.Output = (int)won.Value.Amount;
                        cleared.OutputItem = world.RoadTileItem;
                        break;
                    case SlotRewardKind.Tribute:
                        cleared.Output = 1;
                        cleared.OutputItem = won.Value.ItemIndex;
                        break;
                }
            }
            world.SetSlot(cleared);
            // Clearing the anchor stops Tick's movement check until the next start.
            anchor = null;
            Broadcast(state, outcome, reason, requestId, at, won);
        }

        /// <summary>
        /// Shared by Started, Completed and Cancelled. EndsAt is recomputed from the current
        /// useSeconds, and Success is true only when a reward was won.
        /// </summary>
        private void Broadcast(FunctionalCartState state, CartActionOutcome outcome, CartActionReason reason, uint requestId, double at, SlotReward? won)
        {
            var result = new CartActionResult
            {
                Context = ledger.Context, EventId = ledger.NextEventId(), RequestId = requestId, ClientId = state.UserId,
                CartKind = 6, Outcome = outcome, Reason = reason,
                MoodCost = outcome == CartActionOutcome.Started ? costPaid : 0f,
                StartedAt = state.StartedAt, EndsAt = state.StartedAt + SlotCartRules.Current.useSeconds, At = at,
                Success = won.HasValue, Reward = won?.Kind ?? default,
                RewardAmount = won?.Amount ?? 0, RewardItemIndex = won?.ItemIndex ?? -1
            };
            // onReward receives every one of these results, including starts and cancels, before
            // the broadcast goes out.
            onReward?.Invoke(result);
            broadcast?.Invoke(new Envelope { Reliable = true, CartActionResult = result });
        }
    }
}
