/*
 * Owns the host's run and attempt state and broadcasts each accepted change through the link as a
 * reliable envelope. AdvanceLedger supplies the run context, event ids and instance ids. Random
 * rolls for stuns and instant harvests come from a RunRandom that exists only between BeginAttempt
 * and the end or reset of the run. Movement buffs, king mood effects, bombs and chest payouts are
 * tracked here and sent either as full snapshots or as one-off messages. Endless and challenge
 * layouts are prepared ahead of time and marked through preparedSegment, so the next BeginAttempt
 * for that segment returns a snapshot instead of resetting the attempt again.
 */
using System;
using System.Collections.Generic;
using CallaDex.BattleRules.Runtime;
using CallaDex.Combat;
using CallaDex.Network.Proto;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network.Advance
{
    /// <summary>
    /// Host-side authority for admitted game facts.
    /// </summary>
    public sealed class AdvanceAuthority : ICombatStuns
    {
        public AdvanceLedger Ledger { get; } = new AdvanceLedger();
        public KingExplosionMoodEffects KingMoodEffects { get; } = new KingExplosionMoodEffects();
        public MovementBuffs MovementBuffs { get; } = new MovementBuffs();
        /// <summary>
        /// Version of the king mood state last broadcast; PublishKingMoodEffects skips any call
        /// where the current version still matches it.
        /// </summary>
        uint publishedKingMoodVersion;
        /// <summary>
        /// Earliest clock time for an unforced king mood publish; each broadcast sets it 0.1 ahead,
        /// which throttles steady Advance ticks.
        /// </summary>
        double nextKingMoodPublishAt;
        readonly IAdvanceLink link;
        readonly Func<double> clock;
        /// <summary>
        /// A segment whose attempt PrepareFlatMap or PrepareChallenge has just begun; the next
        /// BeginAttempt for that same segment clears it and returns a snapshot without starting a
        /// new attempt.
        /// </summary>
        uint preparedSegment;
        ChallengeChunkWindow challengeWindow;
        Func<ulong, uint, int, string> challengeGenerate;
        /// <summary>
        /// The next* fields cache a layout for the segment after the current one, keyed by segment
        /// and clamped player count, so PrepareFlatMap can reuse it instead of generating it again.
        /// </summary>
        uint nextSegment;
        int nextPlayers;
        string layoutJson = "";
        string layoutHash = "";
        string nextLayoutJson = "";
        string nextLayoutHash = "";
        /// <summary>
        /// Keyed by chest id; CommitChestPayout keeps the first payout per chest and ignores later
        /// ones until an attempt reset, run reset or run end clears the map.
        /// </summary>
        readonly Dictionary<int, ChestPayout> chestPayouts = new Dictionary<int, ChestPayout>();
        public AdvanceAuthority(IAdvanceLink link, Func<double> clock)
        {
            // The link is required, but the clock may be null, in which case Now reports 0.
            this.link = link ?? throw new ArgumentNullException("link");
            this.clock = clock;
        }

        public event Action<uint, uint> AttemptBegan;
        public double Now { get { return clock == null ? 0.0 : clock(); } }
        public ulong RunSeed { get; private set; }
        public RunRandom Random { get; private set; }
        public BombRegistry Bombs { get; } = new BombRegistry();
        public ChallengeChunkWindow ChallengeWindow { get { return challengeWindow; } }
        public event Action<IReadOnlyList<ChallengeChunk>> ChallengeWindowChanged;
        public int CommittedTributeLevel { get; set; }
        /// <summary>
        /// Returns either all skippable hits or none. A non-positive count, an inactive run or a
        /// null Random (no attempt begun yet) returns 0 without drawing, so the GatherInstant
        /// stream only advances on real rolls. Example: skippable 3 with a landing sample returns
        /// 3.
        /// </summary>
        public int RollInstantHarvest(ulong player, int nodeId, int skippable)
        {
            if (skippable <= 0 || Random == null || !Ledger.IsRunActive) return 0;
            var sample = Random.Stream(RunStream.GatherInstant).Below(100);
            var landed = GatherUpgradeRules.InstantLands(sample);
            Debug.Log($"[InstantHarvest] run={Ledger.Context.RunId} attempt={Ledger.Context.AttemptId} player={player} node={nodeId} " + $"skippable={skippable} sample={sample} landed={landed}");
            return landed ? skippable : 0;
        }

        /// <summary>
        /// Negative counts are clamped to 0 before the uint cast, so -1 becomes 0 rather than
        /// wrapping to 4294967295. An event id is taken even if the contract check then drops the
        /// message.
        /// </summary>
        public void PublishInstantHarvest(ulong player, int nodeId, int skipped, bool depleted, int yield)
        {
            var result = new CallaDex.Network.Proto.InstantHarvest
            {
                Context = Ledger.Context.Clone(),
                EventId = Ledger.NextEventId(),
                ClientId = player,
                NodeId = nodeId,
                SkippedHits = (uint)Math.Max(0, skipped),
                Depleted = depleted,
                Yield = (uint)Math.Max(0, yield)
            };
            if (AdvanceContract.CheckInstantHarvest(result) != null) return;
            link.Broadcast(new Envelope { InstantHarvest = result });
        }

        /// <summary>
        /// The context must be admitted by the ledger for the active run. After KingMoodEffects
        /// accepts the explosion, its queued events are logged and a forced publish follows.
        /// </summary>
        internal bool BeginKingExplosionMood(AdvanceContext context, ulong explosionId, double explodedAt)
        {
            if (!Ledger.IsRunActive || !AdvanceGate.ServerAccepts(Ledger.Admit(context))) return false;
            if (!KingMoodEffects.Begin(context, explosionId, explodedAt, Now)) return false;
            RecordKingMoodEvents();
            PublishKingMoodEffects(Now, true);
            return true;
        }

        /// <summary>
        /// Called each tick; the publish is forced only when new mood events were drained,
        /// otherwise it waits for the 0.1 throttle.
        /// </summary>
        internal float AdvanceKingExplosionMood(double now)
        {
            if (!Ledger.IsRunActive) return 0f;
            var multiplier = KingMoodEffects.Advance(now);
            var changed = RecordKingMoodEvents();
            PublishKingMoodEffects(now, changed);
            return multiplier;
        }

        /// <summary>
        /// Runs with no active-run check, so BeginRun, BeginAttempt and EndRun can close the
        /// current mood before the ledger changes context.
        /// </summary>
        internal void CancelKingExplosionMood(double now, string reason, bool close)
        {
            KingMoodEffects.CancelActive(now, reason, close);
            RecordKingMoodEvents();
            PublishKingMoodEffects(now, true);
        }

        /// <summary>Snapshot of the active king mood effects.</summary>
        public Envelope CurrentKingMoodEffects()
        {
            // Returns null when the run is inactive, when the snapshot lacks a run or attempt id,
            // or when the ledger no longer admits its context.
            if (!Ledger.IsRunActive) return null;
            var state = KingMoodEffects.Snapshot();
            if (state.Context == null || state.Context.RunId == 0 || state.Context.AttemptId == 0 ||
                !AdvanceGate.ServerAccepts(Ledger.Admit(state.Context))) return null;
            return new Envelope { Reliable = true, KingMoodEffects = state };
        }

        void PublishKingMoodEffects(double now, bool force)
        {
            // The version check comes before force, so even a forced call sends nothing if the
            // state is unchanged since the last broadcast.
            if (publishedKingMoodVersion == KingMoodEffects.Version) return;
            if (!force && now < nextKingMoodPublishAt) return;
            var wire = CurrentKingMoodEffects();
            if (wire == null) return;
            // The version is recorded only after a non-null envelope exists, so a snapshot
            // rejected by CurrentKingMoodEffects is retried on a later call.
            publishedKingMoodVersion = KingMoodEffects.Version;
            nextKingMoodPublishAt = now + 0.1;
            link.Broadcast(wire);
        }

        /// <summary>
        /// Drains queued mood events, gives each a ledger event id so the ids keep the ledger's
        /// sequence, logs it, and reports whether any were drained.
        /// </summary>
        bool RecordKingMoodEvents()
        {
            var events = KingMoodEffects.TakeEvents();
            foreach (var record in events)
            {
                var eventId = Ledger.NextEventId();
                Debug.Log($"[KingExplosionMood] event={eventId} run={record.RunId} attempt={record.AttemptId} explosion={record.ExplosionId} " + $"kind={record.Kind} reason={record.Reason} started_at={record.StartedAt:R} " + $"applied_total={record.AppliedTotal:R} at={record.At:R}");
            }
            return events.Count > 0;
        }

        public bool Stunned(CombatantKind kind, ulong id, double at)
        {
            return MovementBuffs.Stunned(kind, id, at);
        }

        /// <summary>Authority lottery for a completed bump; only granted stuns cross the wire.</summary>
        public bool TryStun(CombatantRef subject, ulong cause, double at)
        {
            if (subject == null || Random == null || !Ledger.IsRunActive) return false;
            // Samples fall in 0 to 99, and the draw happens before the landed check, so every
            // eligible call advances the CombatStun stream whether or not the stun lands.
            var sample = Random.Stream(RunStream.CombatStun).Below(100);
            var landed = AdvanceRules.StunLands(sample);
            Debug.Log($"[CombatStun] run={Ledger.Context.RunId} attempt={Ledger.Context.AttemptId} cause={cause} " +
                      $"subject={subject.Kind}:{subject.Id} sample={sample} landed={landed} at={at:R}");
            if (!landed) return false;
            // An instance id is taken once the roll lands, even if GrantStun then returns null and
            // nothing is published.
            var stun = MovementBuffs.GrantStun(cause, subject, Ledger.NextInstanceId(), at);
            if (stun == null) return false;
            PublishMovementBuffs("stun", stun);
            return true;
        }

        /// <summary>
        /// Unlike TryStun there is no roll. replaced is set to 0 first so every early return still
        /// assigns the out value.
        /// </summary>
        public TimedEffect TrySlow(CombatantRef subject, ulong cause, double at, out ulong replaced)
        {
            replaced = 0;
            if (subject == null || !Ledger.IsRunActive) return null;
            var effect = MovementBuffs.GrantSlow(cause, subject, Ledger.NextInstanceId(), at, out replaced);
            if (effect == null) return null;
            PublishMovementBuffs("slow", effect);
            return effect;
        }

        /// <summary>
        /// No random roll; the grant alone decides, and only a granted stun is logged and
        /// published.
        /// </summary>
        public bool TryChargeStun(CombatantRef subject, ulong cause, double at)
        {
            if (subject == null || !Ledger.IsRunActive) return false;
            var stun = MovementBuffs.GrantChargeStun(cause, subject, Ledger.NextInstanceId(), at);
            if (stun == null) return false;
            Debug.Log($"[CombatStun] run={Ledger.Context.RunId} attempt={Ledger.Context.AttemptId} cause={cause} " +
                      $"subject={subject.Kind}:{subject.Id} charge=true expires={stun.ExpiresAt:R} at={at:R}");
            PublishMovementBuffs("charge_stun", stun);
            return true;
        }

        /// <summary>
        /// Publishes only when MovementBuffs reports that something was removed.
        /// </summary>
        public void ClearCombatEffects(CombatantKind kind, ulong id)
        {
            if (!MovementBuffs.ClearCombatEffects(kind, id)) return;
            PublishMovementBuffs("combat_effects_cleared");
        }

        /// <summary>Speed boon on a prize win.</summary>
        public void ApplySlotMovementBuff(CartActionResult result)
        {
            // Every condition must hold: slot cart, completed outcome, success flag, MoveBuff
            // reward, admitted context and a clean contract check; otherwise nothing is granted.
            if (result == null || result.CartKind != (int)CallaDex.Cart.CartKind.Slot ||
                result.Outcome != CartActionOutcome.Completed || !result.Success ||
                result.Reward != SlotRewardKind.MoveBuff ||
                !AdvanceGate.ServerAccepts(Ledger.Admit(result.Context)) ||
                AdvanceContract.CheckCartActionResult(result) != null) return;
            var effect = MovementBuffs.GrantSlot(result.EventId, result.ClientId,
                Ledger.NextInstanceId(), Now);
            if (effect != null)
                PublishMovementBuffs("slot", effect);
        }

        /// <summary>
        /// Converts the authoritative amount above base into a tribute speed grant.
        /// </summary>
        public void ApplyTributeMovementBuff(TributeResolved result)
        {
            // The result object is modified for the caller. BuffExpiresAt is reset to 0 and set to
            // the effect's expiry only when a grant is made. The magnitude is the amount above a
            // base of 100, for example Total 130 gives 30.
            if (!AdvanceGate.ServerAccepts(Ledger.Admit(result?.Context)) ||
                AdvanceContract.CheckTribute(result) != null) return;
            result.BuffExpiresAt = 0;
            var effect = MovementBuffs.GrantTribute(result.EventId, result.Tier,
                Ledger.NextInstanceId(), Now, result.Total - 100f);
            if (effect == null) return;
            result.BuffExpiresAt = effect.ExpiresAt;
            PublishMovementBuffs("tribute", effect);
        }

        /// <summary>
        /// Expiry uses Now and is broadcast only when Expire reports a change.
        /// </summary>
        public void TickMovementBuffs()
        {
            if (!MovementBuffs.Expire(Now)) return;
            PublishMovementBuffs("expired");
        }

        public void ClearTributeMovementBuff()
        {
            if (!MovementBuffs.ClearTribute()) return;
            PublishMovementBuffs("maintenance");
        }

        public void ForgetMovementBuffs(ulong player)
        {
            if (!MovementBuffs.ForgetPlayer(player)) return;
            PublishMovementBuffs("player_left");
        }

        /// <summary>
        /// Always returns an envelope built from the ledger's current context, even without an
        /// active run.
        /// </summary>
        public Envelope CurrentMovementBuffs()
        {
            return new Envelope { Reliable = true, EffectsState = MovementBuffs.Snapshot(Ledger.Context) };
        }

        /// <summary>
        /// Broadcasts the whole buff snapshot rather than the single effect; the effect only feeds
        /// the log, whose fields fall back to 0 when it is null.
        /// </summary>
        void PublishMovementBuffs(string reason, TimedEffect effect = null)
        {
            link.Broadcast(CurrentMovementBuffs());
            Debug.Log($"[MovementBuff] run={Ledger.Context.RunId} attempt={Ledger.Context.AttemptId} " +
                      $"reason={reason} source={effect?.CauseId ?? 0UL} player={effect?.TargetClientId ?? 0} " +
                      $"rate={effect?.Magnitude ?? 0:R} expires={effect?.ExpiresAt ?? 0:R} version={MovementBuffs.Version}");
        }

        /// <summary>
        /// Only the segment directly after the current one in an active endless run qualifies.
        /// Players are clamped to 1 through 4, so 6 becomes 4. A matching cached segment and count
        /// skips regeneration. Touch and Publish send the new next layout through Snapshot.
        /// </summary>
        public void PrepareNextFlatMap(uint segment, int players)
        {
            if (!Ledger.IsRunActive || Ledger.ToRunState().Mode != RunMode.Endless ||
                segment != Ledger.Segment + 1) return;
            players = Math.Clamp(players, 1, 4);
            if (nextSegment == segment && nextPlayers == players) return;
            nextLayoutJson = EndlessFlatMap.GenerateRuntime(RunSeed, segment, players);
            nextLayoutHash = EndlessFlatMap.Hash(nextLayoutJson);
            nextSegment = segment;
            nextPlayers = players;
            Ledger.Touch();
            Publish();
        }

        void ClearNextMap()
        {
            nextLayoutJson = nextLayoutHash = "";
            nextSegment = 0;
            nextPlayers = 0;
        }

        /// <summary>
        /// Throws for an inactive run, a non-endless run, or a segment not ahead of the ledger's. A
        /// cached layout is reused only when segment and clamped count both match: cached (3, 2)
        /// serves a (3, 2) request, while (3, 3) generates again.
        /// </summary>
        public void PrepareFlatMap(uint segment, int players)
        {
            if (!Ledger.IsRunActive || Ledger.ToRunState().Mode != RunMode.Endless || segment <= Ledger.Segment)
                throw new InvalidOperationException("Ended endless runs and previous segments cannot be restarted");
            players = Math.Clamp(players, 1, 4);
            var prepared = nextSegment == segment && nextPlayers == players;
            var json = prepared ? nextLayoutJson : EndlessFlatMap.GenerateRuntime(RunSeed, segment, players);
            var hash = prepared ? nextLayoutHash : EndlessFlatMap.Hash(json);
            layoutJson = json;
            layoutHash = hash;
            // The cache is cleared before BeginAttempt so the published snapshot carries no stale
            // next layout.
            ClearNextMap();
            // preparedSegment is zeroed so BeginAttempt really starts the attempt, then set so a
            // later BeginAttempt for this segment returns the snapshot instead of resetting it.
            preparedSegment = 0;
            BeginAttempt(segment);
            preparedSegment = segment;
        }

        public void PrepareChallenge(int players)
        {
            if (!Ledger.IsRunActive || Ledger.ToRunState().Mode != RunMode.Challenge)
                throw new InvalidOperationException("Active challenge run required");
            // Builds a new chunk window from the run seed and clamped player count, then uses the
            // same preparedSegment pattern as PrepareFlatMap with segment 1.
            var window = new ChallengeChunkWindow(RunSeed, Math.Clamp(players, 1, 4), challengeGenerate);
            challengeWindow = window;
            Ledger.SetChallengeChunks(window.Chunks);
            preparedSegment = 0;
            BeginAttempt(1);
            preparedSegment = 1;
        }

        /// <summary>
        /// Returns false, with nothing published, when no challenge window exists or AdvanceTo
        /// refuses the index. On success, listeners are notified before Touch and Publish broadcast
        /// the new chunks.
        /// </summary>
        public bool AdvanceChallenge(uint kingIndex)
        {
            if (!Ledger.IsRunActive || challengeWindow == null) return false;
            if (!challengeWindow.AdvanceTo(kingIndex)) return false;
            Ledger.SetChallengeChunks(challengeWindow.Chunks);
            ChallengeWindowChanged?.Invoke(challengeWindow.Chunks);
            Ledger.Touch();
            Publish();
            return true;
        }

        RunState Snapshot()
        {
            // Layout fields are filled only while the run is active, so an ended run's state
            // carries none of them.
            var state = Ledger.ToRunState();
            if (Ledger.IsRunActive)
            {
                state.LayoutJson = layoutJson;
                state.LayoutHash = layoutHash;
                state.NextLayoutJson = nextLayoutJson;
                state.NextLayoutHash = nextLayoutHash;
                state.NextSegment = nextSegment;
            }
            return state;
        }

        public void CommitChestPayout(ChestPayout payout)
        {
            // The caller's payout object is stamped with the context and a new event id before a
            // clone is stored; a duplicate chest id or an inactive run leaves it untouched.
            if (!Ledger.IsRunActive || chestPayouts.ContainsKey(payout.ChestId)) return;
            payout.Context = Ledger.Context;
            payout.EventId = Ledger.NextEventId();
            chestPayouts.Add(payout.ChestId, payout.Clone());
        }

        public ChestPayout ChestPayout(int chestId)
        {
            return chestPayouts.TryGetValue(chestId, out var payout) ? payout.Clone() : null;
        }

        public void PublishChestPayout(int chestId)
        {
            var payout = ChestPayout(chestId);
            // Nothing is sent for a chest with no committed payout.
            if (payout != null) link.Broadcast(new Envelope { Reliable = true, ChestPayout = payout });
        }

        public RunState BeginRun(RunMode mode, bool friendlyFire)
        {
            return BeginRun(mode, friendlyFire, FreshSeed());
        }

        /// <summary>
        /// Mood effects of a still-active run are cancelled before the ledger starts the new run.
        /// Random is set to null, so rolls return their no-roll results until BeginAttempt seeds
        /// it.
        /// </summary>
        public RunState BeginRun(RunMode mode, bool friendlyFire, ulong runSeed)
        {
            if (Ledger.IsRunActive) CancelKingExplosionMood(Now, "run_reset", true);
            Ledger.BeginRun(mode, friendlyFire);
            MovementBuffs.Reset();
            KingMoodEffects.Reset(null, 0);
            layoutJson = layoutHash = "";
            ClearNextMap();
            challengeWindow = null;
            preparedSegment = 0;
            CommittedTributeLevel = 0;
            RunSeed = runSeed;
            Random = null;
            chestPayouts.Clear();
            var state = Publish();
            Debug.Log($"[RunRandom] run={state.Context?.RunId ?? 0} seed={runSeed} encoding=dravivan-rng-v1");
            return state;
        }

        public RunState BeginAttempt(uint segment)
        {
            if (!Ledger.IsRunActive) return null;
            // A prepared segment is consumed here: the flag is cleared and the current state
            // returned with no reset.
            if (preparedSegment == segment)
            {
                preparedSegment = 0;
                return Snapshot();
            }
            // Mood effects are closed under the old context before the ledger begins the new
            // attempt, and are reset afterwards with the new context and attempt start time.
            CancelKingExplosionMood(Now, "attempt_reset", true);
            Ledger.BeginAttempt(segment, Now);
            MovementBuffs.Reset();
            KingMoodEffects.Reset(Ledger.Context, Ledger.ToRunState().AttemptStartedAt);
            AttemptBegan?.Invoke(Ledger.Context.RunId, segment);
            chestPayouts.Clear();
            // Seeded from the run seed and the segment, so each attempt at a given segment of one
            // run starts from the same random streams.
            Random = new RunRandom(RunSeed, segment);
            var state = Publish();
            // Bombs are republished only when Clear reports it removed something.
            if (Bombs.Clear()) PublishBombs();
            PublishKingMoodEffects(Now, true);
            return state;
        }

        public RunState EndRun()
        {
            if (!Ledger.IsRunActive) return null;
            // Mood effects are cancelled before the ledger decides, so they are closed even if
            // EndRun then returns null.
            CancelKingExplosionMood(Now, "run_ended", true);
            if (!Ledger.EndRun()) return null;
            MovementBuffs.Reset();
            ClearNextMap();
            challengeWindow = null;
            chestPayouts.Clear();
            Random = null;
            Bombs.Clear();
            return Publish();
        }

        public void SendRunStateTo(ulong playerId)
        {
            var state = CurrentRunState();
            // Nothing is sent until the ledger has a version.
            if (state != null) link.SendTo(playerId, state);
        }

        /// <summary>Authority spawn of a cart output bomb.</summary>
        public BombState ProduceBomb(ulong cartKind, uint radiusCells)
        {
            // The cart kind is stored as the holder id. An instance id is taken even if Spawn
            // rejects the bomb and null is returned.
            var bomb = new BombState
            {
                InstanceId = Ledger.NextInstanceId(),
                HolderKind = HolderKind.CartOutput,
                HolderId = cartKind,
                RadiusCells = radiusCells
            };
            if (!Bombs.Spawn(bomb)) return null;
            PublishBombs();
            return bomb;
        }

        /// <summary>Hands an existing bomb to a player.</summary>
        public bool HandBombToPlayer(ulong instanceId, ulong playerId)
        {
            if (!Bombs.HandToPlayer(instanceId, playerId)) return false;
            PublishBombs();
            return true;
        }

        // Drops every bomb the leaver holds at the given position, ignites it,
        // then republishes once.
        public (int held, int dropped) DropBombsOfLeaver(ulong playerId, float x, float z, double fuseSeconds)
        {
            // held is counted before dropping; dropped counts only bombs that also ignited, so a
            // leaver holding 3 bombs of which 2 ignite yields (3, 2), published once.
            int held = 0;
            foreach (var b in Bombs.Bombs)
                if (b.HolderKind == HolderKind.Player && b.HolderId == playerId) held++;
            if (held == 0) return (0, 0);
            int dropped = 0;
            foreach (var id in Bombs.DropFromPlayer(playerId, x, z))
                if (Bombs.Ignite(id, Now, fuseSeconds)) dropped++;
            PublishBombs();
            return (held, dropped);
        }

        public Envelope CurrentBombs()
        {
            // Version 0 means the registry has never changed, and null is returned in that case.
            return Bombs.Version == 0
                ? null
                : new Envelope { Reliable = true, BombsState = Bombs.ToProto(Ledger.Context) };
        }

        public Envelope CurrentRunState()
        {
            return Ledger.Version == 0 ? null : Wrap(Snapshot());
        }

        /// <summary>
        /// Draws 8 bytes from the system cryptographic generator and reads them as a ulong run
        /// seed.
        /// </summary>
        static ulong FreshSeed()
        {
            var bytes = new byte[8];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }

        public void PublishBombs() { link.Broadcast(CurrentBombs()); }

        /// <summary>
        /// Broadcasts a clone of the snapshot and returns the snapshot itself to the caller.
        /// </summary>
        RunState Publish()
        {
            var state = Snapshot();
            link.Broadcast(Wrap(state));
            return state;
        }

        static Envelope Wrap(RunState state) { return new Envelope { Reliable = true, RunState = state.Clone() }; }
    }
}
