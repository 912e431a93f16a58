/*
 * Holds the client's copy of the run pushed by the authority and lets only newer, matching data
 * replace it. Apply takes a RunState under high-water marks on run and attempt plus a rising
 * Version. The effect, king-mood, pardon and challenge-progress setters first check their content,
 * then pass the context through Accepts, which can move to a newer attempt before its RunState
 * arrives. Any new attempt clears per-attempt state and the seen-event window, and the events tell
 * listeners.
 */
using System.Collections.Generic;
using CallaDex.Network.Proto;
using CallaDex.Stage;

namespace CallaDex.Network.Advance
{
    public sealed class AdvanceSession
    {
        public const int SeenEventCapacity = 512;
        /// <summary>
        /// The set gives fast lookup and the queue keeps arrival order. Once the queue grows past
        /// 512, the oldest id is dropped from both, so a very old id can pass TryMarkEvent again.
        /// </summary>
        readonly HashSet<ulong> seenEvents = new();
        readonly Queue<ulong> seenOrder = new();
        /// <summary>
        /// These are the highest RunId seen and the highest attempt within it. Only Remember raises
        /// them and only Clear resets them.
        /// </summary>
        uint highestRun, highestAttempt;
        /// <summary>
        /// This is set when Accepts adopted an attempt before its RunState arrived. It lets Apply
        /// take that attempt's RunState even if its Version is not higher.
        /// </summary>
        bool attemptAdopted;
        public RunState Run { get; private set; }
        /// <summary>
        /// Activity follows the stored context, so a stored RunState with RunId 0 leaves Run set
        /// but inactive.
        /// </summary>
        public bool IsRunActive => RunId != 0;
        public bool IsChallengeRun => IsRunActive && Run?.Mode == RunMode.Challenge;
        public EffectsState MovementEffects { get; private set; }
        // 国王心情 Effect（EffectKind.KingExplosion）：独立版本队列，与 MovementEffects 正交。
        // null = 从未收到或已随新尝试清空。
        public EffectsState KingMoodEffects { get; private set; }
        public PardonState Pardons { get; private set; }
        public ChallengeProgress ChallengeProgress { get; private set; }
        public event System.Action ChallengeProgressChanged;
        public double PardonsReceivedAt { get; private set; }
        public EndlessJourneyState Journey { get; } = new();
        public uint RunId => Run?.Context?.RunId ?? 0;
        public uint AttemptId => Run?.Context?.AttemptId ?? 0;
        public AdvanceContext Context => new AdvanceContext { RunId = RunId, AttemptId = AttemptId };
        public event System.Action RunChanged;
        public bool Apply(RunState state)
        {
            if (state == null) return false;
            var rid = state.Context?.RunId ?? 0;
            var attempt = state.Context?.AttemptId ?? 0;
            // 旧 RunId 或旧尝试一律拒收；本局结束后只接更高 RunId。
            var stale = rid != 0 && (rid < highestRun || (rid == highestRun && attempt < highestAttempt));
            // After a RunId 0 state is stored, any run not above the mark is refused, so a late
            // push from the ended run cannot bring it back.
            var stranded = rid != 0 && Run != null && !IsRunActive && rid <= highestRun;
            if (stale || stranded) return false;
            // For example, run 3 attempt 6 over a stored 3/5 counts as new and is taken even if
            // its Version is not higher.
            var newOperationRun = rid > highestRun || (rid != 0 && rid == highestRun && attempt > highestAttempt)
                || (attemptAdopted && rid != 0 && rid == RunId && attempt == AttemptId);
            if (Run != null && state.Version <= Run.Version && !newOperationRun) return false;
            // This compares against the stored ids before they are replaced, so moving to or from
            // run 0 also counts as a new attempt.
            var newAttempt = rid != RunId || attempt != AttemptId;
            // Journey sees both the old and the new state before Run is overwritten.
            Journey.Observe(Run, state);
            Run = state.Clone();
            attemptAdopted = false;
            Remember(rid, attempt);
            if (newAttempt)
            {
                MovementEffects = null; KingMoodEffects = null; Pardons = null; ChallengeProgress = null; ForgetEvents();
                ChallengeProgressChanged?.Invoke();
            }
            RunChanged?.Invoke();
            return true;
        }
        public Admission Classify(AdvanceContext context) => AdvanceGate.Classify(IsRunActive, RunId, AttemptId, context);
        /// <summary>
        /// A FutureAttempt is adopted before the result returns. This clears per-attempt state even
        /// if the caller then rejects the payload for another reason.
        /// </summary>
        public bool Accepts(AdvanceContext context)
        {
            var admission = Classify(context);
            if (admission == Admission.FutureAttempt) AdoptAttempt(context.AttemptId);
            return AdvanceGate.ClientAccepts(admission);
        }
        public bool TryMarkEvent(ulong eventId)
        {
            // Returns true only the first time an id is seen within the window, and 0 is always
            // refused.
            if (eventId == 0 || !seenEvents.Add(eventId)) return false;
            seenOrder.Enqueue(eventId);
            while (seenOrder.Count > SeenEventCapacity) seenEvents.Remove(seenOrder.Dequeue());
            return true;
        }
        public bool ApplyEffects(EffectsState state)
        {
            if (state == null || state.Version == 0) return false;
            var identities = new HashSet<ulong>();
            var ownOverride = new HashSet<(EffectKind, ulong)>();
            foreach (var effect in state.Effects)
            {
                // 国王心情属另一独立版本队列：混入本队列即整版丢弃。
                if (effect.Kind == EffectKind.KingExplosion) return false;
                if (AdvanceContract.CheckEffect(effect) != null || !identities.Add(effect.EffectId)) return false;
                // Each target may have at most one Danger and one SlotSpeed.
                if (effect.Kind is EffectKind.Danger or EffectKind.SlotSpeed && !ownOverride.Add((effect.Kind, effect.TargetClientId))) return false;
            }
            // Accepts runs only after the list passes validation, so an invalid list never causes
            // an attempt to be adopted.
            if (!Accepts(state.Context)) return false;
            // After a new attempt MovementEffects is null, so that attempt's first version is
            // always taken.
            if (MovementEffects != null && state.Version <= MovementEffects.Version) return false;
            MovementEffects = state.Clone();
            return true;
        }

