/*
 * Runs enemy bandits for the network authority: it binds to the scene's stage and king, turns
 * reservations from a spawn schedule into warned spawn slots, and then simulates the bandits that
 * spawn. Update finds the stage, ticks the schedule and resolves warnings, then calls TickBandits.
 * There, aggressors chase and start melee strikes, thieves pick and steal items or chests, and
 * bombers walk to the king carriage and arm detonations. LateUpdate moves thieves that carry goods
 * toward an exit and retires defeated bandits. Outside combat code pulls due strikes, thefts,
 * releases and blasts into event queues through the public Queue methods. Every visible change
 * ends in BroadcastCombat, which also paces the periodic state sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Enemy
{
    /// <summary>
    /// Unity runs this component's Update and LateUpdate after components with a lower execution
    /// order value.
    /// </summary>
    [DefaultExecutionOrder(60)]
    public sealed class EnemySpawnService : MonoBehaviour
    {
        /// <summary>
        /// Hands out event and instance ids from the active authority's ledger when there is one.
        /// Otherwise it uses counters kept in this object, so the first local id of each object
        /// returned by Current is 1.
        /// </summary>
        private sealed class LedgerIds : IEnemySpawnIds
        {
            private readonly AdvanceLedger ledger;
            private ulong localEvent;
            private ulong localInstance;

            private LedgerIds(AdvanceLedger ledger)
            {
                this.ledger = ledger;
            }

            public static LedgerIds Current()
            {
                // Reads the ledger once, when the object is made. With no authority the ledger is
                // null and both id methods fall back to the local counters.
                return new LedgerIds(AdvanceLink.Current.Authority?.Ledger);
            }

            /// <summary>
            /// With no ledger the prefix increment returns 1, 2, 3 on successive calls.
            /// </summary>
            public ulong NextEventId() => ledger?.NextEventId() ?? ++localEvent;
            public ulong NextInstanceId() => ledger?.NextInstanceId() ?? ++localInstance;
        }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy and ResetStatics. Install checks it so that only
        /// one host object is made.
        /// </summary>
        public static EnemySpawnService Instance { get; private set; }

        /// <summary>
        /// Raised from Record for every schedule event, after any cancel notice for that event has
        /// been queued.
        /// </summary>
        public event Action<EnemySpawnEvent> OnEvent;
        /// <summary>
        /// Raised from Flush for every queued notice, even when there is no ledger context and so
        /// nothing is broadcast.
        /// </summary>
        public event Action<EnemySpawnNotice> OnNotice;

        /// <summary>
        /// Null until ResetAttempt has built a schedule.
        /// </summary>
        public EnemySpawnScheduleSnapshot Snapshot => schedule?.Capture();
        /// <summary>
        /// Builds the theft world lazily and builds it again whenever the navigation world differs
        /// from the one it was made with. Inside a batched bandit tick it passes the revision of
        /// the current capture batch, so it matches the paths planned in that tick.
        /// </summary>
        SceneEnemyTheftWorld TheftWorld()
        {
            if (theftWorld == null || theftNavigation != navigation)
            {
                theftNavigation = navigation;
                theftWorld = new SceneEnemyTheftWorld(stage.gameObject.scene, navigation,
                    batchingNavigation ? PlanCapture(navigation).Revision : null);
            }

            return theftWorld;
        }
        /// <summary>
        /// Debris left by dead bombers, at most one entry per instance id, kept sorted by instance
        /// id. TickBandits removes expired entries.
        /// </summary>
        readonly List<BanditDebris> debris = new List<BanditDebris>();
        /// <summary>
        /// Tracks warned spawn slots from the moment their warning starts until it falls due or is
        /// cancelled.
        /// </summary>
        readonly EnemySpawnWarnings warnings = new EnemySpawnWarnings();
        /// <summary>
        /// Notices wait here until Flush hands them to OnNotice and the network.
        /// </summary>
        readonly List<EnemySpawnNotice> outgoing = new List<EnemySpawnNotice>();

        public IReadOnlyList<EnemyBandit> Bandits => bandits;
        readonly List<EnemyBandit> bandits = new List<EnemyBandit>();
        /// <summary>
        /// Scratch lists rebuilt at the start of each tick so the per-role lists are not allocated
        /// every frame.
        /// </summary>
        readonly List<EnemyBandit> activeAggressors = new List<EnemyBandit>();
        readonly List<EnemyBandit> activeThieves = new List<EnemyBandit>();
        readonly List<EnemyBandit> activeBombers = new List<EnemyBandit>();
        /// <summary>
        /// LateUpdate iterates this copy because Retire removes bandits from the live list inside
        /// that loop.
        /// </summary>
        readonly List<EnemyBandit> escapeBandits = new List<EnemyBandit>();
        /// <summary>
        /// Shared route buffer, cleared before each route is turned into points and handed to
        /// ShortenPath.
        /// </summary>
        readonly List<Vector2> planPoints = new List<Vector2>();

        /// <summary>
        /// Moves every living aggressor, counting thieves that gave up stealing. It first releases
        /// invalid targets. On a replan tick it also senses players and routes each aggressor to
        /// its target, or to the nearest living player. On every tick it steps each aggressor or
        /// starts its strike. It returns true when a target, behavior or attack changed and clients
        /// need a fresh combat broadcast.
        /// </summary>
        bool TickAggressors(double now, float dt, bool replan, IReadOnlyList<EnemyBanditPlayer> players = null)
        {
            activeAggressors.Clear();
            foreach (var bandit in bandits)
            {
                if (IsLivingAggressor(bandit))
                {
                    activeAggressors.Add(bandit);
                }
            }

            if (activeAggressors.Count == 0)
            {
                return false;
            }

            // Callers may pass a snapshot they already took; otherwise a new one is built from the
            // scene's players.
            players ??= BanditPlayers();
            bool refreshed = RefreshAggressorTargets(players);

            if (navigation == null)
            {
                // Only an obstruction map in the stage's own scene counts, and the first match
                // wins. The world is cached in navigation until the next ResetAttempt or
                // UnbindStage.
                foreach (var candidate in FindObjectsByType<StageObstructionMap>())
                {
                    if (stage != null && candidate.gameObject.scene == stage.gameObject.scene)
                    {
                        navigation = new EnemyNavigationWorld(candidate, false);
                        break;
                    }
                }

                // With no map yet the aggressors do not move this frame, but any target releases
                // are still reported.
                if (navigation == null)
                {
                    return refreshed;
                }
            }

              var world = navigation;
            // MeleeReach needs this world for its blocking test. ResetBanditRuntime clears it, so
            // it is made again here.
            combatWorld ??= new SceneCombatWorld(
                AdvanceLink.Current,
                null);

            if (replan)
            {
                foreach (var bandit in activeAggressors)
                {
                    var nav = CaptureBanditNavigation(world, bandit);
                    // The distance callback lifts a player's (x, z) to a ground-level Vector3 and
                    // returns the path distance, or null when navigation finds none. The sight
                    // callback passes 2f to SightClear with the world's sight blocker. Each sense
                    // result is logged and counts as a change.
                    foreach (var sense in bandit.Sense(now, players, p => nav.TryDistance(
                        new EnemyNavigationCandidate(0UL, new Vector3(p.x, 0f, p.y)), out float dist) ? dist : default(float?),
                        (a, b) => EnemyBandit.SightClear(a, b, 2f, world.SightBlocked)))
                    {
                        LogAggressorSense(bandit, sense);
                        refreshed = true;
                    }

                    // Routes to the locked target if that player is still alive, otherwise to the
                    // nearest living player. The route stays null when no path exists or no player
                    // qualifies, and the bandit then gets a path built from an empty point list.
                    EnemyNavigationRoute route = null;
                    if (bandit.Target is ulong id)
                    {
                        foreach (var player in players)
                        {
                            if (player.Alive && player.Id == id)
                            {
                                nav.TryRoute(new EnemyNavigationCandidate(player.Id,
                                    new Vector3(player.Position.x, 0f, player.Position.y)), out route);
                                break;
                            }
                        }
                    }
                    else if (EnemyBandit.NearestAlivePlayer(bandit.Position, players) is EnemyBanditPlayer near)
                    {
                        nav.TryRoute(new EnemyNavigationCandidate(near.Id,
                            new Vector3(near.Position.x, 0f, near.Position.y)), out route);
                    }

                    var points = planPoints;
                    points.Clear();
                    // The centre of each route cell becomes a waypoint, and the route's exact
                    // endpoint is added last so the bandit ends on the goal rather than on a cell
                    // centre.
                    if (route != null)
                    {
                        foreach (var cell in route.Cells)
                        {
                            var p = RoadGrid.CellToWorld(cell);
                            points.Add(new Vector2(p.x, p.z));
                        }

                        points.Add(new Vector2(route.Endpoint.x, route.Endpoint.z));
                    }

                    bandit.SetPath(EnemyNavigation.ShortenPath(bandit.Position, points,
                        (a, b) => world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y))));
                }
            }

            // Movement runs on every tick, while routes only change on replan ticks, so bandits
            // keep following their last path between plans.
            foreach (var bandit in activeAggressors)
            {
                if (stage == null)
                {
                    break;
                }

                if (stage.CurrentState != StageStateType.InProgress)
                {
                    continue;
                }

                // The list was built at the start of the tick, so membership and life are checked
                // again. Stunned bandits are interrupted and skip movement entirely.
                if (!bandits.Contains(bandit) || !IsLivingAggressor(bandit) || HoldStunned(bandit, now, ref refreshed))
                {
                    continue;
                }

                // A null Target never equals a player id, so an aggressor without a target finds
                // no victim here.
                EnemyBanditPlayer? victim = null;
                foreach (var candidate in players)
                {
                    if (candidate.Alive && candidate.Id == bandit.Target)
                    {
                        victim = candidate;
                        break;
                    }
                }

                // Without a living victim the aggressor just walks its current path.
                if (victim == null)
                {
                    bandit.Step(bandit.MovementSeconds(now, dt),
                        (a, b) => world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y)));
                    continue;
                }

                // Aim is set before moving so the reach test uses the current facing, and set
                // again after moving because the step changed the bandit's position.
                var current = victim.Value;
                bandit.TrackAttackAim(now, current.Position);
                // 칠 수 있는 거리까지 쫓아가고, 칠 수 없는 동안에는 칼끝을 마주 향한다.
                if (!MeleeReach(bandit, current))
                {
                    bandit.Step(bandit.MovementSeconds(now, dt),
                        (a, b) => world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y)));
                }

                bandit.TrackAttackAim(now, current.Position);
                // This only marks the start of the strike. QueueDueBanditAttacks later takes the
                // due strike from the bandit and queues the damage.
                if (bandit.AttackReady(now)
                    && CombatAuthorityService.IsCombatAlive(current.Id)
                    && MeleeReach(bandit, current))
                {
                    bandit.MarkAttackStarted(now);
                    refreshed = true;
                }
            }

            return refreshed;
        }

        /// <summary>
        /// Tests reach in 3D. The bandit stands at height 0, the victim at its own height, with the
        /// plane's y coordinate used as z. combatWorld must already exist, and both tick methods
        /// create it before they call this.
        /// </summary>
        bool MeleeReach(EnemyBandit bandit, EnemyBanditPlayer victim)
        {
            return MeleeStrikeRules.BanditStrikeLands(
                new StrikePoint(bandit.Position.x, 0d, bandit.Position.y), bandit.Yaw,
                new StrikePoint(victim.Position.x, victim.Height, victim.Position.y),
                combatWorld.IsStrikeBlocked);
        }

        /// <summary>
        /// Returns true for a stunned bandit so the caller skips it. Whatever Interrupt reports is
        /// ORed into changed, which triggers a broadcast.
        /// </summary>
        static bool HoldStunned(EnemyBandit bandit, double now, ref bool changed)
        {
            if (!IsStunned(bandit, now))
            {
                return false;
            }

            changed |= bandit.Interrupt(now);
            return true;
        }

        static bool IsStunned(EnemyBandit bandit, double now)
        {
            // Stun state comes from the active authority. Without an authority no bandit counts as
            // stunned.
            return AdvanceLink.Current.Authority?.Stunned(CombatantKind.Bandit, bandit.InstanceId, now) == true;
        }

        /// <summary>
        /// A thief that gave up stealing is treated as an aggressor from then on.
        /// </summary>
        static bool IsLivingAggressor(EnemyBandit bandit) =>
            (bandit.Role == EnemyRole.Aggressor || bandit.GaveUpStealing)
            && bandit.Hp > 0f
            && bandit.Behavior != EnemyBanditBehavior.Defeated;

        /// <summary>
        /// Drops targets that ReleaseIfTargetInvalid rejects for the given players, for every
        /// living aggressor, and logs each release. It returns true if any target was dropped.
        /// </summary>
        bool RefreshAggressorTargets(IReadOnlyList<EnemyBanditPlayer> players)
        {
            bool changed = false;
            foreach (var bandit in bandits)
            {
                if (!IsLivingAggressor(bandit))
                {
                    continue;
                }
                if (bandit.ReleaseIfTargetInvalid(players) is EnemyBanditSense sense)
                {
                    LogAggressorSense(bandit, sense);
                    changed = true;
                }
            }

            return changed;
        }

        static void LogAggressorSense(EnemyBandit bandit, EnemyBanditSense sense)
        {
            Debug.Log($"[EnemyBandit] role=Aggressor instance={bandit.InstanceId} target={sense.Target} "
                + (sense.Detected ? "detected" : $"released {sense.Reason}"));
        }

        public IReadOnlyList<BanditDebris> BomberDebris => debris;

        /// <summary>
        /// Registered with CombatStateHub in Awake as the debris source for combat state
        /// publishing.
        /// </summary>
        IEnumerable<BanditDebris> DebrisStates()
        {
            return debris;
        }

        /// <summary>
        /// Moves bombers that are alive and not yet armed toward the king. The goals are the king
        /// carriage and, when found, one point on the cart train behind it. On replan ticks each
        /// bomber gets a new route to the goals. A bomber that reaches a goal arms its detonation,
        /// which returns true and removes it from this list on later ticks.
        /// </summary>
        bool TickBombers(double now, float dt, bool replan)
        {
            activeBombers.Clear();
            foreach (var bandit in bandits)
            {
                if (bandit.IsLivingBomber && !bandit.DetonateAt.HasValue)
                {
                    activeBombers.Add(bandit);
                }
            }

            // Without a king carriage in progress nothing moves, so bombers wait in place.
            if (activeBombers.Count == 0 || !TryGetMoodKingPosition(out var kingPosition))
            {
                return false;
            }

            var goals = new List<Vector2> { kingPosition };
            // Only the first active follower in the stage scene with an active front mover adds a
            // goal, because of the break below.
            foreach (var follower in SceneObjects<CartTrainFollower>.Objects)
            {
                if (follower == null || !follower.isActiveAndEnabled || !follower.gameObject.activeInHierarchy
                    || follower.gameObject.scene != stage.gameObject.scene || follower.Front == null)
                {
                    continue;
                }

                var mover = follower.Front.GetComponent<KingCarriageMover>();
                if (mover == null || !mover.isActiveAndEnabled)
                {
                    continue;
                }

                // Samples the front carriage's trail at the follower's gap distance. If sampling
                // fails, the follower's own position is used instead.
                var point = mover.Trail.TrySample(follower.GapToFront, out var sampled, out _)
                    ? sampled : follower.transform.position;
                goals.Add(new Vector2(point.x, point.z));
                break;
            }

            if (navigation == null)
            {
                foreach (var candidate in FindObjectsByType<StageObstructionMap>())
                {
                    if (stage != null && candidate.gameObject.scene == stage.gameObject.scene)
                    {
                        navigation = new EnemyNavigationWorld(candidate, false);
                        break;
                    }
                }

                if (navigation == null)
                {
                    return false;
                }
            }

            var world = navigation;
            Func<Vector2, Vector2, bool> canMove =
                (a, b) => world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y));
            Func<Vector2, Vector2, bool> sightClear =
                (a, b) => EnemyBandit.SightClear(a, b, 2f, world.SightBlocked);
            bool changed = false;
            foreach (var bandit in activeBombers)
            {
                // Paths change only on replan ticks. TryBomberRoute picks a route toward the goals
                // using the shared sight test.
                if (replan)
                {
                    EnemyBandit.TryBomberRoute(CaptureBanditNavigation(world, bandit), goals, sightClear, out var route);
                    var points = planPoints;
                    points.Clear();
                    if (route != null)
                    {
                        foreach (var cell in route.Cells)
                        {
                            var p = RoadGrid.CellToWorld(cell);
                            points.Add(new Vector2(p.x, p.z));
                        }

                        points.Add(new Vector2(route.Endpoint.x, route.Endpoint.z));
                    }

                    bandit.SetPath(EnemyNavigation.ShortenPath(bandit.Position, points, canMove));
                }

                // A stunned bomber keeps its new path but neither moves nor arms this frame.
                if (IsStunned(bandit, now))
                {
                    continue;
                }

                // Reach is tested before stepping so a bomber already at a goal stays put. It is
                // tested again after the step so a bomber can arm on the same frame it arrives.
                if (!goals.Any(goal => EnemyBandit.BomberReached(bandit.Position, goal, sightClear)))
                {
                    bandit.Step(bandit.MovementSeconds(now, dt), canMove);
                }

                if (goals.Any(goal => EnemyBandit.BomberReached(bandit.Position, goal, sightClear))
                    && bandit.ArmDetonation(now))
                {
                    changed = true;
                    Debug.Log($"[EnemyBomber] instance={bandit.InstanceId} kind=reached_king at={now:R} "
                        + $"x={bandit.Position.x:R} z={bandit.Position.y:R} king_x={kingPosition.x:R} king_z={kingPosition.y:R}");
                }
            }

            return changed;
        }

        /// <summary>
        /// For each bandit whose detonation is due, pushes a damage-phase event keyed by detonation
        /// time, with ulong.MaxValue in the third slot and the instance id as the tie-break. When
        /// the event runs it checks the stage and the bomber again, and returns the prepared blast
        /// action, or null to skip.
        /// </summary>
        void QueueDueBomberBlasts(double now, EventQueue<Func<Action>> events)
        {
            foreach (var bomber in bandits)
            {
                if (bomber.DetonationDue(now) is not double at)
                {
                    continue;
                }

                events.Push(new EventOrderKey(at, EventPhase.Damage, ulong.MaxValue, bomber.InstanceId), () =>
                {
                    if (stage == null || stage.CurrentState != StageStateType.InProgress
                        || !bandits.Contains(bomber) || !bomber.IsLivingBomber)
                    {
                        return null;
                    }
                    // The guard compares DetonateAt with the captured time, so the blast is
                    // dropped if the bomber was removed, died or re-armed at another time before
                    // it runs.
                    return BombAuthorityService.PrepareBomberBlast(bomber.InstanceId, bomber.Position, at,
                        () => bandits.Contains(bomber) && bomber.IsLivingBomber && bomber.DetonateAt == at,
                        (explosionId, explodedAt) => FinishDetonation(bomber, explosionId, explodedAt));
                });
            }
        }

        /// <summary>
        /// Order: the king effect starts at the explosion time, then the bomber is retired, then
        /// the new state is broadcast.
        /// </summary>
        void FinishDetonation(EnemyBandit bomber, ulong explosionId, double at)
        {
            BeginKingExplosionEffect(explosionId, at);
            Retire(bomber, at);
            Debug.Log($"[EnemyBomber] instance={bomber.InstanceId} kind=detonated explosion={explosionId} at={at:R}");
            BroadcastCombat(Now);
        }

        /// <summary>
        /// Returns false and logs a rejection when there is no king or the king refuses to start
        /// the effect.
        /// </summary>
        bool BeginKingExplosionEffect(ulong explosionId, double at)
        {
            bool begun = king != null
                && king.TryBeginKingExplosion(AdvanceLink.Current.Authority?.Ledger.Context, explosionId, at);
            if (!begun)
            {
                Debug.Log($"[KingExplosionEffect] explosion={explosionId} exploded_at={at:R} kind=rejected");
            }

            return begun;
        }

        /// <summary>
        /// Each dead bomber leaves debris at its last position once. The id check stops a second
        /// drop while the dead bomber stays in the list. The list is sorted by id only after an
        /// addition, to keep its order stable.
        /// </summary>
        void DropBomberDebris(double now)
        {
            bool dropped = false;
            foreach (var bandit in bandits)
            {
                if (bandit.Role != EnemyRole.Bomber || bandit.Hp > 0f
                    || debris.Exists(d => d.InstanceId == bandit.InstanceId))
                {
                    continue;
                }

                debris.Add(EnemyBandit.Debris(bandit.InstanceId, bandit.Position, now));
                dropped = true;
                Debug.Log($"[EnemyBomber] instance={bandit.InstanceId} kind=debris_dropped at={now:R}");
            }

            if (dropped)
            {
                debris.Sort((a, b) => a.InstanceId.CompareTo(b.InstanceId));
            }
        }

        /// <summary>
        /// A non-finite time removes nothing. Otherwise debris expiring at or before now goes, so
        /// an entry with ExpiresAt 12.0 is removed at now 12.0.
        /// </summary>
        bool ExpireBomberDebris(double now)
        {
            if (!double.IsFinite(now))
            {
                return false;
            }

            return debris.RemoveAll(d => d.ExpiresAt <= now) > 0;
        }

        /// <summary>
        /// Authority-only entry point for combat. It refreshes aggressor and thief targets, turns
        /// each living bandit toward its target, and queues every strike the bandit reports as due.
        /// The bomber blasts are queued into the same queue. It broadcasts only when a target
        /// changed; the strikes broadcast when they resolve.
        /// </summary>
        public void QueueDueBanditAttacks(double now, CombatAuthority authority,
            EventQueue<Func<Action>> events)
        {
            if (!NetworkAuthority.IsAuthority || stage == null
                || stage.CurrentState != StageStateType.InProgress || navigation == null)
            {
                return;
            }

            var players = BanditPlayers();
            bool refreshed = RefreshAggressorTargets(players);
            refreshed |= RefreshThiefTargets(players, now);
            foreach (var bandit in bandits)
            {
                if (bandit.Hp <= 0f)
                {
                    continue;
                }

                // 타이머가 닿기 전에 칼끝을 먼저 돌린다.
                foreach (var victim in players)
                {
                    if (victim.Alive && bandit.Target == victim.Id)
                    {
                        bandit.TrackAttackAim(now, victim.Position);
                    }
                }

                // TakeDueStrike hands over the due strike and consumes it, so each strike is
                // queued once.
                if (!bandit.TakeDueStrike(now, out var strike))
                {
                    continue;
                }

                ulong id = bandit.InstanceId;
                // The key time never goes past now: a HitAt of 11.8 with now 12.0 sorts at 11.8,
                // while a HitAt of 12.3 sorts at 12.0.
                events.Push(new EventOrderKey(Math.Min(strike.HitAt, now), EventPhase.Damage, ulong.MaxValue, id), () =>
                {
                    if (stage == null || stage.CurrentState != StageStateType.InProgress)
                    {
                        return null;
                    }
                    // The outcome callback broadcasts with the time captured when the strike was
                    // queued.
                    return authority.PrepareBanditAttack(id, strike.Target, strike.HitAt, strike.AimYaw,
                        outcome => BroadcastCombat(now));
                });
            }

            QueueDueBomberBlasts(now, events);
            if (refreshed)
            {
                BroadcastCombat(now);
            }
        }

        /// <summary>
        /// Lets other authority code retire defeated bandits outside the tick and broadcast if any
        /// were retired.
        /// </summary>
        public void SettleDefeated(double now)
        {
            if (NetworkAuthority.IsAuthority && ReturnDefeated(now))
            {
                BroadcastCombat(now);
            }
        }

        /// <summary>
        /// Time of the previous LateUpdate that got past the state checks. It gives flee steps
        /// their own delta, separate from lastBanditTick.
        /// </summary>
        double? lastFleeTick;
        /// <summary>
        /// The recovery helper is rebuilt whenever the map it was made for changes.
        /// </summary>
        SceneEnemyRecovery recovery;
        StageObstructionMap recoveryMap;
        /// <summary>
        /// Ledger context captured in ResetAttempt and attached to item notices. It is null when
        /// there is no authority.
        /// </summary>
        AdvanceContext noticeContext;
        KingCarriage moodCarriage;
        Tutorial.TutorialScenario tutorialOwner;
        EnemyBandit tutorialBandit;
        StageManager stage;
        KingManager king;
        /// <summary>
        /// Built in ResetAttempt and dropped in UnbindStage. Update does nothing past the tutorial
        /// while it is null.
        /// </summary>
        EnemySpawnSchedule schedule;
        EnemySpawnRandom random;
        EnemyNavigationWorld navigation;
        EnemyNavigationWorld theftNavigation;
        SceneEnemyTheftWorld theftWorld;
        Func<bool> groundTributeAvailable;
        AdvanceAuthority challengeAuthority;
        double progressStartedAt;
        bool progressing;
        /// <summary>
        /// Incremented by every ResetAttempt and passed with schedule removals and cancellations so
        /// they target the current attempt.
        /// </summary>
        uint attempt;
        /// <summary>
        /// Seed for local spawn randomness when the authority offers none. Zero means not yet
        /// drawn.
        /// </summary>
        ulong runSeed;
        int lastStageNumber;
        /// <summary>
        /// Unscaled time before which Update will not search for a stage again.
        /// </summary>
        float nextBind;

        /// <summary>
        /// Second authority pass while the stage is in progress. It retires defeated bandits first,
        /// then moves thieves that carry goods. A thief whose exits are all blocked hands the goods
        /// back where it stands; one within 1 unit of its exit cell loses the goods and leaves.
        /// Pursuit data is updated afterwards, and a broadcast follows on any change or when the
        /// send cadence is due.
        /// </summary>
        void LateUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }

            if (!NetworkAuthority.IsAuthority || stage == null || stage.CurrentState != StageStateType.InProgress)
            {
                return;
            }

            double now = Now;
            // The first tick after a reset gets a zero delta, and a backwards clock is clamped to
            // zero.
            float fleeDt = lastFleeTick.HasValue ? (float)Math.Max(0d, now - lastFleeTick.Value) : 0f;
            lastFleeTick = now;
            bool refreshed = ReturnDefeated(now);
            // Defeated bandits are settled even before a navigation world exists, but fleeing
            // needs one.
            if (navigation == null)
            {
                return;
            }
            escapeBandits.Clear();
            escapeBandits.AddRange(bandits);
            foreach (var bandit in escapeBandits)
            {
                if (stage == null)
                {
                    break;
                }

                if (stage.CurrentState != StageStateType.InProgress)
                {
                    continue;
                }

                if (bandit.Role != EnemyRole.Thief || !bandits.Contains(bandit) || bandit.Hp <= 0f
                    || !bandit.Theft.HasStolen)
                {
                    continue;
                }

                // Escape.Update receives a factory and only captures navigation from the bandit's
                // position when the escape logic asks for it.
                var escapeStatus = bandit.Escape.Update(now, () =>
                    navigation.Capture(new Vector3(bandit.Position.x, 0f, bandit.Position.y), bandit.NavigationCache));
                // A ready route becomes the bandit's path. WaitingForReplan keeps the old path,
                // and any other status clears it.
                if (escapeStatus == EnemyEscapePathStatus.Ready && bandit.Escape.Route != null)
                {
                    var points = planPoints;
                    points.Clear();
                    foreach (var cell in bandit.Escape.Route.Cells)
                    {
                        var p = RoadGrid.CellToWorld(cell);
                        points.Add(new Vector2(p.x, p.z));
                    }

                    var endpoint = bandit.Escape.Route.Endpoint;
                    points.Add(new Vector2(endpoint.x, endpoint.z));
                    bandit.SetPath(EnemyNavigation.ShortenPath(bandit.Position, points,
                        (a, b) => navigation.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y))));
                }
                else if (escapeStatus != EnemyEscapePathStatus.WaitingForReplan)
                {
                    bandit.SetPath(Array.Empty<Vector2>());
                }

                bandit.RefreshMovementSlows(now);
                refreshed |= bandit.ContinuePassiveEscape();
                // If the goods cannot be returned yet, the thief stays and is tried again on the
                // next frame.
                if (escapeStatus == EnemyEscapePathStatus.AllExitsBlocked)
                {
                    // 어느 가장자리에도 길이 없으면, 서 있는 자리에서 물건을 돌려준다.
                    if (ReturnGoods(bandit, now, "all_exits_blocked"))
                    {
                        Retire(bandit, now);
                        refreshed = true;
                    }
                    continue;
                }
                // Returning goods or retiring can raise callbacks, so the stage state is checked
                // again before moving.
                if (stage == null || stage.CurrentState != StageStateType.InProgress)
                {
                    break;
                }
                if (!bandits.Contains(bandit))
                {
                    continue;
                }
                bool stunned = HoldStunned(bandit, now, ref refreshed);
                // Only a thief without a target that is not stunned walks its escape path, using
                // the flee delta from this LateUpdate.
                if (bandit.Target == null && !stunned)
                {
                    bandit.Step(bandit.FleeStepSeconds(now, fleeDt),
                        (a, b) => navigation.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y)));
                }

                if (bandit.Escape.Route != null && bandit.Escape.Exit is Vector2Int exit)
                {
                    var point = RoadGrid.CellToWorld(exit);
                    // Distance is measured on the ground plane to the exit cell's centre. For
                    // example, a thief 0.8 units away escapes, while one 1.2 units away keeps
                    // moving.
                    if ((new Vector2(point.x, point.z) - bandit.Position).magnitude <= 1f)
                    {
                        LoseGoods(bandit, now, "escaped");
                        Retire(bandit, now);
                        refreshed = true;
                    }
                }
            }

            // Pursuit pairs are pushed every frame so the combat service tracks which bandit
            // chases which player.
            CombatAuthorityService.Current?.UpdatePursuit(now, BanditPursuits());
            if (refreshed || now >= nextCombatSend)
            {
                BroadcastCombat(now);
            }
        }

        /// <summary>
        /// Puts a carried item back into the scene through SceneEnemyRecovery and reports it. It
        /// returns true when nothing is carried or the return worked. It returns false when there
        /// is no obstruction map in the stage scene or TryReturn fails, and the callers then keep
        /// the bandit. The map is cached and searched for again when it belongs to another scene.
        /// </summary>
        bool ReturnGoods(EnemyBandit bandit, double now, string reason)
        {
            var carried = bandit.Theft.Stolen;
            if (carried == null)
            {
                return true;
            }

            var map = recoveryMap;
            if (map == null || stage == null || map.gameObject.scene != stage.gameObject.scene)
            {
                map = null;
                foreach (var candidate in SceneObjects<StageObstructionMap>.Active)
                {
                    if (stage != null && candidate.gameObject.scene == stage.gameObject.scene)
                    {
                        map = candidate;
                        break;
                    }
                }
            }
            if (map == null)
            {
                return false;
            }
            if (recovery == null || recoveryMap != map)
            {
                recoveryMap = map;
                recovery = new SceneEnemyRecovery(map);
            }
            if (!recovery.TryReturn(bandit, bandits, out var returnPoint))
            {
                return false;
            }

            var ledger = AdvanceLink.Current.Authority;
            // With no authority the event id is 0.
            ulong eventId = ledger == null ? 0UL : ledger.Ledger.NextEventId();
            // The reason string picks the notice kind: "all_exits_blocked" reports NoPathReturned,
            // and every other reason reports Recovered.
            EnemyNoticeWire.Item(eventId, bandit.InstanceId,
                reason == "all_exits_blocked" ? BanditNoticeKind.NoPathReturned : BanditNoticeKind.Recovered,
                carried, now, reason, noticeContext);
            Debug.Log($"[EnemyTheft] event={eventId} instance={bandit.InstanceId} kind=returned reason={reason} item={carried.InstanceId} category={carried.Category} item_index={carried.ItemIndex} resource={carried.Resource} amount={carried.Amount} origin={carried.Origin} x={returnPoint.x:R} z={returnPoint.z:R} at={now:R}");
            return true;
        }

        /// <summary>
        /// Drops the carried item for good. It reports nothing unless ReleaseStolen accepts the
        /// release. "escaped" maps to Escaped and every other reason to SegmentLost.
        /// </summary>
        void LoseGoods(EnemyBandit bandit, double now, string reason)
        {
            var carried = bandit.Theft.Stolen;
            if (carried == null || !bandit.Theft.ReleaseStolen(carried.InstanceId))
            {
                return;
            }

            var ledger = AdvanceLink.Current.Authority;
            ulong eventId = ledger == null ? 0UL : ledger.Ledger.NextEventId();
            EnemyNoticeWire.Item(eventId, bandit.InstanceId,
                reason == "escaped" ? BanditNoticeKind.Escaped : BanditNoticeKind.SegmentLost,
                carried, now, reason, noticeContext);
            Debug.Log($"[EnemyTheft] event={eventId} instance={bandit.InstanceId} kind=lost reason={reason} item={carried.InstanceId} category={carried.Category} item_index={carried.ItemIndex} resource={carried.Resource} amount={carried.Amount} origin={carried.Origin} at={now:R}");
        }

        /// <summary>
        /// Removes the bandit from the schedule for the current attempt, from the live list, and
        /// from combat pursuit.
        /// </summary>
        void Retire(EnemyBandit bandit, double now)
        {
            schedule?.Remove(attempt, bandit.InstanceId);
            bandits.Remove(bandit);
            CombatAuthorityService.Current?.RemoveBanditPursuer(bandit.InstanceId, now);
        }

        /// <summary>
        /// Drops debris first, while dead bombers are still in the list and their position is
        /// known. Then it retires every dead bandit, except one whose stolen goods cannot be
        /// returned, which stays until a later call succeeds. It walks a copy because Retire edits
        /// the list.
        /// </summary>
        bool ReturnDefeated(double now)
        {
            bool refreshed = false;
            DropBomberDebris(now);
            foreach (var bandit in bandits.ToArray())
            {
                if (bandit.Hp <= 0f)
                {
                    if (!bandit.Theft.HasStolen || ReturnGoods(bandit, now, "killed"))
                    {
                        Retire(bandit, now);
                        refreshed = true;
                    }
                }
            }

            return refreshed;
        }

        /// <summary>
        /// Every remaining bandit loses what it carries with reason "segment_ended". Bandits are
        /// not removed here; callers clear them afterwards.
        /// </summary>
        void SettleSegmentItems(double now, bool recoverDefeated)
        {
            if (recoverDefeated)
            {
                ReturnDefeated(now);
            }

            foreach (var bandit in bandits.ToArray())
            {
                LoseGoods(bandit, now, "segment_ended");
            }
        }

        /// <summary>
        /// Finds the first active, enabled king carriage in the stage scene, caches it, and returns
        /// its ground-plane position. It fails without a stage, without a king manager, or outside
        /// progress.
        /// </summary>
        bool TryGetMoodKingPosition(out Vector2 logicalKing)
        {
            logicalKing = default;
            if (stage == null || king == null || stage.CurrentState != StageStateType.InProgress)
            {
                return false;
            }

            if (moodCarriage == null || moodCarriage.gameObject.scene != stage.gameObject.scene)
            {
                moodCarriage = null;
                foreach (var candidate in FindObjectsByType<KingCarriage>(FindObjectsSortMode.None))
                {
                    if (candidate.isActiveAndEnabled && candidate.gameObject.scene == stage.gameObject.scene)
                    {
                        moodCarriage = candidate;
                        break;
                    }
                }
            }

            if (moodCarriage == null)
            {
                return false;
            }

            var position = moodCarriage.transform.position;
            logicalKing = new Vector2(position.x, position.z);
            return true;
        }
        /// <summary>
        /// Advances theft for thieves that have no target, carry nothing and are not stunned. When
        /// the chosen target is a chest and a completion time is set, the chest opening starts with
        /// callbacks that check and receive the theft, and the theft's completion time follows the
        /// chest's. If the chest cannot be opened for this bandit, the theft is cancelled and
        /// prepared again as unavailable. It returns true when a behavior changed.
        /// </summary>
        bool PrepareThefts(double now, SceneEnemyTheftWorld items)
        {
            bool refreshed = false;
            foreach (var bandit in bandits)
            {
                if (bandit.Role != EnemyRole.Thief || bandit.Hp <= 0f)
                {
                    continue;
                }

                if (bandit.Target == null && !bandit.Theft.HasStolen && !IsStunned(bandit, now))
                {
                    var before = bandit.Behavior;
                    bool had = bandit.Theft.CompleteAt.HasValue;
                    bandit.PrepareTheft(now, bandit.Theft.Target is EnemyTheftCandidate selected
                        && items.Available(selected));
                    if (bandit.Theft.Target is { } targetCandidate && targetCandidate.Source == EnemyTheftSource.Chest
                        && bandit.Theft.CompleteAt != null)
                    {
                        var chest = items.Chest(targetCandidate);
                        if (chest != null && !chest.IsOpening)
                        {
                            chest.BeginThiefOpening(bandit.InstanceId,
                                () => CanReceiveChestTheft(bandit, chest),
                                holding => ReceiveChestTheft(bandit, chest, holding));
                        }

                        if (chest != null && chest.IsThiefOpeningFor(bandit.InstanceId))
                        {
                            bandit.Theft.SetCompletionAt(chest.CompletesAt);
                        }
                        else
                        {
                            bandit.Theft.Cancel();
                            bandit.PrepareTheft(now, false);
                        }
                    }
                    refreshed |= before != bandit.Behavior;
                    // Logs only the tick on which a completion time first appears, not every frame
                    // while it waits.
                    if (!had && bandit.Theft.CompleteAt != null)
                    {
                        var picked = bandit.Theft.Target.Value;
                        Debug.Log($"[EnemyTheft] instance={bandit.InstanceId} kind=started item={picked.Holding.InstanceId} complete_at={bandit.Theft.CompleteAt.Value:R}");
                    }
                }
            }

            return refreshed;
        }

        /// <summary>
        /// Queues non-chest thefts whose completion is due as behavior-phase events at their
        /// completion time. Chest thefts finish through the chest's receive callback instead.
        /// </summary>
        public void QueueDueThefts(double now, EventQueue<Action> events)
        {
            if (events == null || stage == null || stage.CurrentState != StageStateType.InProgress
                || !NetworkAuthority.IsAuthority)
            {
                return;
            }

            foreach (var bandit in bandits)
            {
                if (bandit.Hp <= 0f || !bandit.Theft.Due(now) || IsStunned(bandit, now))
                {
                    continue;
                }

                if (bandit.Theft.Target is { Source: EnemyTheftSource.Chest })
                {
                    continue;
                }

                ulong id = bandit.InstanceId;
                double at = bandit.Theft.CompleteAt.Value;
                events.Push(new EventOrderKey(at, EventPhase.Behavior, 0UL, id), () => CompleteTheft(id, at, now));
            }
        }

        /// <summary>
        /// Runs a queued theft. It checks that the thief is still alive, untargeted, empty-handed
        /// and due at the same time, then runs PrepareTheft again with current availability. A
        /// moved completion time means the theft was cancelled. A failed Transfer cancels and
        /// prepares the theft again as unavailable.
        /// </summary>
        void CompleteTheft(ulong id, double at, double now)
        {
            if (stage == null || stage.CurrentState != StageStateType.InProgress || navigation == null)
            {
                return;
            }

            var bandit = bandits.FirstOrDefault(b => b.InstanceId == id);
            if (bandit == null || bandit.Role != EnemyRole.Thief || bandit.Hp <= 0f || bandit.Target != null
                || bandit.Theft.HasStolen || bandit.Theft.CompleteAt != at || !bandit.Theft.Due(now))
            {
                return;
            }

            var world = TheftWorld();
            // The availability test uses the theft world's current data, so an item that moved out
            // of range or changed owner since queueing changes CompleteAt.
            bandit.PrepareTheft(now, bandit.Theft.Target is { } choice && world.Available(choice));
            if (bandit.Theft.CompleteAt != at)
            {
                Debug.Log($"[EnemyTheft] instance={id} kind=cancelled reason=ownership_or_range_changed at={at:R}");
                BroadcastCombat(now);
                return;
            }

            // PrepareTheft may also give the thief a target, and that also stops the transfer.
            if (bandit.Target != null || bandit.Theft.CompleteAt != at)
            {
                BroadcastCombat(now);
                return;
            }

            if (!world.Transfer(bandit, at))
            {
                bandit.Theft.Cancel();
                bandit.PrepareTheft(now, false);
                Debug.Log($"[EnemyTheft] instance={id} kind=cancelled reason=ownership_changed at={at:R}");
                BroadcastCombat(now);
                return;
            }

            var carried = bandit.Theft.Stolen;
            var ledger = AdvanceLink.Current.Authority;
            ulong eventId = ledger == null ? 0UL : ledger.Ledger.NextEventId();
            EnemyNoticeWire.Item(eventId, id, BanditNoticeKind.Stolen, carried, at, "transferred",
                noticeContext);
            Debug.Log($"[EnemyTheft] event={eventId} instance={id} kind=transferred item={carried.InstanceId} amount={carried.Amount} origin={carried.Origin} at={at:R}");
            BroadcastCombat(now);
        }


        /// <summary>
        /// Called by the chest when its thief opening completes, using the chest's completion time.
        /// It checks the conditions again, lets the bandit accept the holding, then sends a Stolen
        /// notice and broadcasts.
        /// </summary>
        bool ReceiveChestTheft(EnemyBandit bandit, Items.LootChest chest, Holding holding)
        {
            double at = chest.CompletesAt;
            if (!CanReceiveChestTheft(bandit, chest) || !bandit.AcceptTheft(at, holding))
            {
                return false;
            }

            var ledger = AdvanceLink.Current.Authority;
            ulong eventId = ledger == null ? 0UL : ledger.Ledger.NextEventId();
            EnemyNoticeWire.Item(eventId, bandit.InstanceId, BanditNoticeKind.Stolen, holding, at,
                "transferred", noticeContext);
            BroadcastCombat(Now);
            return true;
        }

        /// <summary>
        /// All of these must hold: the stage is in progress, the thief is alive, listed,
        /// untargeted, empty-handed and not stunned, its completion time equals the chest's, its
        /// selected chest id matches, and it stands within 1.5 units of the chest on the ground
        /// plane.
        /// </summary>
        bool CanReceiveChestTheft(EnemyBandit bandit, Items.LootChest chest)
        {
            return stage != null && stage.CurrentState == StageStateType.InProgress
                && bandits.Contains(bandit) && bandit.Hp > 0f && bandit.Target == null
                && !bandit.Theft.HasStolen && bandit.Theft.CompleteAt == chest.CompletesAt
                && !IsStunned(bandit, Now)
                && bandit.Theft.Target is { Source: EnemyTheftSource.Chest } selected && selected.SourceId == chest.ChestId
                && Vector2.Distance(bandit.Position, new Vector2(chest.transform.position.x,
                    chest.transform.position.z)) <= 1.5f;
        }

        static bool IsLivingThief(EnemyBandit bandit)
        {
            return bandit.Role == EnemyRole.Thief && bandit.Hp > 0f
                && bandit.Behavior != EnemyBanditBehavior.Defeated;
        }

        /// <summary>
        /// Moves thieves that are still hunting: alive, not given up, not carrying. On replan ticks
        /// it refreshes the theft world, keeps any retaliation target, routes toward a targeted
        /// player or a selected theft candidate, and gives up stealing when nothing can be chosen
        /// and no theft has started. Every tick it prepares thefts, steps, and may start a strike
        /// like an aggressor.
        /// </summary>
        bool TickThieves(double now, float dt, bool replan)
        {
            activeThieves.Clear();
            foreach (var bandit in bandits)
            {
                if (IsLivingThief(bandit) && !bandit.GaveUpStealing && !bandit.Theft.HasStolen)
                {
                    activeThieves.Add(bandit);
                }
            }

            if (activeThieves.Count == 0)
            {
                return false;
            }

            var players = BanditPlayers();
            bool refreshed = RefreshThiefTargets(players, now);
            if (navigation == null)
            {
                foreach (var candidate in FindObjectsByType<StageObstructionMap>())
                {
                    if (stage != null && candidate.gameObject.scene == stage.gameObject.scene)
                    {
                        navigation = new EnemyNavigationWorld(candidate, false);
                        break;
                    }
                }

                if (navigation == null)
                {
                    return refreshed;
                }
            }

            var world = navigation;
            var theftWorld = TheftWorld();
            if (replan)
            {
                // During a batched tick the theft world is refreshed against the same navigation
                // capture revision the routes will use.
                if (batchingNavigation)
                {
                    theftWorld.Refresh(PlanCapture(world).Revision);
                }
                else
                {
                    theftWorld.Refresh();
                }
            }
            combatWorld ??= new SceneCombatWorld(
                AdvanceLink.Current,
                null);
            if (replan)
            {
                foreach (var bandit in activeThieves)
                {
                    var nav = CaptureBanditNavigation(world, bandit);
                    Func<Vector2, float?> distanceTo = p => nav.TryDistance(
                            new EnemyNavigationCandidate(0UL, new Vector3(p.x, 0f, p.y)), out float distance)
                            ? distance
                            : default(float?);
                    // MaintainRetaliation uses the same path distance as route planning and
                    // reports a released retaliation target.
                    if (bandit.MaintainRetaliation(now, players, distanceTo) is EnemyBanditSense releasedRetaliation)
                    {
                        LogThiefRelease(bandit, releasedRetaliation);
                        refreshed = true;
                    }

                    EnemyNavigationRoute route = null;
                    if (bandit.Target is ulong id)
                    {
                        foreach (var player in players)
                        {
                            if (player.Alive && player.Id == id)
                            {
                                nav.TryRoute(
                                    new EnemyNavigationCandidate(player.Id, new Vector3(player.Position.x, 0f,
                                        player.Position.y)), out route);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // 이미 시작한 상자 개봉은 가까운 건 검사보다 우선하고, 강제 회수까지 유지한다.
                        bool started = bandit.Theft.CompleteAt.HasValue;
                        // A started theft whose target is still available keeps it, refreshed
                        // through Current. Otherwise a new candidate is chosen from path distances
                        // and the mood bonus.
                        EnemyTheftCandidate? selected;
                        if (!started || bandit.Theft.Target == null
                            || !theftWorld.Available(bandit.Theft.Target.Value))
                        {
                            selected = EnemyTheft.Select(theftWorld.Candidates, distanceTo, theftWorld.MoodBonus);
                        }
                        else
                        {
                            selected = theftWorld.Current(bandit.Theft.Target.Value);
                        }
                        bandit.Theft.SetTarget(selected);
                        // Giving up happens only when nothing is selected and no theft is
                        // underway. From then on IsLivingAggressor picks this thief up.
                        if (!selected.HasValue && !started)
                        {
                            bandit.GiveUpStealing();
                            refreshed = true;
                        }
                        if (selected.HasValue)
                        {
                            // The route candidate carries the holding's instance id and the
                            // candidate's ground-plane position.
                            nav.TryRoute(
                                new EnemyNavigationCandidate(selected.Value.Holding.InstanceId, new Vector3(selected.Value.Position.x, 0f, selected.Value.Position.y)),
                                out route);
                        }
                    }

                    var points = planPoints;
                    points.Clear();
                    if (route != null)
                    {
                        foreach (var cell in route.Cells)
                        {
                            var p = RoadGrid.CellToWorld(cell);
                            points.Add(new Vector2(p.x, p.z));
                        }

                        points.Add(new Vector2(route.Endpoint.x, route.Endpoint.z));
                    }

                    bandit.SetPath(EnemyNavigation.ShortenPath(bandit.Position, points,
                        (a, b) => world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y))));
                }
            }

            foreach (var bandit in activeThieves)
            {
                if (stage == null)
                {
                    break;
                }

                if (stage.CurrentState != StageStateType.InProgress)
                {
                    continue;
                }

                if (!bandits.Contains(bandit) || !IsLivingThief(bandit) || bandit.GaveUpStealing || bandit.Theft.HasStolen
                    || HoldStunned(bandit, now, ref refreshed))
                {
                    continue;
                }

                EnemyBanditPlayer? victim = null;
                foreach (var candidate in players)
                {
                    if (candidate.Alive && candidate.Id == bandit.Target)
                    {
                        victim = candidate;
                        break;
                    }
                }

                var before = bandit.Behavior;
                // PrepareTheft runs every tick so losing the selected item takes effect before the
                // next replan.
                bandit.PrepareTheft(now, bandit.Theft.Target is EnemyTheftCandidate selected && theftWorld.Available(selected));
                refreshed |= before != bandit.Behavior;
                if (victim != null)
                {
                    bandit.TrackAttackAim(now, victim.Value.Position);
                }
                // A thief without a victim, or one not yet in reach of it, keeps walking.
                if (victim == null || !MeleeReach(bandit, victim.Value))
                {
                    bandit.Step(bandit.MovementSeconds(now, dt),
                        (a, b) => world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y)));
                }

                if (victim != null)
                {
                    var current = victim.Value;
                    bandit.TrackAttackAim(now, current.Position);
                    if (bandit.AttackReady(now)
                        && CombatAuthorityService.IsCombatAlive(current.Id)
                        && MeleeReach(bandit, current))
                    {
                        bandit.MarkAttackStarted(now);
                        refreshed = true;
                    }
                }
            }

            // PrepareThefts is written first so it runs even when refreshed is already true.
            return PrepareThefts(now, theftWorld) || refreshed;
        }


        /// <summary>
        /// Authority hook for a player hitting a living thief. The hit may continue a passive
        /// escape or switch the thief to the attacker, and then an invalid target is released. It
        /// logs and broadcasts only when one of these changed something.
        /// </summary>
        public void ReactToPlayerHit(ulong banditId, ulong attacker, double hitAt)
        {
            if (!NetworkAuthority.IsAuthority || stage == null || stage.CurrentState != StageStateType.InProgress)
            {
                return;
            }

            var bandit = bandits.Find(b => b.InstanceId == banditId);
            if (bandit == null || !IsLivingThief(bandit))
            {
                return;
            }

            bool refreshed = bandit.ContinuePassiveEscape();
            refreshed |= bandit.ReactToPlayerHit(attacker);
            if (bandit.ReleaseIfTargetInvalid(BanditPlayers()) is EnemyBanditSense releasedHitTarget)
            {
                LogThiefRelease(bandit, releasedHitTarget);
                refreshed = true;
            }
            if (!refreshed)
            {
                return;
            }

            Debug.Log($"[EnemyBandit] role=Thief instance={banditId} kind=player_hit attacker={attacker} at={hitAt:R}");
            BroadcastCombat(Now);
        }

        /// <summary>
        /// For each bandit whose retaliation path deadline has passed, pushes a behavior event at
        /// that deadline. When it runs, it does nothing if the bandit is gone or its deadline
        /// moved. Otherwise it refreshes thief targets at the deadline time and broadcasts on a
        /// change.
        /// </summary>
        public void QueueDueThiefReleases(double now, EventQueue<Action> events)
        {
            if (events == null || !double.IsFinite(now) || !NetworkAuthority.IsAuthority || stage == null
                || stage.CurrentState != StageStateType.InProgress)
            {
                return;
            }

            foreach (var bandit in bandits)
            {
                if (bandit.RetaliationPathDeadline is not double at || at > now)
                {
                    continue;
                }

                ulong id = bandit.InstanceId;
                events.Push(new EventOrderKey(at, EventPhase.Behavior, 0UL, id), () =>
                {
                    if (stage == null || stage.CurrentState != StageStateType.InProgress || !bandits.Contains(bandit)
                        || bandit.RetaliationPathDeadline != at)
                    {
                        return;
                    }
                    if (RefreshThiefTargets(BanditPlayers(), at))
                    {
                        BroadcastCombat(now);
                    }
                });
            }
        }

        /// <summary>
        /// Carrying thieves only continue their passive escape. Others drop invalid targets. If
        /// nothing was dropped and a retaliation path check is due, the retaliation is checked
        /// again against path distance from a fresh navigation capture. Every release is logged and
        /// marks a change.
        /// </summary>
        bool RefreshThiefTargets(IReadOnlyList<EnemyBanditPlayer> players, double now)
        {
            bool refreshed = false;
            foreach (var bandit in bandits)
            {
                if (!IsLivingThief(bandit) || bandit.GaveUpStealing)
                {
                    continue;
                }

                if (bandit.Theft.HasStolen)
                {
                    refreshed |= bandit.ContinuePassiveEscape();
                    continue;
                }

                var sense = bandit.ReleaseIfTargetInvalid(players);
                if (sense == null && bandit.RetaliationPathCheckDue(now) && navigation != null)
                {
                    var nav = navigation.Capture(new Vector3(bandit.Position.x, 0f, bandit.Position.y),
                        bandit.NavigationCache);
                    sense = bandit.MaintainRetaliation(now, players,
                        p => nav.TryDistance(new EnemyNavigationCandidate(0UL, new Vector3(p.x, 0f, p.y)),
                            out float distance) ? distance : default(float?));
                }
                if (sense is EnemyBanditSense release)
                {
                    LogThiefRelease(bandit, release);
                    refreshed = true;
                }
            }

            return refreshed;
        }

        static void LogThiefRelease(EnemyBandit bandit, EnemyBanditSense sense)
        {
            Debug.Log($"[EnemyBandit] role=Thief instance={bandit.InstanceId} target={sense.Target} released {sense.Reason}");
        }

        /// <summary>
        /// Spawns one tutorial aggressor during the Prepare state for a tutorial in the stage's
        /// scene. A repeated call from the same owner returns the existing bandit; another owner
        /// gets null while one is active. Ids come from the ledger when present.
        /// </summary>
        public EnemyBandit BeginTutorialEncounter(Tutorial.TutorialScenario owner, Vector3 position)
        {
            if (owner == null || !NetworkAuthority.IsAuthority || stage == null
                || stage.gameObject.scene != owner.gameObject.scene || stage.CurrentState != StageStateType.Prepare)
            {
                return null;
            }
            if (tutorialOwner != null)
            {
                return tutorialOwner == owner ? tutorialBandit : null;
            }

            var ids = LedgerIds.Current();
            tutorialOwner = owner;
            tutorialBandit = new EnemyBandit(ids.NextInstanceId(), ids.NextEventId(),
                new Vector2(position.x, position.z), EnemyRole.Aggressor, Now);
            bandits.Add(tutorialBandit);
            BroadcastCombat(Now);
            return tutorialBandit;
        }

        /// <summary>
        /// Only the owner that began the encounter can end it. The bandit is retired and the
        /// encounter state is cleared.
        /// </summary>
        public void EndTutorialEncounter(Tutorial.TutorialScenario owner)
        {
            if (tutorialOwner != owner)
            {
                return;
            }

            if (tutorialBandit != null)
            {
                Retire(tutorialBandit, Now);
            }
            tutorialOwner = null;
            tutorialBandit = null;
            BroadcastCombat(Now);
        }

        /// <summary>
        /// The first test uses a reference check and catches only a missing owner. The Unity
        /// equality in the next test is also true for a destroyed owner, so a destroyed, disabled
        /// or moved owner ends the encounter. Returning true makes Update skip the schedule and
        /// normal bandit ticking.
        /// </summary>
        bool TickTutorialEncounter()
        {
            if (tutorialOwner is null)
            {
                return false;
            }

            if (tutorialOwner == null || !tutorialOwner.isActiveAndEnabled || stage == null
                || tutorialOwner.gameObject.scene != stage.gameObject.scene)
            {
                EndTutorialEncounter(tutorialOwner);
                return false;
            }

            ReturnDefeated(Now);
            if (Now >= nextCombatSend)
            {
                BroadcastCombat(Now);
            }
            return true;
        }

        /// <summary>
        /// Clears the static before scenes load so a new play session starts without a stale
        /// instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            Instance = null;
        }

        /// <summary>
        /// After the first scene loads, creates one host object that survives scene changes, unless
        /// an instance already exists.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            if (Instance != null)
            {
                return;
            }

            var host = new GameObject("EnemySpawnService");
            DontDestroyOnLoad(host);
            host.AddComponent<EnemySpawnService>();
        }

        /// <summary>
        /// Registers this instance's method groups with the combat state hub, which reads bandits,
        /// debris and pursuits through them.
        /// </summary>
        void Awake()
        {
            Instance = this;
            SceneManager.sceneLoaded += SceneLoaded;
            CombatStateHub.Bandits = BanditStates;
            CombatStateHub.Debris = DebrisStates;
            CombatStateHub.Pursuits = BanditPursuits;
        }

        /// <summary>
        /// Each hub slot is cleared only if it still holds this instance's method, since delegate
        /// equality compares target and method; providers set by another instance stay. Unbinding
        /// settles items and drops the schedule.
        /// </summary>
        void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            if (CombatStateHub.Bandits == (Func<IEnumerable<BanditState>>)BanditStates)
            {
                CombatStateHub.Bandits = null;
            }
            if (CombatStateHub.Debris == (Func<IEnumerable<BanditDebris>>)DebrisStates)
            {
                CombatStateHub.Debris = null;
            }
            if (CombatStateHub.Pursuits == (Func<IEnumerable<(ulong, ulong)>>)BanditPursuits)
            {
                CombatStateHub.Pursuits = null;
            }
            UnbindStage();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// A new scene drops the old binding and lets the next Update search for a stage at once.
        /// When neither the session nor the ledger has an active run, the local seed and last stage
        /// number are reset so the next run draws a fresh seed.
        /// </summary>
        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            UnbindStage();
            nextBind = 0f;
            if (!AdvanceLink.Session.IsRunActive && AdvanceLink.Current.Authority?.Ledger.IsRunActive != true)
            {
                runSeed = 0UL;
                lastStageNumber = 0;
            }
        }

        /// <summary>
        /// Settles carried items while the bandits still exist, so losses are reported before
        /// ResetBanditRuntime clears them. Then it detaches every event handler and drops the
        /// schedule, navigation and stage bindings.
        /// </summary>
        void UnbindStage()
        {
            if (challengeAuthority != null)
            {
                challengeAuthority.ChallengeWindowChanged -= ChallengeWindowChanged;
            }
            challengeAuthority = null;
            if (NetworkAuthority.IsAuthority)
            {
                SettleSegmentItems(Now, false);
            }
            if (stage != null)
            {
                stage.OnStageStateChanged -= StateChanged;
            }
            if (king != null)
            {
                king.OnKingReset -= ResetAttempt;
            }
            warnings.Clear();
            schedule?.Stop();
            outgoing.Clear();
            ResetBanditRuntime();
            schedule = null;
            random = null;
            navigation = null;
            stage = null;
            king = null;
            progressing = false;
        }

        /// <summary>
        /// Each frame: bind a stage if none is bound, run the tutorial encounter, and, as authority
        /// with a schedule in progress, tick the schedule. Due warnings become spawns or
        /// cancellations, new reservations get warning slots, bandits are ticked, and notices are
        /// flushed.
        /// </summary>
        void Update()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }

            if (stage == null && Time.unscaledTime >= nextBind)
            {
                // The search repeats at most every 0.5 unscaled seconds while no stage is found.
                nextBind = Time.unscaledTime + 0.5f;
                stage = FindAnyObjectByType<StageManager>();
                if (stage != null)
                {
                    stage.OnStageStateChanged += StateChanged;
                    king = FindAnyObjectByType<KingManager>();
                    if (king != null)
                    {
                        king.OnKingReset += ResetAttempt;
                    }
                    if (NetworkAuthority.IsAuthority)
                    {
                        ResetAttempt();
                    }
                }
            }

            if (TickTutorialEncounter())
            {
                return;
            }

            if (stage == null || !NetworkAuthority.IsAuthority || schedule == null)
            {
                return;
            }

            // Outside progress the schedule is stopped and bandits are cleared on every frame.
            if (stage.CurrentState != StageStateType.InProgress)
            {
                schedule.Stop();
                ClearBandits();
                Flush();
                return;
            }

            if (!progressing)
            {
                progressStartedAt = Now;
                progressing = true;
            }

            double now = Now;
            // The schedule sees seconds since progress began, never negative. The ground tribute
            // check is built once and reused.
            schedule.Tick(Math.Max(0d, now - progressStartedAt), Humans, false,
                groundTributeAvailable ??= new Func<bool>(HasGroundTribute));
            EnemySpawnSiteMap sites = null;
            // The site map is captured once, only when a warning is due or a reservation needs a
            // site, and is shared by the rest of the frame.
            foreach (ulong due in warnings.Due(now))
            {
                sites ??= CaptureSites();
                var notice = warnings.Resolve(due, slot =>
                {
                    // A slot spawns only when the site check returns no value for its cell and the
                    // schedule accepts MarkSpawned. Otherwise it is cancelled as RecheckFailed.
                    if (!sites.Check(slot.Cell).HasValue && schedule.MarkSpawned(attempt, slot.InstanceId))
                    {
                        return null;
                    }
                    schedule.Cancel(attempt, slot.InstanceId, EnemySpawnCancelReason.RecheckFailed);
                    return EnemySpawnCancelReason.RecheckFailed;
                });
                if (notice != null)
                {
                    outgoing.Add(notice);
                    foreach (var slot in notice.Slots)
                    {
                        if (slot.Status == EnemySpawnSlotStatus.Spawned)
                        {
                            // Each spawned slot becomes a bandit carrying the notice's event id,
                            // at the slot's position and role.
                            bandits.Add(new EnemyBandit(slot.InstanceId, notice.EventId, slot.Position, slot.Role, now));
                        }
                    }
                }
            }

            // Reservations that already have a warning are skipped. The rest are grouped by event
            // id in the order each id first appears.
            var pending = new List<EnemySpawnReservation>();
            foreach (var reservation in schedule.Reservations)
            {
                if (!warnings.Contains(reservation.InstanceId))
                {
                    pending.Add(reservation);
                }
            }

            var eventIds = new List<ulong>();
            foreach (var reservation in pending)
            {
                if (!eventIds.Contains(reservation.EventId))
                {
                    eventIds.Add(reservation.EventId);
                }
            }

            foreach (ulong eventId in eventIds)
            {
                var group = pending.FindAll(entry => entry.EventId == eventId);
                sites ??= CaptureSites();
                var candidates = sites.Candidates();
                var map = sites;
                // Pick returns up to one cell per reservation, weighted by quadrant against the
                // last stage number. For a group of 3 with only 2 cells, the first two
                // reservations get slots and the third is cancelled as NoCandidate.
                var cells = EnemySpawnSites.Pick(candidates.Cells, group.Count,
                    EnemySpawnSites.SameQuadrantWeight(lastStageNumber), map.QuadrantOf, random);
                var slots = new List<EnemySpawnWarningSlot>();
                for (int i = 0; i < group.Count; i++)
                {
                    if (i < cells.Count)
                    {
                        slots.Add(new EnemySpawnWarningSlot
                        {
                            Order = group[i].Order,
                            InstanceId = group[i].InstanceId,
                            Role = group[i].Role,
                            Cell = cells[i],
                            Position = map.Centre(cells[i]),
                            Quadrant = map.QuadrantOf(cells[i])
                        });
                    }
                    else
                    {
                        schedule.Cancel(attempt, group[i].InstanceId, EnemySpawnCancelReason.NoCandidate);
                    }
                }

                if (slots.Count == 0)
                {
                    Debug.Log($"[EnemySpawn] attempt={attempt} event={eventId} no_site {candidates.Describe()}");
                }
                else
                {
                    // A warning falls due 5 seconds after it starts and is then resolved in a
                    // later Update.
                    outgoing.Add(warnings.Begin(eventId, now + 5d, slots));
                }
            }

            TickBandits(now);
            Flush();
        }

        /// <summary>
        /// Used by the schedule. It returns false when no obstruction map exists, and otherwise
        /// asks the theft world whether the stage scene holds ground tribute.
        /// </summary>
        bool HasGroundTribute()
        {
            if (navigation == null)
            {
                var map = FindAnyObjectByType<StageObstructionMap>();
                if (map == null)
                {
                    return false;
                }
                navigation = new EnemyNavigationWorld(map, false);
            }

            return SceneEnemyTheftWorld.HasGroundTribute(stage.gameObject.scene, navigation);
        }

        /// <summary>
        /// Server time from stage replication when it exists, otherwise the local simulation time.
        /// </summary>
        static double Now => StageReplication.Current?.ServerNow ?? SimulationTime.timeAsDouble;
        /// <summary>
        /// Room roster size when a room is active, otherwise the session manager's player count,
        /// and 0 if neither is available.
        /// </summary>
        static int Humans => RoomSession.Current.IsActive
            ? RoomSession.Current.Roster.Count : PlayerSessionManager.Resolve()?.Players.Count ?? 0;

        /// <summary>
        /// Stage number from the registry entry for the scene name, then from the obstruction map's
        /// layout, else 0.
        /// </summary>
        int ResolveStageNumber()
        {
            if (StageDefinitionRegistry.LoadDefault().TryGetStageBySceneName(stage.gameObject.scene.name,
                out var definition))
            {
                return definition.StageNumber;
            }

            var map = FindAnyObjectByType<StageObstructionMap>();
            return map != null && map.Layout != null ? map.Layout.StageNumber : 0;
        }

        /// <summary>
        /// Starts a fresh spawn attempt for the authority. It moves the challenge window
        /// subscription to the current authority and picks randomness. Carried items are settled,
        /// all warnings, notices and bandits are cleared, and a new schedule is built with the next
        /// attempt number and the current difficulty segment.
        /// </summary>
        void ResetAttempt()
        {
            if (stage == null || !NetworkAuthority.IsAuthority)
            {
                return;
            }

            int stageNumber = ResolveStageNumber();
            var authority = AdvanceLink.Current.Authority;
            if (challengeAuthority != authority)
            {
                if (challengeAuthority != null)
                {
                    challengeAuthority.ChallengeWindowChanged -= ChallengeWindowChanged;
                }

                challengeAuthority = authority;
                if (challengeAuthority != null)
                {
                    challengeAuthority.ChallengeWindowChanged += ChallengeWindowChanged;
                }
            }

            // Uses the authority's random only while its ledger run is active. Otherwise
            // randomness comes from a local seed and the stage number.
            var random = authority != null && authority.Ledger.IsRunActive ? authority.Random : null;
            if (random == null)
            {
                // A new seed is drawn when none exists or when entering stage 1 from another
                // stage. For example, going from stage 3 to stage 1 draws a new seed, while
                // resetting on stage 1 reuses it.
                if (runSeed == 0UL || (stageNumber == 1 && lastStageNumber != 1))
                {
                    var bytes = new byte[8];
                    using (var rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(bytes);
                    }

                    runSeed = BitConverter.ToUInt64(bytes, 0);
                }

                random = new RunRandom(runSeed, (uint)stageNumber);
            }

            double now = Now;
            lastStageNumber = stageNumber;
            // Items are settled before ResetBanditRuntime so carried goods are reported lost
            // before the bandits vanish.
            SettleSegmentItems(now, false);
            noticeContext = authority?.Ledger.Context;
            warnings.Clear();
            schedule?.Stop();
            outgoing.Clear();
            ResetBanditRuntime();
            this.random = new EnemySpawnRandom(random);
            // A challenge run with a window takes its segment from the king index. Otherwise an
            // active endless flat map uses the session's run segment, and any other case uses 0.
            uint segment = AdvanceLink.Session.IsChallengeRun && authority?.ChallengeWindow != null
                ? ChallengeChunkContract.DifficultySegment(authority.ChallengeWindow.KingIndex)
                : EndlessFlatMap.Active
                    ? AdvanceLink.Session.Run.Segment
                    : 0U;
            schedule = new EnemySpawnSchedule(stageNumber, ++attempt, this.random, LedgerIds.Current(), segment);
            schedule.OnEvent += Record;
            navigation = null;
            progressing = false;
            // If the stage is already in progress, the schedule clock starts now instead of
            // waiting for StateChanged.
            if (stage.CurrentState == StageStateType.InProgress)
            {
                progressStartedAt = Now;
                progressing = true;
            }
        }

        /// <summary>
        /// Entering progress restarts the schedule clock. Any other state stops the schedule,
        /// clears bandits and flushes pending notices.
        /// </summary>
        void StateChanged(StageStateType state)
        {
            if (!NetworkAuthority.IsAuthority || schedule == null)
            {
                return;
            }

            if (state == StageStateType.InProgress)
            {
                progressStartedAt = Now;
                progressing = true;
                return;
            }

            progressing = false;
            schedule.Stop();
            ClearBandits();
            Flush();
        }

        /// <summary>
        /// When the challenge window moves, the schedule gets the new segment. Bandits on rows
        /// below the lowest chunk origin lose their goods and are retired. Every remaining bandit's
        /// path is cleared so it replans, and the solo bot is recalled. Each living player left
        /// below is killed by blast and announced with a reliable combat event.
        /// </summary>
        void ChallengeWindowChanged(IReadOnlyList<ChallengeChunk> chunks)
        {
            if (!NetworkAuthority.IsAuthority || !AdvanceLink.Session.IsChallengeRun || chunks.Count == 0)
            {
                return;
            }

            schedule?.SetEndlessSegment(ChallengeChunkContract.DifficultySegment(challengeAuthority.ChallengeWindow.KingIndex));
            int firstY = chunks.Min(chunk => chunk.OriginY);
            bool changed = false;
            double now = Now;
            foreach (var bandit in bandits.ToArray())
            {
                if (RoadGrid.WorldToCell(new Vector3(bandit.Position.x, 0f, bandit.Position.y)).y < firstY)
                {
                    LoseGoods(bandit, now, "segment_ended");
                    Retire(bandit, now);
                    changed = true;
                }
            }

            foreach (var bandit in bandits)
            {
                bandit.SetPath(Array.Empty<Vector2>());
            }

            Bot.SoloGatherBotService.Instance?.RecallIntoChallengeWindow(firstY);
            var combat = CombatAuthorityService.Current;
            if (combat != null)
            {
                foreach (var (id, player) in SceneCombatWorld.Players(AdvanceLink.Current))
                {
                    int? cellY = ChallengePlayerCellY(player, stage.gameObject.scene);
                    if (!ChallengeLeftBehind(combat.IsCombatAlive(id), cellY, firstY))
                    {
                        continue;
                    }

                    float damage = combat.KillByBlast(id, now);
                    CombatDeathFlow.Queue(id, CombatDeathCause.Combat, "left_behind");
                    AdvanceLink.Current.Broadcast(new Envelope
                    {
                        Reliable = true,
                        CombatEvent = new CombatEvent
                        {
                            Context = challengeAuthority.Ledger.Context,
                            EventId = challengeAuthority.Ledger.NextEventId(),
                            Target = new CombatantRef { Kind = CombatantKind.Player, Id = id },
                            Outcome = CombatOutcome.Killed,
                            Damage = damage,
                            TargetHpAfter = 0f,
                            HitAt = now
                        }
                    });
                    changed = true;
                }
            }

            if (changed)
            {
                BroadcastCombat(now);
            }
        }

        /// <summary>
        /// For example, a living player on cell row 4 with firstY 6 is left behind. An unknown row
        /// or a dead player is not.
        /// </summary>
        public static bool ChallengeLeftBehind(bool alive, int? cellY, int firstY)
        {
            return alive && cellY.HasValue && cellY.Value < firstY;
        }

        /// <summary>
        /// Returns null for a player in another scene, for a spawned network player with a negative
        /// seat, or for a non-finite position. Otherwise it returns the grid row of the player's
        /// position.
        /// </summary>
        static int? ChallengePlayerCellY(GameObject player, Scene scene)
        {
            if (player == null || player.scene != scene)
            {
                return null;
            }

            var net = player.GetComponent<Player.NetworkPlayer>();
            if (net is not null && net.IsSpawned && net.Seat < 0)
            {
                return null;
            }

            var position = player.transform.position;
            if (!float.IsFinite(position.x) || !float.IsFinite(position.z))
            {
                return null;
            }

            return RoadGrid.WorldToCell(position).y;
        }

        /// <summary>
        /// Succeeds only for the authority with a schedule, and only if the schedule accepts the
        /// attempt and id.
        /// </summary>
        public bool Remove(uint expectedAttempt, ulong instanceId)
        {
            return NetworkAuthority.IsAuthority && schedule != null && schedule.Remove(expectedAttempt, instanceId);
        }

        public uint Attempt => attempt;

        /// <summary>
        /// Describes the scene for spawn site selection: the first active king carriage, every
        /// combat player as a viewer with its yaw and alive flag, living players and stealable
        /// pickups as targets. It flags an unknown viewer when no player objects were found but
        /// humans are counted. With no obstruction map it returns a fixed map without caching
        /// navigation.
        /// </summary>
        EnemySpawnSiteMap CaptureSites()
        {
            var siteScene = new EnemySpawnSiteScene();
            var scene = stage.gameObject.scene;
            foreach (var carriage in SceneObjects<KingCarriage>.Objects)
            {
                if (carriage != null && carriage.gameObject.scene == scene && carriage.isActiveAndEnabled)
                {
                    var p = carriage.transform.position;
                    siteScene.King = new Vector2(p.x, p.z);
                    break;
                }
            }

            int seen = 0;
            foreach (var (id, player) in SceneCombatWorld.Players(AdvanceLink.Current))
            {
                var p = player.transform.position;
                bool alive = player.GetComponent<PlayerExecutionState>() is not { IsExecuted: true }
                    && CombatAuthorityService.IsCombatAlive(id);
                siteScene.Viewers.Add(new EnemySpawnViewer(new Vector2(p.x, p.z), player.transform.eulerAngles.y, alive));
                if (alive)
                {
                    siteScene.Targets.Add(new Vector2(p.x, p.z));
                }
                seen++;
            }

            if (seen == 0 && Humans > 0)
            {
                siteScene.UnknownViewer = true;
            }

            foreach (var pickup in SceneObjects<Items.ItemPickup>.Objects)
            {
                if (pickup == null || !pickup.isActiveAndEnabled || pickup.gameObject.scene != scene)
                {
                    continue;
                }

                var item = pickup.GetComponent<Items.Item>();
                if (item == null || !IsStealable(item.Category))
                {
                    continue;
                }

                var p = pickup.transform.position;
                siteScene.Targets.Add(new Vector2(p.x, p.z));
            }

            if (navigation == null)
            {
                var map = FindAnyObjectByType<StageObstructionMap>();
                if (map == null)
                {
                    return new EnemySpawnSiteMap(Vector2Int.zero, 2f, _ => true, (_, _) => false, _ => true,
                        siteScene, 0, false);
                }
                navigation = new EnemyNavigationWorld(map, false);
            }

            return navigation.CaptureSites(siteScene);
        }

        /// <summary>
        /// Copies the queue and empties it before sending, so notices queued by OnNotice handlers
        /// wait for the next flush. Without a ledger context notices only reach OnNotice. A spawn
        /// that fails CheckSpawn is logged with a warning and not broadcast.
        /// </summary>
        void Flush()
        {
            if (outgoing.Count == 0)
            {
                return;
            }

            var pending = new List<EnemySpawnNotice>(outgoing);
            outgoing.Clear();
            var link = AdvanceLink.Current;
            var context = link.Authority?.Ledger.Context;
            foreach (var notice in pending)
            {
                OnNotice?.Invoke(notice);
                if (context == null)
                {
                    continue;
                }

                var spawn = EnemySpawnWire.ToProto(notice, context);
                string problem = AdvanceContract.CheckSpawn(spawn);
                if (problem != null)
                {
                    Debug.LogWarning("[EnemySpawn] BanditSpawn 을 보내지 않는다: " + problem);
                    continue;
                }

                Debug.Log($"[EnemySpawn] attempt={attempt} event={notice.EventId} notice={notice.Status} slots={notice.Slots.Count}");
                link.Broadcast(new Envelope { BanditSpawn = spawn });
            }
        }

        /// <summary>
        /// A cancellation that carries a reason also cancels the matching warning, if one was
        /// issued, and queues the resulting notice.
        /// </summary>
        void Record(EnemySpawnEvent entry)
        {
            if (entry.Kind == EnemySpawnEventKind.Cancelled && entry.Reason.HasValue)
            {
                var notice = warnings.Cancel(entry.InstanceId, entry.Reason.Value);
                if (notice != null)
                {
                    outgoing.Add(notice);
                }
            }

            Debug.Log($"[EnemySpawn] attempt={attempt} round={entry.Round} event={entry.EventId} kind={entry.Kind} "
                + $"instance={entry.InstanceId} reason={entry.Reason}");
            OnEvent?.Invoke(entry);
        }

        SceneCombatWorld combatWorld;
        /// <summary>
        /// Seconds between route replans, and the base interval between periodic combat broadcasts.
        /// </summary>
        const double BanditReplanSeconds = 0.25d;
        const double CombatSendSeconds = 0.1d;
        /// <summary>
        /// Paces sends without drifting. Before next nothing changes. Otherwise it moves one
        /// interval on, or restarts from now if it fell behind. With next 1.0 and interval 0.1: now
        /// 1.05 gives 1.1, and now 1.25 gives 1.35.
        /// </summary>
        public static double NextCombatSend(double next, double now, double interval)
        {
            if (now < next)
            {
                return next;
            }

            double cadence = next + interval;
            return cadence > now ? cadence : now + interval;
        }
        double nextBanditPlan;
        double nextCombatSend;
        double? lastBanditTick;
        /// <summary>
        /// Per-frame bandit step. It computes the delta since the last tick, expires debris,
        /// refreshes movement slows, and decides whether this tick replans, then runs the
        /// aggressor, thief and bomber passes under one navigation capture batch. It broadcasts on
        /// change or when the send time arrives.
        /// </summary>
        void TickBandits(double now)
        {
            float dt = lastBanditTick.HasValue ? (float)Math.Max(0d, now - lastBanditTick.Value) : 0f;
            lastBanditTick = now;
            if (ExpireBomberDebris(now))
            {
                BroadcastCombat(now);
            }
            if (bandits.Count == 0)
            {
                return;
            }

            foreach (var bandit in bandits)
            {
                bandit.RefreshMovementSlows(now);
            }

            // For example, at now 3.1 with nextBanditPlan 3.0 this tick replans and the next
            // replan waits until 3.35.
            bool plan = now >= nextBanditPlan;
            if (plan)
            {
                nextBanditPlan = now + BanditReplanSeconds;
            }

            batchingNavigation = true;
            bool changed;
            try
            {
                changed = TickAggressors(now, dt, plan);
                changed |= TickThieves(now, dt, plan);
                changed |= TickBombers(now, dt, plan);
            }
            finally
            {
                // The batch is dropped even if a pass throws, so captures are never reused across
                // frames.
                batchingNavigation = false;
                planCapture = null;
                planWorld = null;
            }

            if (changed || now >= nextCombatSend)
            {
                BroadcastCombat(now);
            }
        }

        bool batchingNavigation;
        EnemyNavigationWorld planWorld;
        EnemyNavigationWorld.CaptureBatch? planCapture;
        /// <summary>
        /// Outside a batch each bandit captures the world directly. Inside one, all bandits share
        /// the tick's batch.
        /// </summary>
        EnemyNavigation CaptureBanditNavigation(EnemyNavigationWorld world, EnemyBandit bandit)
        {
            var start = new Vector3(bandit.Position.x, 0f, bandit.Position.y);
            if (!batchingNavigation)
            {
                return world.Capture(start, bandit.NavigationCache);
            }

            return PlanCapture(world).Capture(start, bandit.NavigationCache);
        }

        /// <summary>
        /// Starts a batch once per tick, and again if the world changes.
        /// </summary>
        EnemyNavigationWorld.CaptureBatch PlanCapture(EnemyNavigationWorld world)
        {
            if (!planCapture.HasValue || planWorld != world)
            {
                planWorld = world;
                planCapture = world.BeginCaptureBatch();
            }

            return planCapture.Value;
        }

        /// <summary>
        /// Records whether anything existed before clearing. Defeated bandits are settled with
        /// recovery, the rest lose their goods, and pursuit is updated with the now empty list. A
        /// broadcast follows only if bandits or debris were cleared.
        /// </summary>
        void ClearBandits()
        {
            bool had = bandits.Count > 0 || debris.Count > 0;
            SettleSegmentItems(Now, true);
            ResetBanditRuntime();
            CombatAuthorityService.Current?.UpdatePursuit(Now, BanditPursuits());
            if (!had)
            {
                return;
            }

            BroadcastCombat(Now);
        }

        /// <summary>
        /// Forgets all per-segment bandit state and caches. Zeroing nextCombatSend makes the next
        /// send check fire at once.
        /// </summary>
        void ResetBanditRuntime()
        {
            tutorialOwner = null;
            tutorialBandit = null;
            recovery = null;
            recoveryMap = null;
            theftWorld = null;
            theftNavigation = null;
            bandits.Clear();
            debris.Clear();
            lastBanditTick = null;
            lastFleeTick = null;
            moodCarriage = null;
            nextBanditPlan = 0d;
            nextCombatSend = 0d;
            combatWorld = null;
        }

        /// <summary>
        /// Drops every bandit's lock on the given player and logs each release.
        /// </summary>
        public void ReleaseTargets(ulong playerId)
        {
            foreach (var bandit in bandits)
            {
                if (bandit.Target == playerId && bandit.ReleaseUnavailableTarget() is EnemyBanditSense sense)
                {
                    Debug.Log($"[EnemyBandit] instance={bandit.InstanceId} target={sense.Target} released Gone");
                }
            }
        }

        /// <summary>
        /// Snapshots players on the ground plane with their height. A player counts as alive when
        /// not executed and still alive in combat.
        /// </summary>
        static List<EnemyBanditPlayer> BanditPlayers()
        {
            var players = new List<EnemyBanditPlayer>();
            foreach (var (id, player) in SceneCombatWorld.Players(AdvanceLink.Current))
            {
                var p = player.transform.position;
                players.Add(new EnemyBanditPlayer(id, new Vector2(p.x, p.z),
                    player.GetComponent<PlayerExecutionState>() is not { IsExecuted: true }
                    && CombatAuthorityService.IsCombatAlive(id),
                    p.y));
            }

            return players;
        }

        /// <summary>
        /// Only loot and road tiles can be stolen, either as scene pickups in site capture or
        /// through the theft world.
        /// </summary>
        public static bool IsStealable(ItemCategory category)
        {
            return category == ItemCategory.Loot || category == ItemCategory.RoadTile;
        }

        /// <summary>
        /// Refreshes the theft world and lists its candidate positions, or returns an empty list
        /// before navigation exists.
        /// </summary>
        List<Vector2> TheftTargets()
        {
            if (navigation == null)
            {
                return new List<Vector2>();
            }
            var world = TheftWorld();
            world.Refresh();
            return world.Candidates.Select(c => c.Position).ToList();
        }


        /// <summary>
        /// Moves the periodic send time along the cadence and publishes combat state, which reads
        /// the providers registered in Awake.
        /// </summary>
        void BroadcastCombat(double now)
        {
            nextCombatSend = NextCombatSend(nextCombatSend, now, CombatSendSeconds);
            CombatStateHub.Publish(AdvanceLink.Current);
        }


        /// <summary>
        /// Converts bandits to wire state lazily, each time the hub enumerates it.
        /// </summary>
        IEnumerable<BanditState> BanditStates()
        {
            foreach (var bandit in bandits)
            {
                yield return EnemySpawnWire.ToProto(bandit);
            }
        }

        /// <summary>
        /// Adds every living, undefeated bandit as an enemy strike candidate at ground height.
        /// </summary>
        public void CollectCombatCandidates(List<StrikeCandidate> into)
        {
            foreach (var bandit in bandits)
            {
                if (bandit.Hp > 0f && bandit.Behavior != EnemyBanditBehavior.Defeated)
                {
                    into.Add(new StrikeCandidate(CombatTargetKind.Enemy, bandit.InstanceId,
                        new StrikePoint(bandit.Position.x, 0d, bandit.Position.y), true));
                }
            }
        }

        /// <summary>
        /// Reports a bandit's ground position, yaw, target and hp. A missing target reads as 0, and
        /// an unknown bandit returns false with zeroed outputs.
        /// </summary>
        public bool TryGetCombatBandit(ulong banditId, out StrikePoint position, out double yaw,
            out ulong targetClientId, out float hp)
        {
            var bandit = bandits.Find(item => item.InstanceId == banditId);
            if (bandit != null)
            {
                position = new StrikePoint(bandit.Position.x, 0d, bandit.Position.y);
                yaw = bandit.Yaw;
                targetClientId = bandit.Target ?? 0UL;
                hp = bandit.Hp;
                return true;
            }

            position = default;
            yaw = 0d;
            targetClientId = 0UL;
            hp = 0f;
            return false;
        }

        /// <summary>
        /// A bandit at zero hp leaves the schedule at once but stays in the list until
        /// ReturnDefeated retires it.
        /// </summary>
        public void SetCombatBanditHp(ulong banditId, float hp)
        {
            var bandit = bandits.Find(item => item.InstanceId == banditId);
            if (bandit == null)
            {
                return;
            }

            bandit.SetHp(hp);
            if (bandit.Hp <= 0f)
            {
                schedule?.Remove(attempt, banditId);
            }
        }

        /// <summary>
        /// A non-zero replaces id removes that earlier slow before the new one is applied.
        /// </summary>
        public void SlowBandit(ulong banditId, ulong effectId, float rate, double until, ulong replaces)
        {
            var bandit = bandits.Find(item => item.InstanceId == banditId);
            if (bandit == null)
            {
                return;
            }

            if (replaces != 0UL)
            {
                bandit.RemoveMovementSlow(replaces);
            }
            bandit.SetMovementSlow(effectId, rate, until);
        }

        /// <summary>
        /// The tutorial bandit ignores hits unless its owner allows damage. A killing hit removes
        /// the bandit from the schedule, and ReturnDefeated retires it later.
        /// </summary>
        public bool TryApplyCombatHit(ulong banditId, float damage, double hitAt, out HitOutcome outcome)
        {
            if (tutorialBandit != null && tutorialBandit.InstanceId == banditId
                && (tutorialOwner == null || !tutorialOwner.CanDamageBandit))
            {
                outcome = default;
                return false;
            }

            int index = bandits.FindIndex(item => item.InstanceId == banditId);
            if (index < 0)
            {
                outcome = default;
                return false;
            }

            var bandit = bandits[index];
            outcome = bandit.ApplyHit(damage, hitAt);
            if (outcome.Result == HitResult.Killed)
            {
                schedule?.Remove(attempt, banditId);
            }

            return true;
        }

        /// <summary>
        /// Yields a (bandit, player) pair for each bandit that holds a target, read lazily from the
        /// live list.
        /// </summary>
        IEnumerable<(ulong bandit, ulong player)> BanditPursuits()
        {
            foreach (var bandit in bandits)
            {
                if (bandit.Target is ulong target)
                {
                    yield return (bandit.InstanceId, target);
                }
            }
        }
    }
}
