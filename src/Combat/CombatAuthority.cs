/*
 * Arbitrates player combat on the server. It admits attack requests, schedules melee strikes and
 * bow arrows, and resolves them against players, bandits and bosses. It also tracks player health,
 * recovery and bandit pursuit, and broadcasts events and state snapshots. HandleRequest turns
 * melee requests into pending strikes and bow requests into draw state or flying arrows. Tick
 * later merges due strikes, world damage, behaviors and arrow impacts into time-ordered slices and
 * resolves each slice in turn. Bandit and boss attacks enter through TryResolveBanditAttack,
 * PrepareBanditAttack and ResolveBossStrike, which write into the same health, attacker and
 * pursuit dictionaries the player paths use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Cart;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;

namespace CallaDex.Combat
{
    public sealed class CombatAuthority
    {
        /// <summary>
        /// Read without a null check whenever melee or arrow damage is computed, so it has to be
        /// assigned before any strike or arrow resolves.
        /// </summary>
        public WeaponStages WeaponStages { get; set; }
        /// <summary>
        /// Optional. Every use goes through a null-conditional or a null check, so without it no
        /// one is stunned, slowed or charge-stunned and no combat effects are cleared.
        /// </summary>
        public ICombatStuns Stuns { get; set; }

        private readonly AdvanceLedger ledger;
        private readonly ICombatWorld world;
        private readonly Func<bool> isMaintenance;
        private readonly Func<AdvanceContext, CombatState> compose;
        /// <summary>
        /// Delivers to one player only and is used just for rejection events; when null, rejections
        /// are not sent.
        /// </summary>
        private readonly Action<ulong, Envelope> sendTo;
        /// <summary>
        /// Carries every combat event, arrow event and state snapshot; BroadcastState returns early
        /// while it is null.
        /// </summary>
        private readonly Action<Envelope> broadcast;
        /// <summary>
        /// Per-player cooldown, last accepted request id and bow draw time; an entry is created by
        /// the first request that passes the id check.
        /// </summary>
        private readonly Dictionary<ulong, Attacker> attackers =
            new Dictionary<ulong, Attacker>();
        /// <summary>
        /// Stored health per player; a player with no entry reads as full health through HealthOf.
        /// </summary>
        private readonly Dictionary<ulong, Health> health = new Dictionary<ulong, Health>();
        /// <summary>
        /// Players the world last reported as not alive; TickRecovery skips them and
        /// ObserveRevivals restores them when they reappear alive.
        /// </summary>
        private readonly HashSet<ulong> downed = new HashSet<ulong>();
        /// <summary>
        /// Bandit ids chasing each player, in the order CombatRecovery.PursuersByPlayer produced
        /// them; a player with no pursuers has no entry.
        /// </summary>
        private readonly Dictionary<ulong, List<ulong>> pursuers = new Dictionary<ulong, List<ulong>>();
        /// <summary>
        /// Scratch snapshot of the health keys for TickRecovery, so the loop can write values back
        /// into health while walking the players.
        /// </summary>
        private readonly List<ulong> recovering = new List<ulong>();
        /// <summary>
        /// Melee strikes accepted but not yet due; Tick removes each one whose StrikeAt is at or
        /// before its clock.
        /// </summary>
        private readonly List<PendingStrike> pending = new List<PendingStrike>();
        /// <summary>
        /// Arrows in flight; each is removed when Tick finds its end or when it is cancelled.
        /// </summary>
        private readonly List<FlyingArrow> arrows = new List<FlyingArrow>();
        /// <summary>
        /// Incremented only when BroadcastState builds the snapshot itself, so a composed snapshot
        /// leaves it untouched.
        /// </summary>
        private uint stateVersion;
        /// <summary>
        /// Time of the last recovery-driven broadcast, used to throttle those broadcasts.
        /// </summary>
        private double lastRecoverySent;
        /// <summary>
        /// Pre-incremented per fired arrow, so the first arrow gets id 1; Reset does not rewind it.
        /// </summary>
        private ulong nextArrowId;
        /// <summary>
        /// Latest clock seen by HandleRequest or Tick; CancelArrows uses it as the earliest end
        /// time for an arrow it cancels.
        /// </summary>
        private double lastNow;
        /// <summary>
        /// Cleared by EndStage and set again by BeginStage or Reset; while false BowReady fails, so
        /// draws are refused and open draws get cancelled.
        /// </summary>
        private bool bowEnabled = true;
        /// <summary>
        /// Shared scratch list refilled by ObserveRevivals, IsCombatAlive and TrySelectTarget; each
        /// clears it first, so its contents do not survive a call to another of them.
        /// </summary>
        private readonly List<StrikeCandidate> candidates = new List<StrikeCandidate>();
        /// <summary>
        /// Example: recovery changes at 5.03 after a send at 5.00 are held back, since 0.03 &lt;
        /// 0.1, unless some player reached full health in that step.
        /// </summary>
        public const double RecoverySendSeconds = 0.1;

        /// <summary>
        /// Ledger and world are required. Compose, when given, replaces the built-in snapshot in
        /// BroadcastState, and isMaintenance returning true turns off player-on-player damage.
        /// </summary>
        public CombatAuthority(
            AdvanceLedger ledger,
            ICombatWorld world,
            Action<ulong, Envelope> sendTo,
            Action<Envelope> broadcast,
            Func<AdvanceContext, CombatState> compose = null,
            Func<bool> isMaintenance = null)
        {
            this.ledger = ledger ?? throw new ArgumentNullException(nameof(ledger));
            this.world = world ?? throw new ArgumentNullException(nameof(world));
            this.isMaintenance = isMaintenance;
            this.sendTo = sendTo;
            this.broadcast = broadcast;
            this.compose = compose;
        }

        /// <summary>
        /// Number of melee strikes still waiting for their strike time.
        /// </summary>
        public int PendingCount => pending.Count;
        // With friendly fire off a player strike is as inert as a friendly arrow.
        private bool PlayerDamageAllowed => ledger.FriendlyFire && !(isMaintenance?.Invoke() ?? false);
        /// <summary>
        /// Reads through HealthOf, so an unknown player reports 50.
        /// </summary>
        public float HpOf(ulong playerId) { return HealthOf(playerId).Hp; }
        public IReadOnlyList<ulong> PursuersOf(ulong playerId)
        {
            // Returns the stored list itself, not a copy; an unknown player gets an empty array.
            return pursuers.TryGetValue(playerId, out var list) ? list : Array.Empty<ulong>();
        }
        public double LastCombatEndOf(ulong playerId) => HealthOf(playerId).Recovery.LastCombatEndAt;
        /// <summary>
        /// Sets hp and starts a fresh recovery already marked as damaged at the given time, so
        /// regeneration counts from at.
        /// </summary>
        public void SetHpForTest(ulong playerId, float hp, double at)
        {
            var value = HealthOf(playerId);
            value.Hp = hp;
            value.Recovery = CombatRecovery.Start(hp);
            value.Recovery.Damaged(at, hp);
            health[playerId] = value;
        }

        /// <summary>
        /// Request ids must rise strictly per player, and id 0 is refused. The id is recorded
        /// before validation, so a request rejected later still uses up its id, and a resend with
        /// the same id is dropped with no rejection message.
        /// </summary>
        public bool HandleRequest(ulong playerId, AttackRequest request, double now)
        {
            if (request == null || playerId == 0) return false;
            // Requests whose context the ledger does not admit are dropped silently, before any
            // attacker state is touched.
            if (!AdvanceGate.ServerAccepts(ledger.Admit(request.Context))) return false;
            // A missing entry yields a default Attacker: no cooldown, LastRequestId 0 and no draw.
            attackers.TryGetValue(playerId, out var attacker);
            if (request.RequestId == 0 || request.RequestId <= attacker.LastRequestId) return false;
            attacker.LastRequestId = request.RequestId;
            attackers[playerId] = attacker;
            lastNow = now;
            // Bow requests bypass TryValidate and the melee cooldown; HandleBow applies its own
            // checks and relies on the attacker entry stored just above.
            if (request.Kind == AttackKind.BowDraw || request.Kind == AttackKind.BowRelease || request.Kind == AttackKind.BowCancel)
            {
                bool accepted = HandleBow(playerId, request, now);
                if (!accepted)
                {
                    var rejected = Rejected(playerId, request.RequestId);
                    // Bow rejections are tagged with weapon 5, the weapon id BowReady demands,
                    // while melee rejections leave the weapon unset.
                    rejected.Weapon = 5;
                    sendTo?.Invoke(playerId, new Envelope { CombatEvent = rejected });
                }
                return accepted;
            }
            if (!TryValidate(playerId, request, now, attacker.NextAttackAt, out double start, out int weapon))
            {
                sendTo?.Invoke(playerId, new Envelope { CombatEvent = Rejected(playerId, request.RequestId) });
                return false;
            }
            // Example: a start of 10.0 blocks the next melee start until 11.0 and schedules the
            // hit at 10.18; the yaw is folded once here and Tick uses the stored value.
            attacker.NextAttackAt = start + 1;
            attackers[playerId] = attacker;
            pending.Add(new PendingStrike(playerId, request.RequestId, start + 0.18, MeleeStrikeRules.FoldYaw(request.AimYaw), weapon));
            return true;
        }

        /// <summary>
        /// Behaviors due at exactly now are included in this pass.
        /// </summary>
        public void Tick(double now) => Tick(now, false);

        /// <summary>
        /// Same pass as Tick, except behaviors due exactly at now are not pushed into it; only
        /// strictly earlier ones run.
        /// </summary>
        public void TickDamage(double now) => Tick(now, true);

        /// <summary>
        /// Revivals are observed first, so revived players count as alive for this pass. Each due
        /// item becomes a prepare function that returns its resolve action, and strikes prepare by
        /// selecting a target. The loop then takes the earliest of the next queued group and the
        /// next arrow end, resolves that slice and traces arrows again against fresh candidates, so
        /// a hit or death in one slice is visible to the next.
        /// </summary>
        private void Tick(double now, bool beforeEnd)
        {
            // A NaN or infinite clock is ignored entirely, leaving pending strikes and arrows
            // untouched.
            if (!double.IsFinite(now)) return;
            bool changed = ObserveRevivals(now);
            lastNow = now;
            // Draws made invalid since the last tick, for example by a weapon change, death or
            // lost position, are cleared before anything resolves.
            changed |= CancelInvalidDraws();
            var queue = new EventQueue<Func<Action>>();
            // Breaks ties between events with the same time and phase, in the order they were
            // pushed; it keeps counting through the slice loop below.
            ulong sequence = 0;
            foreach (var strike in pending.Where(s => s.StrikeAt <= now))
            {
                var moment = strike;
                // The target is picked when this outer function runs during its slice, not at
                // queue time, so it sees the world as it is at that moment.
                queue.Push(new EventOrderKey(moment.StrikeAt, EventPhase.Damage, sequence++, moment.PlayerId),
                    () =>
                    {
                        bool found = TrySelectTarget(moment, out var target);
                        return () => changed |= Resolve(moment, found, target);
                    });
            }
            // Removal uses the same condition as the Where above, so each due strike is queued
            // exactly once.
            pending.RemoveAll(s => s.StrikeAt <= now);
            // The world may add its own due damage to the same queue, and this authority is passed
            // along with it.
            if (world is ICombatDamageWorld damageQueues) damageQueues.QueueDueDamage(now, this, queue);
            if (world is ICombatBehaviorWorld behaviorWorld)
            {
                var behaviors = new EventQueue<Action>();
                behaviorWorld.QueueDueBehaviors(now, behaviors);
                // A behavior has nothing to prepare, so it is wrapped as a function that just
                // returns it.
                foreach (var entry in behaviors.DrainDue(now))
                    if (!beforeEnd || entry.Key.At < now)
                        queue.Push(entry.Key, () => entry.Item);
            }
            // The first key of the head group is taken as the time of that whole group.
            var groups = new Queue<List<(EventOrderKey Key, Func<Action> Action)>>(queue.DrainGroups(now));
            while (true)
            {
                // A fresh list per slice reflects strikes resolved in earlier slices, and nested
                // refills of the shared candidates list cannot disturb it.
                List<StrikeCandidate> frameCandidates = new List<StrikeCandidate>();
                world.CollectCandidates(frameCandidates);
                for (int index = 0; index < frameCandidates.Count; index++)
                {
                    var candidate = frameCandidates[index];
                    // Players at zero stored health become non-alive candidates, so arrow checks
                    // treat them as dead even if the world still reports them alive.
                    if (candidate.Kind == CombatTargetKind.Player && HealthOf(candidate.Id).Hp <= 0)
                        frameCandidates[index] = new StrikeCandidate(candidate.Kind, candidate.Id, candidate.Position, false);
                }
                var arrowEnds = new List<(FlyingArrow Flying, ArrowIntersection End)>();
                var obstacles = new ArrowObstacleField();
                var arrowWorld = world as IArrowCombatWorld;
                // Obstacles are gathered only when an arrow is in flight and the world supports
                // arrow obstacles; otherwise the field stays empty.
                if (arrows.Count > 0 && arrowWorld != null) arrowWorld.CollectArrowObstacles(obstacles);
                foreach (var flying in arrows)
                {
                    // Each arrow is traced from its CheckedAt to now. The terrain test comes from
                    // the arrow world when there is one, and otherwise from the melee blocking
                    // test. No value means the arrow has no end before now.
                    var end = ArrowRules.Advance(
                        flying.Trajectory, flying.CheckedAt, now, frameCandidates, PlayerDamageAllowed,
                        arrowWorld != null ? new Func<int, int, bool>(arrowWorld.IsArrowTerrainBlocked) : new Func<int, int, bool>(world.IsStrikeBlocked),
                        obstacles.Contains);
                    if (end.HasValue) arrowEnds.Add((flying, end.Value));
                }
                double arrowAt = arrowEnds.Count > 0 ? arrowEnds.Min(p => p.End.At) : double.PositiveInfinity;
                double queuedAt = groups.Count > 0 ? groups.Peek()[0].Key.At : double.PositiveInfinity;
                // The slice is whichever comes first, the next arrow end or the next queued group;
                // when both are infinite nothing is due and the loop stops.
                double slice = Math.Min(arrowAt, queuedAt);
                if (double.IsPositiveInfinity(slice)) break;
                // The queued group joins this slice only when it sits at exactly this time and, if
                // arrows also end now, only when it is a Damage group. Example: an arrow ending at
                // 12.0 while a behavior group sits at 12.0 resolves alone first, and the behavior
                // group is taken on the next pass.
                var entries = queuedAt != slice || arrowAt == slice && groups.Peek()[0].Key.Phase != EventPhase.Damage
                    ? new List<(EventOrderKey Key, Func<Action> Action)>()
                    : groups.Dequeue();
                for (int index = 0; index < entries.Count; index++)
                {
                    var entry = entries[index];
                    // Renumbering from the running counter keeps sequence numbers unique and in
                    // push order across the group and the arrow entries added below.
                    entries[index] = (new EventOrderKey(entry.Key.At, entry.Key.Phase, sequence++, entry.Key.Target), entry.Action);
                }
                foreach (var ended in arrowEnds.Where(p => p.End.At == slice))
                {
                    var flying = ended.Flying;
                    var end = ended.End;
                    // Removing the arrow here keeps it out of the next pass's flight checks, so
                    // each pass consumes something and the loop moves forward.
                    arrows.Remove(flying);
                    entries.Add((new EventOrderKey(slice, EventPhase.Damage, sequence++, flying.Trajectory.ShooterId),
                        () =>
                        {
                            return () => changed |= ResolveArrow(flying, end);
                        }));
                }
                entries.Sort((a, b) => a.Key.CompareTo(b.Key));
                // For a Damage slice every entry is prepared first, so all simultaneous strikes
                // pick targets against the same pre-damage state; only then do the actions run,
                // and a null action is skipped.
                if (entries[0].Key.Phase == EventPhase.Damage)
                    foreach (var action in entries.Select(entry => entry.Action()).ToArray()) action?.Invoke();
                else
                // Fresh read-only observation cannot see mutations until its
                // action runs, so prepare each strike immediately before it.
                    foreach (var entry in entries) entry.Action()?.Invoke();
                // Arrows still flying have been checked up to this slice, so the next pass traces
                // them only from here on.
                foreach (var ended in arrows) ended.CheckedAt = Math.Max(ended.CheckedAt, slice);
            }
            // After the loop every surviving arrow counts as checked up to now, so the next tick
            // starts where this one ended.
            foreach (var remaining in arrows) remaining.CheckedAt = Math.Max(remaining.CheckedAt, now);
            // Damage and deaths in this tick can invalidate draws, so draws are checked again
            // before the single state broadcast.
            changed |= CancelInvalidDraws();
            if (changed) BroadcastState();
            // Recovery runs last, after damage has been applied, and sends its own throttled
            // broadcast.
            TickRecovery(now);
        }

        /// <summary>
        /// Public form of ApplyPursuit that also broadcasts when anything changed.
        /// </summary>
        public bool UpdatePursuit(double now, IEnumerable<(ulong BanditId, ulong PlayerId)> targets)
        {
            bool changed = ApplyPursuit(now, targets);
            if (changed) BroadcastState();
            return changed;
        }

        /// <summary>
        /// The given pairs are taken as the complete new pursuit picture. Every player present now
        /// or before is visited in ascending id order, recovery is told whether they are pursued,
        /// and stored lists are replaced or dropped to match. Returns whether health or any list
        /// changed.
        /// </summary>
        private bool ApplyPursuit(double now, IEnumerable<(ulong BanditId, ulong PlayerId)> targets)
        {
            if (!double.IsFinite(now)) return false;
            var observed = CombatRecovery.PursuersByPlayer(targets);
            // With nothing observed and nothing stored no player can change, so recovery is not
            // touched.
            if (observed.Count == 0 && pursuers.Count == 0) return false;
            var players = new SortedSet<ulong>(observed.Keys);
            players.UnionWith(pursuers.Keys);
            bool changed = false;
            foreach (var playerId in players)
            {
                var pursuersNow = observed.TryGetValue(playerId, out var value) ? value : new List<ulong>();
                var stored = HealthOf(playerId);
                // SetPursued may adjust hp as well as the recovery clock, which is why hp is
                // passed by reference and the copy is stored back when it reports a change.
                if (stored.Recovery.SetPursued(ref stored.Hp, 50f, now, pursuersNow.Count > 0))
                {
                    health[playerId] = stored;
                    changed = true;
                }
                // The comparison is order-sensitive, so the same bandits in a different order also
                // count as a change.
                if (!(pursuers.TryGetValue(playerId, out var current)
                    ? current.SequenceEqual(pursuersNow)
                    : pursuersNow.Count == 0))
                {
                    changed = true;
                    if (pursuersNow.Count == 0) pursuers.Remove(playerId);
                    else pursuers[playerId] = pursuersNow;
                }
            }
            return changed;
        }

        /// <summary>
        /// Combat effects on the bandit are cleared in every case, even when it pursues no one.
        /// Pursuit is rebuilt only if some list holds the bandit, the return tells whether anything
        /// changed, and no state broadcast is sent here.
        /// </summary>
        public bool RemoveBanditPursuer(ulong banditId, double at)
        {
            Stuns?.ClearCombatEffects(CombatantKind.Bandit, banditId);
            if (!pursuers.Values.Any(list => list.Contains(banditId))) return false;
            return ApplyPursuit(at, CurrentPursuits().Where(target => target.BanditId != banditId));
        }
        /// <summary>
        /// Rebuilds pursuit without the player, so every bandit chasing them is dropped and their
        /// recovery is told they are no longer pursued.
        /// </summary>
        private void RemovePlayerPursuit(ulong playerId, double at)
        {
            ApplyPursuit(at, CurrentPursuits().Where(target => target.PlayerId != playerId));
        }
        /// <summary>
        /// Flattens the stored lists back into (bandit, player) pairs, the shape ApplyPursuit
        /// takes.
        /// </summary>
        private IEnumerable<(ulong BanditId, ulong PlayerId)> CurrentPursuits()
        {
            return pursuers.SelectMany(pair => pair.Value.Select(banditId => (banditId, pair.Key)));
        }

        /// <summary>
        /// Runs only while the run is active. Each non-downed player's recovery is advanced to now.
        /// A broadcast follows when something changed and either some changed player is now at 50
        /// hp or the throttle interval has passed.
        /// </summary>
        private void TickRecovery(double now)
        {
            if (!ledger.IsRunActive || health.Count == 0) return;
            recovering.Clear();
            recovering.AddRange(health.Keys);
            bool changed = false;
            bool completed = false;
            foreach (var playerId in recovering)
            {
                // Downed players are frozen until revived, so they regain nothing while down.
                if (downed.Contains(playerId)) continue;
                var stored = health[playerId];
                if (stored.Recovery.Advance(ref stored.Hp, 50f, now))
                {
                    completed |= stored.Hp >= 50f;
                    changed = true; health[playerId] = stored;
                }
            }
            if (!changed || !completed && now - lastRecoverySent < RecoverySendSeconds) return;
            lastRecoverySent = now;
            BroadcastState();
        }

        /// <summary>
        /// Sets hp to zero directly, without protection or dodge checks, marks the damage time,
        /// frees bandits targeting the player and drops their pursuit. Returns the hp held before
        /// the blast; no event or state is broadcast here.
        /// </summary>
        public float KillByBlast(ulong playerId, double at)
        {
            var stored = HealthOf(playerId);
            float before = stored.Hp;
            stored.Hp = 0;
            stored.Recovery.Damaged(at, 0);
            health[playerId] = stored;
            (world as IBanditCombatWorld)?.ReleaseBanditTargets(playerId);
            RemovePlayerPursuit(playerId, at);
            return before;
        }
        public void PublishState() => BroadcastState();
        /// <summary>
        /// Resets the player to 50 hp with 1.5 seconds of protection and a fresh recovery, and
        /// clears their down and pursuit state; nothing is broadcast, so clients learn of it only
        /// through a later PublishState or other broadcast.
        /// </summary>
        public void CompleteRevival(ulong playerId, double at)
        {
            if (!double.IsFinite(at)) return;
            downed.Remove(playerId);
            pursuers.Remove(playerId);
            health[playerId] = new Health
            {
                Hp = 50f,
                ProtectedUntil = at + 1.5,
                Recovery = CombatRecovery.Start(50f)
            };
        }
        /// <summary>
        /// Arrows are cancelled first, which broadcasts their Miss events and ends, before the
        /// player's records go; the player's pending strikes are discarded without events.
        /// </summary>
        public void Forget(ulong playerId)
        {
            CancelArrows(playerId);
            attackers.Remove(playerId);
            health.Remove(playerId);
            downed.Remove(playerId);
            pursuers.Remove(playerId);
            recovering.Remove(playerId);
            pending.RemoveAll(strike => strike.PlayerId == playerId);
        }

        /// <summary>
        /// Clears all per-player state and arrows, then broadcasts the resulting state; the state
        /// version and arrow id counters keep counting.
        /// </summary>
        public void Reset()
        {
            CancelArrows();
            bowEnabled = true;
            attackers.Clear();
            pending.Clear();
            health.Clear();
            downed.Clear();
            pursuers.Clear();
            lastRecoverySent = 0;
            BroadcastState();
        }

        /// <summary>
        /// Health is a struct, so this returns a copy, and unknown players get a fresh 50 hp value
        /// that is not stored. Every writer must put its copy back into health for a change to
        /// last.
        /// </summary>
        private Health HealthOf(ulong playerId)
            => health.TryGetValue(playerId, out var value) ? value : new Health { Hp = 50f, Recovery = CombatRecovery.Start(50f) };

        /// <summary>
        /// Example: a player holding weapon 5 who is alive, not using a slot and has a known
        /// position can draw; switching weapon makes this false and CancelInvalidDraws drops the
        /// draw.
        /// </summary>
        private bool BowReady(ulong id)
            => bowEnabled && world.TryGetAttackWeapon(id, out int weapon) && weapon == 5 && HealthOf(id).Hp > 0 && !SlotOccupancy.IsUsing(id) && world.TryGetPosition(id, out _);

        /// <summary>
        /// A BowDrawnAt of 0 means no draw, so a non-positive clock is refused, because a draw
        /// stamped at 0 could not be told apart from none. Cancel is accepted in any state, even
        /// while stunned.
        /// </summary>
        private bool HandleBow(ulong id, AttackRequest request, double now)
        {
            if (!double.IsFinite(now) || now <= 0) return false;
            // HandleRequest always stores the entry before calling here, so this lookup finds it.
            var attacker = attackers[id];
            if (request.Kind == AttackKind.BowCancel)
            {
                attacker.BowDrawnAt = 0;
                attackers[id] = attacker;
                BroadcastState();
                return true;
            }
            if (Stuns?.Stunned(CombatantKind.Player, id, now) ?? false) return false;
            if (!BowReady(id))
            {
                // Failing readiness also clears any draw it invalidated, with a broadcast if one
                // was open.
                if (CancelInvalidDraws()) BroadcastState();
                return false;
            }
            if (request.Kind == AttackKind.BowDraw)
            {
                // Example: with NextAttackAt 11.0 a draw at 10.9 is accepted, since 10.9 ≥ 10.85,
                // while one at 10.8 is refused; a second draw while one is open is refused too.
                if (attacker.BowDrawnAt != 0 || now < attacker.NextAttackAt - 0.15)
                    return false;
                attacker.BowDrawnAt = now;
                attackers[id] = attacker;
                BroadcastState();
                return true;
            }
            if (attacker.BowDrawnAt == 0) return false;
            double draw = now - attacker.BowDrawnAt;
            // The draw is consumed before the aim check, so a release with bad aim still ends the
            // draw, and the broadcast below shows that.
            attacker.BowDrawnAt = 0;
            attackers[id] = attacker;
            if (!float.IsFinite(request.AimYaw) || !float.IsFinite(request.AimPitch))
            {
                BroadcastState();
                return false;
            }
            // Example: drawn at 10.0 and released at 10.4 gives 0.4, under the 0.5 minimum, so
            // nothing fires but the release counts as accepted; the 1e-9 lets a draw of exactly
            // 0.5 pass despite rounding.
            if (draw + 1e-9 < 0.5)
            {
                BroadcastState();
                return true;
            }
            // BowReady already confirmed a position, so this call's result is not checked.
            world.TryGetPosition(id, out var shooter);
            double charge = ArrowRules.Charge(draw);
            var trajectory = ArrowRules.Launch(id, shooter, request.AimYaw, request.AimPitch, charge, now);
            var flying = new FlyingArrow
            {
                Id = ++nextArrowId, RequestId = request.RequestId, Trajectory = trajectory, CheckedAt = now,
                Damage = ArrowRules.Damage(charge, WeaponStages.StageFor(5)),
                Slows = ArrowRules.Slows(charge, WeaponStages.StageFor(5)),
                Context = ledger.Context
            };
            arrows.Add(flying);
            // Setting NextAttackAt to the release time puts no delay on the next draw, since the
            // 0.15 lead test then always passes.
            attacker.NextAttackAt = now;
            attackers[id] = attacker;
            // The arrow's id, request id, start point, velocity, fire time, charge and damage are
            // broadcast; the matching ArrowEnded follows when Tick or a cancellation ends the
            // flight.
            broadcast?.Invoke(new Envelope { ArrowFired = new ArrowFired
            {
                Context = flying.Context, ArrowId = flying.Id, ShooterId = id, RequestId = request.RequestId,
                OriginX = (float)trajectory.Origin.X, OriginY = (float)trajectory.Origin.Y, OriginZ = (float)trajectory.Origin.Z,
                VelocityX = (float)trajectory.Velocity.X, VelocityY = (float)trajectory.Velocity.Y,
                VelocityZ = (float)trajectory.Velocity.Z, FiredAt = now, Charge = (float)charge, Damage = flying.Damage
            } });
            BroadcastState();
            return true;
        }

        /// <summary>
        /// Returns whether any draw was cleared and leaves broadcasting to the caller. Keys are
        /// copied first because the loop writes back into attackers.
        /// </summary>
        private bool CancelInvalidDraws()
        {
            bool changed = false;
            foreach (ulong id in attackers.Keys.ToArray())
            {
                var attacker = attackers[id];
                if (attacker.BowDrawnAt != 0 && !BowReady(id))
                {
                    attacker.BowDrawnAt = 0;
                    attackers[id] = attacker;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// The arrow is resolved as a strike at its end time with weapon 5, its precomputed damage
        /// and its slow flag, and an end without a target resolves as a miss. The hit event goes
        /// out before ArrowEnded.
        /// </summary>
        private bool ResolveArrow(FlyingArrow flying, ArrowIntersection end)
        {
            var pending = new PendingStrike(flying.Trajectory.ShooterId, flying.RequestId, end.At, 0, 5);
            bool result = ResolveHit(pending, end.Target.HasValue, end.Target ?? default,
                flying.Damage, slows: flying.Slows);
            EndArrow(flying, (ArrowEndReason)end.Reason, end.At, end.Position, end.Target);
            return result;
        }

        /// <summary>
        /// Boss and Player map directly; every other kind, Enemy included, is reported as Bandit.
        /// </summary>
        private static CombatantKind ProtoKind(CombatTargetKind kind)
            => kind switch
            {
                CombatTargetKind.Boss => CombatantKind.Boss,
                CombatTargetKind.Player => CombatantKind.Player,
                _ => CombatantKind.Bandit
            };

        private void EndArrow(FlyingArrow flying, ArrowEndReason reason, double at, StrikePoint position,
            StrikeCandidate? target = null)
        {
            var ended = new ArrowEnded { Context = flying.Context, ArrowId = flying.Id,
                Reason = reason, EndedAt = at, X = (float)position.X, Y = (float)position.Y, Z = (float)position.Z };
            if (target.HasValue) ended.Target = new CombatantRef
                { Kind = ProtoKind(target.Value.Kind), Id = target.Value.Id };
            broadcast?.Invoke(new Envelope { ArrowEnded = ended });
        }

        /// <summary>
        /// Each cancelled arrow ends at the later of the last seen clock and its last check, and a
        /// Miss event is sent under the arrow's own context. The end position is taken at the
        /// elapsed flight time, capped at 15.
        /// </summary>
        public void CancelArrows(ulong? shooter = null)
        {
            // ToArray snapshots the matches because the loop removes from arrows.
            foreach (var flying in arrows.Where(a => !shooter.HasValue || a.Trajectory.ShooterId == shooter.Value).ToArray())
            {
                double at = Math.Max(lastNow, flying.CheckedAt);
                ResolveHit(new PendingStrike(flying.Trajectory.ShooterId, flying.RequestId, at, 0, 5),
                    false, default, flying.Damage, flying.Context);
                EndArrow(flying, ArrowEndReason.Cancelled, at, ArrowRules.Position(flying.Trajectory,
                    Math.Min(15d, at - flying.Trajectory.FiredAt)));
                arrows.Remove(flying);
            }
        }

        /// <summary>
        /// Disables drawing, cancels every arrow and clears all open draws, broadcasting only if a
        /// draw was open; pending melee strikes stay queued. BeginStage only turns drawing back on.
        /// </summary>
        public void EndStage()
        {
            bowEnabled = false;
            CancelArrows();
            bool any = false;
            foreach (ulong id in attackers.Keys.ToArray())
            {
                var attacker = attackers[id];
                any |= attacker.BowDrawnAt != 0;
                attacker.BowDrawnAt = 0; attackers[id] = attacker;
            }
            if (any) BroadcastState();
        }
        public void BeginStage() => bowEnabled = true;
        /// <summary>
        /// Only Combat and Air kinds with a finite yaw pass. The player must also be alive,
        /// unstunned and placed, hold a weapon MeleeEquipmentRules allows, and not be using a slot.
        /// MeleeStrikeRules then decides the actual start from now and the cooldown.
        /// </summary>
        private bool TryValidate(ulong playerId, AttackRequest request, double now, double nextAttackAt, out double startAt, out int weapon)
        {
            startAt = 0; weapon = 0;
            if ((request.Kind != AttackKind.Combat && request.Kind != AttackKind.Air) || !float.IsFinite(request.AimYaw)) return false;
            if (!world.TryGetAttackWeapon(playerId, out weapon) || HealthOf(playerId).Hp <= 0) return false;
            if (!MeleeEquipmentRules.CanStart(weapon)) return false;
            if (SlotOccupancy.IsUsing(playerId)) return false;
            if (!world.TryGetPosition(playerId, out _)) return false;
            if (Stuns?.Stunned(CombatantKind.Player, playerId, now) ?? false) return false;
            return MeleeStrikeRules.TryAcceptStart(now, nextAttackAt, out startAt);
        }

        /// <summary>
        /// Compares the world's view of each player with the downed set: a not-alive player becomes
        /// downed, and a downed player seen alive again is restored to 50 hp with 1.5 seconds of
        /// protection. Returns true only for such restorations.
        /// </summary>
        private bool ObserveRevivals(double now)
        {
            bool changed = false;
            candidates.Clear();
            world.CollectCandidates(candidates);
            foreach (var c in candidates)
            {
                if (c.Kind != CombatTargetKind.Player) continue;
                if (!c.Alive) downed.Add(c.Id);
                else if (downed.Remove(c.Id))
                {
                    health[c.Id] = new Health { Hp = 50f, ProtectedUntil = now + 1.5, Recovery = CombatRecovery.Start(50f) };
                    changed = true;
                }
            }
            return changed;
        }
        /// <summary>
        /// Melee damage is looked up when the strike lands, from the weapon stored with the strike
        /// and that weapon's stage at that moment.
        /// </summary>
        private bool Resolve(PendingStrike strike, bool found, StrikeCandidate target)
        {
            float damage = CombatHealthRules.FinalWeaponDamage(strike.Weapon, WeaponStages.StageFor(strike.Weapon));
            return ResolveHit(strike, found, target, damage);
        }

        /// <summary>
        /// Applies damage to the chosen target, then runs follow-ups in a fixed order: bandit
        /// retaliation, release and pursuit cleanup on kills, the broadcast event, stun, slow and
        /// finally the player death flow. Returns true only for a Hit or Killed on a found target.
        /// A given context replaces the ledger's, as cancelled arrows use.
        /// </summary>
        private bool ResolveHit(PendingStrike strike, bool found, StrikeCandidate target, float damage,
            AdvanceContext context = null, bool slows = false)
        {
            // With friendly fire off no player strike harms another player,
            // so the settled target resolves as a miss.
            if (found && target.Kind == CombatTargetKind.Player && !PlayerDamageAllowed) found = false;
            // A boss or bandit hit that the world refuses, or a world lacking that capability,
            // counts as a miss.
            var outcome = !found ? new HitOutcome(HitResult.Miss, 0, 0) :
                target.Kind == CombatTargetKind.Player ? ApplyToPlayer(target) :
                target.Kind == CombatTargetKind.Boss
                    ? (world is IBossCombatWorld boss
                        && boss.TryApplyBossHit(target.Id, strike.PlayerId, damage, strike.StrikeAt, out var bossHit)
                        ? bossHit : new HitOutcome(HitResult.Miss, 0, 0))
                    : world is IBanditCombatWorld bandits
                    && bandits.TryApplyBanditHit(target.Id, damage, strike.StrikeAt, out var banditHit)
                    ? banditHit : new HitOutcome(HitResult.Miss, 0, 0);
            // Only a bandit that took damage and survived is asked to react.
            if (found && target.Kind == CombatTargetKind.Enemy && outcome.Damage > 0 && outcome.HpAfter > 0
                && world is IBanditRetaliationWorld retaliation)
                retaliation.ReactToBanditHit(target.Id, strike.PlayerId, strike.StrikeAt);
            if (found && outcome.Result == HitResult.Killed && target.Kind == CombatTargetKind.Player
                && world is IBanditCombatWorld released) released.ReleaseBanditTargets(target.Id);
            if (found && outcome.Result == HitResult.Killed && target.Kind == CombatTargetKind.Player)
                RemovePlayerPursuit(target.Id, strike.StrikeAt);
            if (found && outcome.Result == HitResult.Killed && target.Kind == CombatTargetKind.Enemy)
                RemoveBanditPursuer(target.Id, strike.StrikeAt);
            var evt = new CombatEvent
            {
                Context = context ?? ledger.Context, EventId = ledger.NextEventId(),
                Attacker = new CombatantRef { Kind = CombatantKind.Player, Id = strike.PlayerId },
                Outcome = outcome.Result switch
                {
                    HitResult.Hit => CombatOutcome.Hit,
                    HitResult.Guarded => CombatOutcome.Guarded,
                    HitResult.Killed => CombatOutcome.Killed,
                    _ => CombatOutcome.Miss
                },
                Damage = outcome.Damage, TargetHpAfter = outcome.HpAfter, RequestId = strike.RequestId,
                HitAt = strike.StrikeAt, Weapon = strike.Weapon
            };
            if (found) evt.Target = new CombatantRef { Kind = ProtoKind(target.Kind), Id = target.Id };
            broadcast?.Invoke(new Envelope { CombatEvent = evt });
            // TryStun is attempted before the target kind is checked, so a qualifying weapon 4 hit
            // tries to stun any target; only a struck player also loses an open bow draw.
            if (found && outcome.Result == HitResult.Hit && strike.Weapon == 4 && WeaponStages.Sword >= 3
                && Stuns != null && Stuns.TryStun(evt.Target, evt.EventId, strike.StrikeAt)
                && target.Kind == CombatTargetKind.Player && attackers.TryGetValue(target.Id, out var struck)
                && struck.BowDrawnAt != 0)
            {
                struck.BowDrawnAt = 0; attackers[target.Id] = struck; BroadcastState();
            }
            // TrySlow likewise runs for any hit target, but only an Enemy target in a world that
            // supports it is slowed with the returned effect.
            if (found && slows && outcome.Result == HitResult.Hit && Stuns != null
                && Stuns.TrySlow(evt.Target, evt.EventId, strike.StrikeAt, out ulong slowClearance)
                is TimedEffect slow && target.Kind == CombatTargetKind.Enemy
                && world is IBanditSlowWorld banditSlow)
                banditSlow.SlowBandit(target.Id, slow.EffectId, slow.Magnitude, slow.ExpiresAt, slowClearance);
            // The death flow is queued after the event broadcast, with a source text naming the
            // attacking player.
            if (found && target.Kind == CombatTargetKind.Player && outcome.Result == HitResult.Killed)
            {
                Stuns?.ClearCombatEffects(CombatantKind.Player, target.Id);
                CombatDeathFlow.Queue(target.Id, CombatDeathCause.Combat, $"player:{strike.PlayerId}");
            }
            // A Guarded outcome returns false even though an event was sent.
            return found && (outcome.Result == HitResult.Hit || outcome.Result == HitResult.Killed);

            // Recovery is advanced to the strike time first, so regeneration earned up to that
            // moment counts before damage; only a hit that dealt damage restarts the recovery
            // clock.
            HitOutcome ApplyToPlayer(StrikeCandidate target)
            {
                var value = HealthOf(target.Id);
                value.Recovery.Advance(ref value.Hp, 50f, strike.StrikeAt);
                var applied = ApplyPlayerHit(target.Id, value, damage, strike.StrikeAt);
                value.Hp = applied.HpAfter;
                if (applied.Damage > 0) value.Recovery.Damaged(strike.StrikeAt, applied.HpAfter);
                health[target.Id] = value;
                return applied;
            }
        }

        /// <summary>
        /// Selects and resolves at once; returns false with a default outcome when the bandit
        /// cannot attack this player now.
        /// </summary>
        public bool TryResolveBanditAttack(ulong banditId, ulong playerId,
            double hitAt, double aimYaw, out HitOutcome outcome)
        {
            outcome = default;
            if (!TrySelectBanditAttack(banditId, playerId, hitAt, aimYaw, out bool lands))
                return false;
            outcome = ResolveBanditAttack(banditId, playerId, hitAt, lands);
            return true;
        }
        /// <summary>
        /// Splits selection from resolution: whether the strike lands is fixed now, while damage is
        /// applied only when the returned action runs. Returns null when selection fails; the
        /// outcome is handed to resolved.
        /// </summary>
        public Action PrepareBanditAttack(ulong banditId, ulong playerId, double hitAt, double aimYaw,
            Action<HitOutcome> resolved = null)
        {
            if (!TrySelectBanditAttack(banditId, playerId, hitAt, aimYaw, out bool lands)) return null;
            return () =>
            {
                var outcome = ResolveBanditAttack(banditId, playerId, hitAt, lands);
                resolved?.Invoke(outcome);
            };
        }
        /// <summary>
        /// A bandit may attack only while the run is active, it is alive, it targets this very
        /// player and it is not stunned, and only if the player is combat-alive with a position;
        /// lands then depends on aim and blocking.
        /// </summary>
        private bool TrySelectBanditAttack(ulong banditId, ulong playerId, double hitAt, double aimYaw, out bool lands)
        {
            lands = false;
            if (!double.IsFinite(hitAt) || !double.IsFinite(aimYaw) || !ledger.IsRunActive) return false;
            if (!(world is IBanditCombatWorld bandits)
                || !bandits.TryGetBanditCombatState(banditId, out var position, out _, out ulong target, out float hp)
                || hp <= 0 || target != playerId || (Stuns?.Stunned(CombatantKind.Bandit, banditId, hitAt) ?? false)
                || !IsCombatAlive(playerId) || !world.TryGetPosition(playerId, out var victim))
                return false;
            lands = MeleeStrikeRules.BanditStrikeLands(position, aimYaw, victim, world.IsStrikeBlocked);
            return true;
        }

        /// <summary>
        /// Bandit hits always deal 5, and the death source names the bandit.
        /// </summary>
        private HitOutcome ResolveBanditAttack(ulong banditId, ulong playerId, double hitAt, bool lands)
        {
            return ResolveEnemyHit(new CombatantRef { Kind = CombatantKind.Bandit, Id = banditId },
                    playerId, 5f, hitAt, lands, $"bandit:{banditId}");
        }

        /// <summary>
        /// Boss strikes always land unless the player is not combat-alive, which yields a Miss with
        /// no event. A charge stun is tried only on a plain Hit, and an open bow draw is cancelled
        /// when it succeeds.
        /// </summary>
        public HitOutcome ResolveBossStrike(ulong bossId, ulong playerId, float damage,
            double hitAt, bool stuns = false)
        {
            if (!IsCombatAlive(playerId)) return new HitOutcome(HitResult.Miss, 0, 0);
            var result = ResolveEnemyHit(new CombatantRef { Kind = CombatantKind.Boss, Id = bossId },
                playerId, damage, hitAt, true, $"boss:{bossId}", out ulong eventId);
            if (stuns && result.Result == HitResult.Hit && Stuns != null)
            {
                var victim = new CombatantRef { Kind = CombatantKind.Player, Id = playerId };
                if (Stuns.TryChargeStun(victim, eventId, hitAt)
                    && attackers.TryGetValue(playerId, out var struck) && struck.BowDrawnAt != 0)
                { struck.BowDrawnAt = 0; attackers[playerId] = struck; BroadcastState(); }
            }
            return result;
        }

        /// <summary>
        /// A dodging player is given an infinite protection time for this hit; otherwise the stored
        /// protection applies, and CombatHealthRules.ApplyHit decides the outcome.
        /// </summary>
        private HitOutcome ApplyPlayerHit(ulong playerId, Health victim, float damage, double hitAt)
        {
            double protectedUntil = world is IPlayerDodgeWorld dodges && dodges.IsDodging(playerId, hitAt)
                ? double.PositiveInfinity : victim.ProtectedUntil;
            return CombatHealthRules.ApplyHit(victim.Hp, damage, protectedUntil, hitAt);
        }

        private HitOutcome ResolveEnemyHit(CombatantRef attacker, ulong playerId, float damage,
            double hitAt, bool lands, string deathSource)
        {
            return ResolveEnemyHit(attacker, playerId, damage, hitAt, lands, deathSource, out _);
        }

        /// <summary>
        /// A missed strike still advances and stores recovery and sends a Miss event carrying the
        /// current hp. A kill frees bandit targets, drops pursuit and queues the death flow before
        /// the event goes out. Enemy events carry request id 0 and weapon 0, and the event id is
        /// returned for ResolveBossStrike to pass to TryChargeStun.
        /// </summary>
        private HitOutcome ResolveEnemyHit(CombatantRef attacker, ulong playerId, float damage,
            double hitAt, bool lands, string deathSource, out ulong eventId)
        {
            var victim = HealthOf(playerId);
            // Bring the protection and recovery clock to this same server
            // timestamp before settling.
            victim.Recovery.Advance(ref victim.Hp, 50f, hitAt);
            var applied = lands ? ApplyPlayerHit(playerId, victim, damage, hitAt)
                : new HitOutcome(HitResult.Miss, 0, victim.Hp);
            victim.Hp = applied.HpAfter;
            if (applied.Damage > 0) victim.Recovery.Damaged(hitAt, applied.HpAfter);
            health[playerId] = victim;
            if (applied.Result == HitResult.Killed)
            {
                (world as IBanditCombatWorld)?.ReleaseBanditTargets(playerId);
                RemovePlayerPursuit(playerId, hitAt);
                CombatDeathFlow.Queue(playerId, CombatDeathCause.Combat, deathSource);
            }
            var evt = new CombatEvent
            {
                Context = ledger.Context, EventId = ledger.NextEventId(), Attacker = attacker,
                Target = new CombatantRef { Kind = CombatantKind.Player, Id = playerId },
                Outcome = applied.Result switch
                {
                    HitResult.Hit => CombatOutcome.Hit,
                    HitResult.Guarded => CombatOutcome.Guarded,
                    HitResult.Killed => CombatOutcome.Killed,
                    _ => CombatOutcome.Miss
                },
                Damage = applied.Damage, TargetHpAfter = applied.HpAfter, RequestId = 0,
                HitAt = hitAt, Weapon = 0
            };
            broadcast?.Invoke(new Envelope { CombatEvent = evt });
            eventId = evt.EventId;
            return applied;
        }

        /// <summary>
        /// Requires both positive stored hp and an alive entry among the world's candidates; id 0
        /// is never alive. Refills the shared candidates list.
        /// </summary>
        public bool IsCombatAlive(ulong playerId)
        {
            if (playerId == 0 || HealthOf(playerId).Hp <= 0) return false;
            candidates.Clear(); world.CollectCandidates(candidates);
            return candidates.Any(candidate => candidate.Kind == CombatTargetKind.Player
                && candidate.Id == playerId && candidate.Alive);
        }
        /// <summary>
        /// Checks again at strike time that the attacker still holds the weapon the strike was
        /// queued with and is alive, unstunned and placed. Players at zero stored hp become
        /// non-alive candidates, and sorting by id gives MeleeStrikeRules a fixed order however the
        /// world collects them.
        /// </summary>
        private bool TrySelectTarget(PendingStrike strike, out StrikeCandidate target)
        {
            target = default;
            if (!world.TryGetAttackWeapon(strike.PlayerId, out int weapon) || weapon != strike.Weapon
                || HealthOf(strike.PlayerId).Hp <= 0
                || Stuns?.Stunned(CombatantKind.Player, strike.PlayerId, strike.StrikeAt) == true
                || !world.TryGetPosition(strike.PlayerId, out var attacker)) return false;
            candidates.Clear(); world.CollectCandidates(candidates);
            for (int index = 0; index < candidates.Count; index++)
            {
                var candidate = candidates[index];
                if (candidate.Kind == CombatTargetKind.Player && candidate.Alive
                    && HealthOf(candidate.Id).Hp <= 0)
                    candidates[index] = new StrikeCandidate(candidate.Kind, candidate.Id, candidate.Position, false);
            }
            candidates.Sort((a, b) => a.Id.CompareTo(b.Id));
            return MeleeStrikeRules.TrySelectPlayerTarget(strike.PlayerId, attacker,
                strike.AimYaw, candidates, PlayerDamageAllowed, world.IsStrikeBlocked, out target);
        }

        /// <summary>
        /// Lazy, and built on each enumeration from the world's current players in ascending id,
        /// with stored or default health. NextAttackAt is clamped to at least 0.
        /// </summary>
        public IEnumerable<PlayerCombat> PlayerRows()
        {
            var c = new List<StrikeCandidate>(); world.CollectCandidates(c);
            foreach (var player in c.Where(x => x.Kind == CombatTargetKind.Player).OrderBy(x => x.Id))
            {
                var stored = HealthOf(player.Id); attackers.TryGetValue(player.Id, out var attacker);
                var row = new PlayerCombat { ClientId = player.Id, Hp = stored.Hp, MaxHp = 50f,
                    NextAttackAt = Math.Max(0, attacker.NextAttackAt), BowDrawnAt = attacker.BowDrawnAt,
                    ProtectedUntil = stored.ProtectedUntil,
                    LastCombatEndAt = stored.Recovery.LastCombatEndAt,
                    LastDamagedAt = stored.Recovery.LastDamagedAt,
                    PardonsUsed = PardonService.UsesOf(player.Id) };
                if (pursuers.TryGetValue(player.Id, out var chasing)) row.Pursuers.AddRange(chasing);
                yield return row;
            }
        }
        /// <summary>
        /// Sends nothing while the run is inactive or there is no broadcast. With compose set the
        /// snapshot comes wholly from it; otherwise the version is bumped and rows that fail
        /// AdvanceContract.CheckPlayerCombat are left out.
        /// </summary>
        private void BroadcastState()
        {
            if (!ledger.IsRunActive || broadcast == null) return;
            CombatState state;
            if (compose != null) state = compose(ledger.Context);
            else
            {
                state = new CombatState { Context = ledger.Context, Version = ++stateVersion };
                foreach (var row in PlayerRows())
                    if (Network.Advance.AdvanceContract.CheckPlayerCombat(row) == null) state.Players.Add(row);
            }
            broadcast(new Envelope { CombatState = state });
        }
        /// <summary>
        /// Rejections use event id 0 and take no id from the ledger.
        /// </summary>
        private CombatEvent Rejected(ulong playerId, uint requestId)
            => new CombatEvent { Context = ledger.Context, EventId = 0,
                Attacker = new CombatantRef { Kind = CombatantKind.Player, Id = playerId }, RequestId = requestId, Outcome = CombatOutcome.Rejected };
        /// <summary>
        /// Immutable record of a scheduled strike; arrows reuse it with yaw 0 and weapon 5 when
        /// they resolve.
        /// </summary>
        private readonly struct PendingStrike
        {
            public readonly ulong PlayerId; public readonly uint RequestId; public readonly double StrikeAt;
            public readonly double AimYaw; public readonly int Weapon;
            public PendingStrike(ulong playerId, uint requestId, double strikeAt, double aimYaw, int weapon)
            { PlayerId=playerId;RequestId=requestId;StrikeAt=strikeAt;AimYaw=aimYaw;Weapon=weapon; }
        }
        /// <summary>
        /// A class rather than a struct, so Tick can update CheckedAt on list items inside foreach.
        /// </summary>
        private sealed class FlyingArrow
        {
            public ulong Id; public uint RequestId; public ArrowTrajectory Trajectory; public double CheckedAt;
            public float Damage; public bool Slows; public AdvanceContext Context;
        }
        /// <summary>
        /// BowDrawnAt 0 means no open draw.
        /// </summary>
        private struct Attacker { public double NextAttackAt; public uint LastRequestId; public double BowDrawnAt; }
        /// <summary>
        /// Value type; see HealthOf for the write-back rule.
        /// </summary>
        private struct Health
        {
            public float Hp; public double ProtectedUntil;
            public CombatRecovery Recovery;
        }
    }
}
