/*
 * Tracks mood-loss effects caused by king explosions within one run attempt, spreading each
 * explosion's fixed loss evenly over a fixed duration. Reset binds the tracker to an attempt.
 * Begin registers an explosion, once per id. Advance is polled with the current time and returns
 * only the loss that has come due since the previous poll. CancelActive stops whatever loss is
 * still pending. Snapshot exports the effects that are still running as an `EffectsState`, and
 * TakeEvents drains the started, completed and cancelled records that the other methods queue.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;

namespace CallaDex.Stage
{
    // 왕 폭파로 받은 사기 손실을, 그 마차에 앉은 사람만의 `EffectsState` 지속 효과로 되살린다.
    public sealed class KingExplosionMoodEffects
    {
        /// <summary>
        /// Each explosion removes TotalLoss over Duration, which is 5 per unit of the caller's
        /// clock.
        /// </summary>
        public const double Duration = 10d;
        public const double TotalLoss = 50d;

        private AdvanceContext context;
        private double attemptStartedAt;
        /// <summary>
        /// Explosions stamped at or before the latest cancel time are refused, so a cancel cannot
        /// be undone by a late Begin.
        /// </summary>
        private double cancelledThrough = double.NegativeInfinity;
        /// <summary>
        /// Stays false until Reset receives a valid context, and becomes false again after a
        /// closing CancelActive.
        /// </summary>
        private bool open;
        public int ActiveCount { get; private set; }
        public uint Version { get; private set; } = 1u;
        /// <summary>
        /// Entries stay here after they complete or are cancelled, which is what blocks reuse of an
        /// id. Only Reset removes them, and iteration runs in ascending id order.
        /// </summary>
        private readonly SortedDictionary<ulong, Effect> history = new SortedDictionary<ulong, Effect>();
        private readonly List<KingExplosionMoodEvent> events = new List<KingExplosionMoodEvent>();

        public void Reset(AdvanceContext current, double startedAt)
        {
            history.Clear();
            events.Clear();
            ActiveCount = 0;
            context = current?.Clone();
            attemptStartedAt = startedAt;
            cancelledThrough = double.NegativeInfinity;
            // A null context, a zero run or attempt id, or a negative or non-finite start leaves
            // the tracker closed, so Begin and Advance do nothing until the next Reset.
            open = current != null && current.RunId != 0 && current.AttemptId != 0 &&
                   double.IsFinite(startedAt) && startedAt >= 0;
            Version++;
        }

        // 같은 시도의 같은 폭파 id는 다시 살리지 않는다.
        public bool Begin(AdvanceContext source, ulong explosionId, double explodedAt, double now)
        {
            // Rejects foreign attempts, zero ids, explosions outside [attemptStartedAt, now],
            // explosions at or before the last cancel, and ids already seen. The rounding test
            // also refuses timestamps so large that adding Duration to them is not exact to within
            // 0.001.
            if (!open || source == null || context.RunId != source.RunId ||
                context.AttemptId != source.AttemptId || explosionId == 0 ||
                !double.IsFinite(explodedAt) || !double.IsFinite(now) ||
                explodedAt < attemptStartedAt || explodedAt <= cancelledThrough || explodedAt > now ||
                !double.IsFinite(explodedAt + Duration) ||
                Math.Abs(explodedAt + Duration - explodedAt - Duration) > 0.001 ||
                history.ContainsKey(explosionId)) return false;
            var effect = new Effect { Id = explosionId, StartedAt = explodedAt };
            history.Add(explosionId, effect);
            ActiveCount++;
            Version++;
            AddEvent(effect, explodedAt, "started", "explosion");
            return true;
        }

        // 이번 호출에서 새로 쌓인 손실의 합을 돌려준다.
        public float Advance(double now)
        {
            if (!open || !double.IsFinite(now)) return 0f;
            var applied = 0d;
            foreach (var effect in history.Values)
            {
                if (!effect.Active) continue;
                // Example: started at 2, now 5, so the ratio is 0.3 and the total due so far is
                // 15. If 10 was already applied, this call contributes 5.
                var ratio = Math.Min(1, Math.Max(0, (now - effect.StartedAt) / Duration));
                var derived = TotalLoss * ratio;
                // A `now` that is earlier than a previous call yields a smaller value and is
                // skipped, so the applied loss never shrinks.
                if (derived <= effect.Applied) continue;
                applied += derived - effect.Applied;
                effect.Applied = derived;
                Version++;
                // Completion fires only once the full 50 has been applied, which happens at or
                // after StartedAt + Duration.
                if (derived < TotalLoss) continue;
                effect.Active = false;
                ActiveCount--;
                AddEvent(effect, now, "completed", "duration_complete");
            }
            return (float)applied;
        }

        // 노선 전환·왕 초기화·공연 종료에서 같은 시도의 미래만 떼어 낸다. 이미 흐른 시간의 수치는
        // history에 남는다.
        public void CancelActive(double now, string reason, bool close = false)
        {
            if (close) open = false;
            // Non-finite times still cancel the active effects but leave the cancel barrier
            // unchanged.
            if (double.IsFinite(now)) cancelledThrough = Math.Max(cancelledThrough, now);
            foreach (var effect in history.Values)
            {
                if (!effect.Active) continue;
                effect.Active = false;
                ActiveCount--;
                Version++;
                AddEvent(effect, now, "cancelled", reason);
            }
        }

        public EffectsState Snapshot()
        {
            var state = new EffectsState { Context = context?.Clone(), Version = Version };
            foreach (var effect in history.Values)
            {
                if (!effect.Active) continue;
                state.Effects.Add(new TimedEffect
                {
                    EffectId = effect.Id, CauseId = effect.Id,
                    Kind = EffectKind.KingExplosion,
                    StartedAt = effect.StartedAt, ExpiresAt = effect.StartedAt + Duration,
                    Magnitude = (float)TotalLoss, Applied = (float)effect.Applied,
                });
            }
            return state;
        }

        public IReadOnlyList<KingExplosionMoodEvent> TakeEvents()
        {
            // Draining hands each event out exactly once. An empty queue returns a shared empty
            // array instead of allocating.
            if (events.Count == 0) return Array.Empty<KingExplosionMoodEvent>();
            var copy = events.ToArray();
            events.Clear();
            return copy;
        }

        private void AddEvent(Effect effect, double at, string kind, string reason) =>
            events.Add(new KingExplosionMoodEvent(context.RunId, context.AttemptId, effect.Id,
                effect.StartedAt, effect.Applied, at, kind, reason));

        private sealed class Effect
        {
            public ulong Id;
            public double StartedAt;
            public double Applied;
            public bool Active = true;
        }
    }
}
