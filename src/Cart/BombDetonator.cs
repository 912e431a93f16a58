/*
 * Turns bomb explosions into game effects and network records. Due bombs are taken out of the
 * registry and placed at their holder's position. An outcome is resolved against snapshots of
 * players, bandits, nodes and the king. Apply then kills players, damages bandits and bosses, may
 * start the king effect, destroys nodes and broadcasts one BombExploded followed by its
 * CombatEvents. DetonateDue applies right away, QueueDue defers both stages through an event
 * queue, and PrepareBomber resolves an enemy bomber's blast now and applies it later. Resolve and
 * Apply clear and refill the same list fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Combat;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// The one authority path for bomb effects. A clock expiry and a ledger
    /// instruction share this implementation; `PerformedAt` is transport
    /// metadata and never part of the acceptance record.
    /// </summary>
    public sealed class BombDetonator
    {
        private readonly AdvanceAuthority authority;
        private readonly IBlastWorld world;
        /// <summary>
        /// May be null; every send uses a null-conditional call.
        /// </summary>
        private readonly Action<Envelope> broadcast;
        /// <summary>
        /// Reused snapshot buffers. Resolve fills them for the outcome, and Apply refills bandits
        /// and bosses with current values.
        /// </summary>
        private readonly List<BlastPlayer> players = new List<BlastPlayer>();
        private readonly List<BlastBandit> bandits = new List<BlastBandit>();
        private readonly List<BlastBoss> bosses = new List<BlastBoss>();
        private readonly List<BlastNode> nodes = new List<BlastNode>();

        public BombDetonator(AdvanceAuthority authority, IBlastWorld world, Action<Envelope> broadcast)
        {
            this.authority = authority ?? throw new ArgumentNullException(nameof(authority));
            this.world = world ?? throw new ArgumentNullException(nameof(world));
            this.broadcast = broadcast;
        }

        /// <summary>
        /// Returns true whenever any bomb was due, even if every one was dropped by Prepare. The
        /// bomb list is published once after the whole batch.
        /// </summary>
        public bool DetonateDue(double now)
        {
            var due = authority.Bombs.Due(now);
            if (due.Count == 0) return false;
            foreach (var state in due)
            {
                var prepared = Prepare(state);
                if (prepared != null) Apply(prepared);
            }
            authority.PublishBombs();
            return true;
        }

        /// <summary>
        /// Due bombs are only read here, not removed. Removal happens in Prepare when the outer
        /// function runs. Keys order the events by explosion time in the damage phase, with
        /// instance id as the last tie-break.
        /// </summary>
        public void QueueDue(double now, EventQueue<Func<Action>> events)
        {
            foreach (var state in authority.Bombs.Due(now))
            {
                var due = state;
                events.Push(new EventOrderKey(due.ExplodeAt, EventPhase.Damage, ulong.MaxValue, due.InstanceId), () =>
                {
                    // Prepare an idempotent lease from the immutable bomb state, but
                    // make no game-state decision until the noninterrupting gate passes.
                    var context = authority.Ledger.Context;
                    var prepared = Prepare(due);
                    // The flag makes the inner action apply and publish at most once, even if it
                    // is invoked repeatedly.
                    bool completed = false;
                    return () =>
                    {
                        // A stale queued explosion must not consume the effect lease
                        // reserved by a newer, authoritative detonation.
                        if (completed || !AdvanceGate.ServerAccepts(authority.Ledger.Admit(context))) return;
                        completed = true;
                        if (prepared != null) Apply(prepared);
                        authority.PublishBombs();
                    };
                });
            }
        }


        /// <summary>
        /// Returns null for a zero id or a match not in progress. Otherwise the outcome is fixed
        /// now, with 50 enemy damage and the rules' current radius. The returned action applies it
        /// only if stillArmed is absent or still true, and reports the event id only when Apply
        /// returned non-zero.
        /// </summary>
        public Action PrepareBomber(ulong bomberId, Vector2 center, double at, Func<bool> stillArmed, Action<ulong, double> detonated)
        {
            if (bomberId == 0 || !world.InProgress) return null;
            var prepared = Resolve(new PreparedBlast
            {
                InstanceId = bomberId,
                At = at,
                RadiusCells = (uint)DestructionCartRules.Current.radiusCells,
                Bomber = true,
                Center = center
            }, 50f);
            return () =>
            {
                if (stillArmed != null && !stillArmed())
                {
                    Debug.Log($"[EnemyBomber] instance={bomberId} kind=detonation_cancelled at={at:R}");
                    return;
                }
                var recordId = Apply(prepared);
                if (recordId != 0) detonated?.Invoke(recordId, at);
            };
        }

        /// <summary>
        /// A failed Remove means this bomb was already taken, so each registry entry yields at most
        /// one blast. A bomb that is removed but has no match in progress or no center is consumed
        /// without any effect.
        /// </summary>
        private PreparedBlast Prepare(BombState bomb)
        {
            if (authority.Bombs.Remove(bomb.InstanceId) == null) return null;
            if (!world.InProgress || !TryGetCenter(bomb, out var center)) return null;
            return Resolve(new PreparedBlast
            {
                InstanceId = bomb.InstanceId, At = bomb.ExplodeAt,
                RadiusCells = bomb.RadiusCells, Center = center,
                Thrower = bomb.Flight?.Owner ?? 0
            }, DestructionCartRules.Current.enemyDamage);
        }

        private PreparedBlast Resolve(PreparedBlast blast, float enemyDamage)
        {
            // The ledger context is captured at prepare time, and Apply later admits the blast
            // against this same context.
            blast.Context = authority.Ledger.Context;
            blast.EnemyDamage = enemyDamage;
            // Gather into leased buffers. The network pass below may queue
            // deaths for the host's bounded main-thread intake.
            players.Clear(); bandits.Clear(); nodes.Clear();
            world.CollectPlayers(players); world.CollectBandits(bandits); world.CollectNodes(nodes);
            // A bomber is listed among the bandits, so it is removed here to keep it out of its
            // own blast.
            if (blast.Bomber)
                bandits.RemoveAll(bandit => bandit.Id == blast.InstanceId);
            var king = world.TryGetKing(out var kingPosition)
                ? new Vector2?(kingPosition) : null;
            blast.Outcome = BlastRules.Resolve(blast.Center, blast.RadiusCells, players, bandits, king, nodes, enemyDamage);
            return blast;
        }

        private ulong Apply(PreparedBlast blast)
        {
            // Applied is set before the admission gate, so a blast the gate rejects is never tried
            // again.
            if (blast.Applied) return 0;
            blast.Applied = true;
            // An advance explosion is intentionally noninterrupting: once the
            // ledger accepted the context, every `Applied` topic below must
            // retain its own explicit pause/abort policy below.
            if (!world.InProgress
                || !AdvanceGate.ServerAccepts(authority.Ledger.Admit(blast.Context))) return 0;
            var center = blast.Center;
            var outcome = blast.Outcome;
            // This is the authoritative application boundary. Future guard,
            // armor, status, or king-protection systems replace the small apply
            // layer while consuming the same prepared outcome and one record.
            var ledger = authority.Ledger;
            var at = blast.At;
            // This id tags BombExploded, the king effect and the return value. Each CombatEvent
            // draws its own later id from the ledger.
            var eventId = ledger.NextEventId();
            var attacker = new CombatantRef
            {
                Kind = blast.Bomber ? CombatantKind.Bandit : CombatantKind.Bomb,
                Id = blast.InstanceId
            };
            var sourceName = blast.Bomber ? "bomber" : "bomb";
            var combatEvents = new List<CombatEvent>();
            var killed = new List<ulong>();
            // Every killed target is queued in the death flow with a bomb cause. Only a positive
            // applied value adds the target to the record and a combat event.
            foreach (var targetId in outcome.Killed)
            {
                // Explosion lethality is centralized: mark every explosion
                // kill instead of letting the host's pre-input death-cause
                // queue conflate bomb damage with projectiles or fall damage.
                var applied = world.KillPlayer(targetId, at);
                CombatDeathFlow.Queue(
                    targetId,
                    CombatDeathCause.Bomb,
                    $"{sourceName}:{blast.InstanceId}");
                if (applied <= 0) continue;
                killed.Add(targetId);
                combatEvents.Add(Event(ledger, attacker, CombatantKind.Player,
                    targetId, CombatOutcome.Killed, applied, 0, at));
            }
            // The outcome was computed at prepare time, so bandits are collected again. Any bandit
            // that has gone or is at 0 hp is skipped. Example: hp 30 hit for 50 clamps to 0,
            // reporting 30 damage and Killed.
            bandits.Clear();
            world.CollectBandits(bandits);
            var hitBandits = new List<ulong>();
            foreach (var hit in outcome.Bandits)
            {
                int index = bandits.FindIndex(b => b.Id == hit.Id);
                if (index < 0 || bandits[index].Hp <= 0) continue;
                float before = bandits[index].Hp, after = Mathf.Max(0, before - hit.Damage);
                world.SetBanditHp(hit.Id, after, at);
                hitBandits.Add(hit.Id);
                combatEvents.Add(Event(ledger, attacker, CombatantKind.Bandit,
                    hit.Id, after <= 0 ? CombatOutcome.Killed : CombatOutcome.Hit,
                    before - after, after, at));
            }
            // Bosses are not in the prepared outcome. Coverage is tested against their current
            // bodies, in id order, so event ids follow a fixed sequence. Only Hit or Killed
            // results are recorded.
            bosses.Clear();
            world.CollectBosses(bosses);
            foreach (var boss in bosses.OrderBy(b => b.Id))
            {
                if (!BlastRules.CoversBody(outcome.Center, blast.RadiusCells, boss.Position, boss.Radius))
                    continue;
                if (!world.ApplyBossBlast(
                        boss.Id, blast.Thrower, blast.EnemyDamage, at, out var bossHit)
                    || (bossHit.Result != HitResult.Hit
                        && bossHit.Result != HitResult.Killed))
                    continue;
                combatEvents.Add(Event(ledger, attacker, CombatantKind.Boss,
                    boss.Id, bossHit.Result == HitResult.Killed ? CombatOutcome.Killed : CombatOutcome.Hit,
                    bossHit.Damage, bossHit.HpAfter, at));
            }
            // Short-circuiting means TryBeginKingExplosion is called only when the king was hit
            // and the blast is not a bomber's.
            bool kingEffect = outcome.KingHit && !blast.Bomber
                && world.TryBeginKingExplosion(blast.Context, eventId, at);
            foreach (var nodeId in outcome.Nodes) world.DestroyNode(nodeId);
            // X and Z carry the world center, while CellX and CellY carry the outcome's cell.
            var exploded = new BombExploded
            {
                Context = blast.Context, EventId = eventId,
                InstanceId = blast.InstanceId, ExplodedAt = at,
                X = center.x, Z = center.y, CellX = outcome.Center.x, CellY = outcome.Center.y,
                RadiusCells = blast.RadiusCells,
                KingHit = outcome.KingHit,
                BomberInstanceId = blast.Bomber ? blast.InstanceId : 0
            };
            exploded.KilledPlayers.AddRange(killed);
            exploded.HitBandits.AddRange(hitBandits);
            exploded.DestroyedNodes.AddRange(outcome.Nodes);
            // The explosion record is sent before its combat events, and combat state is published
            // only when at least one event was produced.
            broadcast?.Invoke(new Envelope { Reliable = true, BombExploded = exploded });
            foreach (var combatEvent in combatEvents)
                broadcast?.Invoke(new Envelope { Reliable = true, CombatEvent = combatEvent });
            if (combatEvents.Count > 0) world.PublishCombatState();
            Debug.Log(
                $"[Bomb] exploded source={sourceName} instance={blast.InstanceId} " +
                $"id={eventId} killed={killed.Count} " +
                $"bandits={hitBandits.Count} king={outcome.KingHit} " +
                $"king_effect_started={kingEffect} nodes={outcome.Nodes.Count}");
            return eventId;
        }

        /// <summary>
        /// A held bomb explodes at its holder's current position. A grounded bomb uses its registry
        /// position at ExplodeAt, with world x and z mapped to the vector's x and y. Other holder
        /// kinds return false.
        /// </summary>
        private bool TryGetCenter(BombState bomb, out Vector2 center)
        {
            center = default;
            switch (bomb.HolderKind)
            {
                case HolderKind.Player: return world.TryGetPlayerPosition(bomb.HolderId, out center);
                case HolderKind.Bandit: return world.TryGetBanditPosition(bomb.HolderId, out center);
                case HolderKind.Ground:
                    var p = BombRegistry.PositionAt(bomb, bomb.ExplodeAt);
                    center = new Vector2(p.x, p.z);
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Each event takes the ledger's context and a fresh id at apply time. It also gets its own
        /// copy of the attacker reference.
        /// </summary>
        private static CombatEvent Event(AdvanceLedger ledger, CombatantRef attacker,
            CombatantKind kind, ulong targetId, CombatOutcome outcome,
            float damage, float hpAfter, double at) => new CombatEvent
        {
            Context = ledger.Context, EventId = ledger.NextEventId(),
            Attacker = attacker.Clone(), Target = new CombatantRef { Kind = kind, Id = targetId },
            Outcome = outcome, Damage = damage, TargetHpAfter = hpAfter, HitAt = at
        };

        /// <summary>
        /// Carries one resolved blast from prepare to apply. Applied limits it to a single
        /// application.
        /// </summary>
        private sealed class PreparedBlast
        {
            public AdvanceContext Context;
            public bool Applied;
            public ulong InstanceId;
            public double At;
            public uint RadiusCells;
            public bool Bomber;
            public ulong Thrower;
            public float EnemyDamage;
            public Vector2 Center;
            public BlastOutcome Outcome;
        }
    }
}
