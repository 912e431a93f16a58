/*
 * Keeps the authority's record of the current run: run and attempt counters, mode, segment,
 * friendly fire and challenge chunks. Version rises on each change. BeginRun and BeginAttempt
 * advance the counters, and Admit checks incoming contexts against them through AdvanceGate.
 * ToRunState packs the record into the RunState that clients apply. Between runs the context is
 * empty, Segment is 0 and FriendlyFire is false.
 */
using System.Collections.Generic;
using CallaDex.Network.Proto;
using CallaDex.Stage;

namespace CallaDex.Network.Advance
{
    public sealed class AdvanceLedger
    {
        readonly List<ChallengeChunk> challengeChunks = new();
        /// <summary>
        /// runId rises once per BeginRun and attemptId once per BeginAttempt. BeginRun does not
        /// reset attemptId, so attempt numbers keep counting across runs.
        /// </summary>
        uint runId, attemptId, segment;
        RunMode mode;
        bool friendlyFire;
        double attemptStartedAt;
        ulong lastEventId, lastInstanceId;
        public bool IsRunActive { get; private set; }
        public bool IsChallengeRun => IsRunActive && mode == RunMode.Challenge;
        public uint Version { get; private set; }
        public bool FriendlyFire => IsRunActive && friendlyFire;
        public uint Segment => IsRunActive ? segment : 0;
        public void SetChallengeChunks(IReadOnlyList<ChallengeChunk> chunks)
        {
            challengeChunks.Clear();
            // Replaces the stored list with clones of the given chunks, so later edits to the
            // caller's objects leave it unchanged.
            foreach (var chunk in chunks) challengeChunks.Add(chunk.Clone());
        }
        public void BeginRun(RunMode runMode, bool friendlyFireAllowed)
        {
            IsRunActive = true;
            runId++;
            segment = 0;
            mode = runMode; friendlyFire = friendlyFireAllowed; attemptStartedAt = 0;
            challengeChunks.Clear();
            Version++;
        }
        public void BeginAttempt(uint segmentNumber, double now)
        {
            attemptId++;
            segment = segmentNumber;
            attemptStartedAt = now;
            Version++;
        }
        /// <summary>
        /// Raises Version with no other change, so the next ToRunState gets past the client's
        /// Version check. Between runs it does nothing.
        /// </summary>
        public void Touch() { if (IsRunActive) Version++; }
        public bool EndRun()
        {
            if (!IsRunActive) return false;
            IsRunActive = false;
            challengeChunks.Clear();
            Version++;
            return true;
        }
        /// <summary>
        /// The first id handed out is 1 and ids only climb, so 0 never appears;
        /// AdvanceSession.TryMarkEvent refuses 0.
        /// </summary>
        public ulong NextEventId() => ++lastEventId;
        public ulong NextInstanceId() => ++lastInstanceId;
        public AdvanceContext Context => IsRunActive
            ? new AdvanceContext{ RunId = runId, AttemptId = attemptId } : new AdvanceContext();
        public Admission Admit(AdvanceContext context) => AdvanceGate.Classify(IsRunActive, runId, attemptId, context);
        public RunState ToRunState()
        {
            // Between runs only the versions are sent. The empty Context reads as run 0 on the
            // client, which then treats the run as inactive.
            if (!IsRunActive) return new RunState{ Version = Version, RulesVersion = AdvanceRules.RulesVersion };
            var challenge = mode == RunMode.Challenge;
            // ChallengeSpeedStep is the last stored chunk's Index minus
            // ChallengeChunkContract.Ahead. It is 0 outside challenge runs or when no chunks are
            // stored.
            var state = new RunState
            {
                Version = Version,
                Context = Context,
                Mode = mode,
                ChunkRulesVersion = challenge ? ChallengeChunkContract.RulesVersion : 0,
                ChallengeSpeedStep = challenge && challengeChunks.Count > 0
                    ? challengeChunks[^1].Index - ChallengeChunkContract.Ahead : 0,
                Segment = segment,
                RulesVersion = AdvanceRules.RulesVersion,
                FriendlyFire = friendlyFire,
                AttemptStartedAt = attemptStartedAt
            };
            if (challenge) state.Chunks.AddRange(challengeChunks);
            return state;
        }
    }
}