        // 国王心情：独立于 ApplyEffects 的版本队列，只收 KingExplosion，每个 CauseId 只许出现一次。
        public bool ApplyKingMoodEffects(EffectsState state)
        {
            // A missing context, or one with run or attempt 0, is refused before any effect is
            // checked.
            if (state == null || state.Version == 0 || state.Context == null || state.Context.RunId == 0 || state.Context.AttemptId == 0) return false;
            var causes = new HashSet<ulong>();
            foreach (var effect in state.Effects)
            {
                if (effect.Kind != EffectKind.KingExplosion || AdvanceContract.CheckEffect(effect) != null || !causes.Add(effect.CauseId)) return false;
            }
            if (!Accepts(state.Context)) return false;
            if (KingMoodEffects != null && state.Version <= KingMoodEffects.Version) return false;
            KingMoodEffects = state.Clone();
            return true;
        }
        public bool ApplyPardons(PardonState state, double receivedAt)
        {
            if (state == null || state.Version == 0 || !double.IsFinite(receivedAt)) return false;
            var players = new HashSet<ulong>();
            // One bad entry rejects the whole state: id 0, a repeated id, a wait that is not
            // finite or lies outside 0 to 10 seconds, or NextCost above 3.
            foreach (var player in state.Players) if (player.ClientId == 0 || !players.Add(player.ClientId)
                || !float.IsFinite(player.WaitedSeconds) || player.WaitedSeconds < 0 || player.WaitedSeconds > 10 || player.NextCost > 3) return false;
            if (!Accepts(state.Context) || Pardons != null && state.Version <= Pardons.Version) return false;
            Pardons = state.Clone();
            PardonsReceivedAt = receivedAt;
            return true;
        }
        // 挑战进度只前进：BestForwardCm 回退的版本丢弃。
        public bool ApplyChallengeProgress(ChallengeProgress progress)
        {
            // Accepts runs before the mode test, so a future attempt is adopted even when the
            // progress is then refused.
            if (progress == null || !Accepts(progress.Context) || Run?.Mode != RunMode.Challenge) return false;
            // An equal BestForwardCm is still taken and still raises ChallengeProgressChanged.
            if (ChallengeProgress != null && progress.BestForwardCm < ChallengeProgress.BestForwardCm) return false;
            ChallengeProgress = progress.Clone();
            ChallengeProgressChanged?.Invoke();
            return true;
        }
        public void Clear()
        {
            // ChallengeProgressChanged always fires here, but RunChanged fires only if a run was
            // held.
            var changed = Run != null;
            Run = null; MovementEffects = null; KingMoodEffects = null; Pardons = null; ChallengeProgress = null;
            ChallengeProgressChanged?.Invoke();
            Journey.Reset(); highestRun = 0; highestAttempt = 0; attemptAdopted = false;
            ForgetEvents();
            if (changed) RunChanged?.Invoke();
        }
        void AdoptAttempt(uint attempt)
        {
            // The stored RunState is relabelled with the new attempt until that attempt's RunState
            // arrives. Run is set here because FutureAttempt needs an active run.
            var adopted = Run.Clone();
            adopted.Context = new AdvanceContext { RunId = RunId, AttemptId = attempt };
            Run = adopted; MovementEffects = null; KingMoodEffects = null; Pardons = null; ChallengeProgress = null; ChallengeProgressChanged?.Invoke();
            attemptAdopted = true;
            Remember(adopted.Context.RunId, attempt); ForgetEvents();
            RunChanged?.Invoke();
        }
        /// <summary>记录见过的最高 RunId 及其最高 AttemptId（高水位）。</summary>
        void Remember(uint run, uint attempt)
        {
            // With marks at 3/5, Remember(3,7) gives 3/7, Remember(4,1) gives 4/1, and
            // Remember(2,9) changes nothing.
            if (run > highestRun) { highestRun = run; highestAttempt = attempt; }
            else if (run == highestRun && attempt > highestAttempt) highestAttempt = attempt;
        }
        void ForgetEvents() { seenEvents.Clear(); seenOrder.Clear(); }
    }
}
