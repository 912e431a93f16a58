/*
 * Keeps the team upgrade state and the last trade result received over the current link, and
 * composes upgrade requests to send to the authority. Bind swaps the subscribed link and clears
 * everything; the copy is also cleared when the run stops being active. Incoming state replaces
 * the copy only after validation, session acceptance and a staleness check, and listeners then get
 * Changed or TradeResolved. Queries fall back to new-run defaults until state arrives.
 */
using System;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    public static class TeamUpgradesHub
    {
        private static IAdvanceLink link;
        private static TeamUpgradesState state;
        /// <summary>
        /// Pre-incremented per request, so ids start at 1 after each Clear and 0 can mean that
        /// nothing was sent.
        /// </summary>
        private static uint nextRequestId;

        public static event Action Changed;
        public static event Action<TradeResult> TradeResolved;

        public static uint TeamVersion => state?.TeamVersion ?? 0;

        public static uint Version => state?.Version ?? 0;

        public static TradeResult LastResult { get; private set; }

        public static TeamUpgradeStage Stage(TeamUpgradeKind kind)
        {
            if (state != null)
            {
                foreach (var stage in state.Stages)
                {
                    if (stage.Kind == kind)
                    {
                        // Returns a clone, so callers can't edit the stored state.
                        return stage.Clone();
                    }
                }
            }

            return TeamUpgradeAuthority.NewRun(kind);
        }

        public static bool Unlocked(TeamUpgradeKind kind)
        {
            if (state != null)
            {
                foreach (var stage in state.Stages)
                {
                    if (stage.Kind == kind)
                    {
                        return !stage.ConfirmedLocked;
                    }
                }
            }

            // Before any state arrives, a kind counts as unlocked unless it requires an unlock.
            return !TeamUpgradeAuthority.RequiresUnlock(kind);
        }

        public static uint Confirmed(TeamUpgradeKind kind)
        {
            if (state != null)
            {
                foreach (var stage in state.Stages)
                {
                    if (stage.Kind == kind)
                    {
                        return stage.Confirmed;
                    }
                }
            }

            return 0;
        }

        public static void Bind(IAdvanceLink current)
        {
            // Rebinding the same link is a no-op, which matters because TeamUpgradesReceiver calls
            // this every frame; a real change drops the old link's state.
            if (ReferenceEquals(link, current))
            {
                return;
            }

            if (link != null)
            {
                link.Received -= Receive;
                link.Session.RunChanged -= OnRunChanged;
            }

            link = current;
            Clear();
            if (link != null)
            {
                link.Received += Receive;
                link.Session.RunChanged += OnRunChanged;
            }
        }

        private static void OnRunChanged()
        {
            if (link?.Session.IsRunActive != true)
            {
                Clear();
            }
        }

        public static void Clear()
        {
            state = null;
            LastResult = null;
            nextRequestId = 0;
            Changed?.Invoke();
        }

        public static void Receive(Envelope envelope)
        {
            if (envelope == null || link == null)
            {
                return;
            }

            if (envelope.PayloadCase == Envelope.PayloadOneofCase.TeamUpgradesState)
            {
                var update = envelope.TeamUpgradesState;
                // A non-null check result or an unaccepted context rejects the update. Within the
                // same run and attempt, a version that isn't above the stored one is stale. E.g.
                // with stored version 7, version 7 or 3 from the same attempt is dropped, but
                // version 3 from a new attempt replaces it.
                if (AdvanceContract.CheckTeamUpgrades(update) != null
                    || !link.Session.Accepts(update.Context)
                    || (state != null && update.Version <= state.Version
                        && SameAttempt(state.Context, update.Context)))
                {
                    return;
                }

                state = update.Clone();
                Changed?.Invoke();
                return;
            }

            if (envelope.PayloadCase == Envelope.PayloadOneofCase.TradeResult)
            {
                var result = envelope.TradeResult;
                if (AdvanceContract.CheckTradeResult(result) != null
                    || !link.Session.Accepts(result.Context))
                {
                    return;
                }

                LastResult = result.Clone();
                // The stored result and the one handed to listeners are separate clones, so a
                // handler can't alter LastResult.
                TradeResolved?.Invoke(LastResult.Clone());
            }
        }

        private static bool SameAttempt(AdvanceContext a, AdvanceContext b)
        {
            return (a?.RunId ?? 0) == (b?.RunId ?? 0)
                && (a?.AttemptId ?? 0) == (b?.AttemptId ?? 0);
        }

        public static TeamUpgradeRequest ComposeRequest(
            TeamUpgradeKind kind,
            TradeAction action)
        {
            // Returns null when no run is active, when the kind is outside Sword to Bow, or when
            // the action is neither Purchase nor Unlock.
            if (link?.Session.IsRunActive != true
                || (int)kind < (int)TeamUpgradeKind.Sword
                || (int)kind > (int)TeamUpgradeKind.Bow
                || (action != TradeAction.Purchase && action != TradeAction.Unlock))
            {
                return null;
            }

            var stage = Stage(kind);
            var expected = stage.Pending;
            // A pending-locked stage can only be unlocked, so a purchase on it becomes an unlock
            // request.
            if (stage.PendingLocked)
            {
                action = TradeAction.Unlock;
            }

            if (action == TradeAction.Unlock)
            {
                if (!stage.PendingLocked)
                {
                    return null;
                }

                // Unlock requests carry stage 0 and ask to flip the locked flag from true to
                // false.
                return new TeamUpgradeRequest
                {
                    RequestId = ++nextRequestId,
                    Kind = kind,
                    Action = action,
                    ExpectedStage = 0,
                    TargetStage = 0,
                    TeamVersion = TeamVersion,
                    Context = link.Session.Context,
                    ExpectedLocked = stage.PendingLocked,
                    TargetLocked = !stage.PendingLocked
                };
            }

            // A purchase asks to move exactly one stage past the pending one, e.g. pending 2 gives
            // expected 2 and target 3, and carries the last team version seen.
            return new TeamUpgradeRequest
            {
                RequestId = ++nextRequestId,
                Kind = kind,
                Action = action,
                ExpectedStage = expected,
                TargetStage = expected + 1,
                TeamVersion = TeamVersion,
                Context = link.Session.Context
            };
        }

        public static uint Purchase(TeamUpgradeKind kind)
        {
            return Send(kind, TradeAction.Purchase);
        }

        public static uint Refund(TeamUpgradeKind kind)
        {
            return Send(kind, TradeAction.Refund);
        }

        /// <summary>
        /// Returns the sent request's id, or 0 when ComposeRequest refused.
        /// </summary>
        private static uint Send(TeamUpgradeKind kind, TradeAction action)
        {
            var request = ComposeRequest(kind, action);
            if (request == null)
            {
                return 0;
            }

            link.SendToAuthority(new Envelope { TeamUpgradeRequest = request });
            return request.RequestId;
        }
    }
}
