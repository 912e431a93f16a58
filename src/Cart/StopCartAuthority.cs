/*
 * Holds server authority over the STOP cart. HandleRequest validates a player's start request and
 * either starts a stop, broadcasting Started to everyone, or answers only that player with
 * Rejected and a reason. Tick ends a running stop once its end time passes or the stage is no
 * longer in progress, broadcasting Completed or Cancelled. State lives behind the world interface,
 * event ids come from the ledger, and Reset returns the state to its initial values.
 */
using System;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// STOP 기능 마차의 서버 권한 — 사용 주체만 정지 상태에서 기호 고정을
    /// 시작하고, 끝나면 자동으로 해제한다(자동 해제만, 수령 없음).
    /// </summary>
    public sealed class StopCartAuthority
    {
        private readonly AdvanceLedger ledger;
        private readonly IStopCartWorld world;
        private readonly Action<ulong, Envelope> sendTo;
        private readonly Action<Envelope> broadcast;
        private readonly CartActionRequestGate requests;

        public StopCartAuthority(AdvanceLedger ledger, IStopCartWorld world,
                                 Action<ulong, Envelope> sendTo, Action<Envelope> broadcast,
                                 CartActionRequestGate requests = null)
        {
            // Ledger and world are required. sendTo and broadcast may be null, in which case those
            // messages are simply not sent. Without a gate, a fresh one is made.
            this.ledger = ledger ?? throw new ArgumentNullException(nameof(ledger));
            this.world = world ?? throw new ArgumentNullException(nameof(world));
            this.sendTo = sendTo;
            this.broadcast = broadcast;
            this.requests = requests ?? new CartActionRequestGate();
        }

        /// <summary>요청 처리. 정지를 시작했을 때만 true.</summary>
        public bool HandleRequest(ulong playerId, CartActionRequest request, double now)
        {
            // Invalid times and requests the gate refuses get no reply at all. Tick runs first, so
            // a stop that has already expired is released before this request is judged.
            if (!double.IsFinite(now) || now <= 0 || !requests.Accept(ledger, playerId, request))
            {
                return false;
            }
            Tick(now);
            CartActionReason reason = TryStart(playerId, request, now);
            if (reason == CartActionReason.Unspecified)
            {
                return true;
            }
            // Rejections go only to the requester, with no event id and item index -1, the no-item
            // value used in every result here.
            sendTo?.Invoke(playerId, new Envelope
            {
                Reliable = true,
                CartActionResult = new CartActionResult
                {
                    Context = ledger.Context,
                    RequestId = request.RequestId,
                    ClientId = playerId,
                    CartKind = request.CartKind,
                    Outcome = CartActionOutcome.Rejected,
                    Reason = reason,
                    At = now,
                    RewardItemIndex = -1
                }
            });
            return false;
        }

        private CartActionReason TryStart(ulong playerId, CartActionRequest request, double now)
        {
            // Checks run in this order and the first failure is the reason reported. For example,
            // a dead player who is also out of reach gets Dead rather than TooFar.
            if (request.CartKind != (int)CartKind.Stop
                || request.Action != CartAction.Start)
            {
                return CartActionReason.Unsupported;
            }
            if (!world.InProgress)
            {
                return CartActionReason.NotInProgress;
            }
            if (!world.TryGetStop(out FunctionalCartState state))
            {
                return CartActionReason.NotEquipped;
            }
            if (!world.IsAlive(playerId))
            {
                return CartActionReason.Dead;
            }
            if (world.IsSlotUser(playerId))
            {
                return CartActionReason.Busy;
            }
            if (!world.HandsEmpty(playerId))
            {
                return CartActionReason.HandsFull;
            }
            if (!world.InReach(playerId))
            {
                return CartActionReason.TooFar;
            }
            CartActionReason validation = StopCartRules.Current.CanStart(state, now);
            if (validation != CartActionReason.Unspecified)
            {
                return validation;
            }

            // The stop gets a fresh ledger event id as its start event. The Started broadcast
            // carries the request id so the requester can match it to its request.
            state = StopCartRules.Current.Start(state, playerId, ledger.NextEventId(), now);
            world.SetStop(state);
            Publish(state, state.StopEventId, request.RequestId, CartActionOutcome.Started,
                CartActionReason.Unspecified, now);
            return CartActionReason.Unspecified;
        }

        /// <summary>
        /// 시간 — 만료된 정지는 완료로 자동 해제하고, 진행 중이 아니면
        /// 취소로 해제한다. 어느 쪽이든 결과를 알린다.
        /// </summary>
        public void Tick(double now)
        {
            if (!double.IsFinite(now) || !world.TryGetStop(out FunctionalCartState state) || !state.Processing)
            {
                return;
            }
            bool valid = world.InProgress;
            // A running stop stays untouched while the stage is in progress and now is before
            // StopEndsAt.
            if (valid && now < state.StopEndsAt)
            {
                return;
            }
            world.SetStop(StopCartRules.End(state));
            // Publish receives the state from before End, so the result still names the user and
            // start time of the stop that just ended. Completed is stamped with StopEndsAt rather
            // than now, so a late tick still reports the scheduled end. Request id 0 marks a
            // result that answers no request.
            Publish(state, ledger.NextEventId(), 0, valid ? CartActionOutcome.Completed : CartActionOutcome.Cancelled,
                valid ? CartActionReason.Unspecified : CartActionReason.StageEnded,
                valid ? state.StopEndsAt : now);
        }

        /// <summary>상태가 서버 소유이므로 재시작 때 초기 상태로 되돌린다 — 고정 기호도 사라진다.</summary>
        public void Reset()
        {
            // Only Kind and Upgraded survive. Uses, user, times and output are reset, with
            // OutputItem -1 as the no-item value. Nothing happens when no stop cart exists.
            requests.Reset();
            if (world.TryGetStop(out FunctionalCartState state))
            {
                world.SetStop(new FunctionalCartState
                {
                    Kind = (int)CartKind.Stop,
                    Upgraded = state.Upgraded,
                    OutputItem = -1
                });
            }
        }

        private void Publish(FunctionalCartState state, ulong eventId, uint requestId,
                             CartActionOutcome outcome, CartActionReason reason, double at)
        {
            // Every result goes to all clients through broadcast. A log line records the event and
            // the stop's counters and times.
            broadcast?.Invoke(new Envelope
            {
                Reliable = true,
                CartActionResult = new CartActionResult
                {
                    Context = ledger.Context,
                    EventId = eventId,
                    RequestId = requestId,
                    ClientId = state.UserId,
                    CartKind = (int)CartKind.Stop,
                    Outcome = outcome,
                    Reason = reason,
                    StartedAt = state.StartedAt,
                    EndsAt = state.StopEndsAt,
                    At = at,
                    RewardItemIndex = -1
                }
            });
            UnityEngine.Debug.Log(
                $"stop_cart_{outcome}: event={eventId}, start_event={state.StopEventId}, player={state.UserId}, " +
                $"uses={state.StopUses}, ready_at={state.StopReadyAt}, ends_at={state.StopEndsAt}, reason={reason}");
        }
    }
}
