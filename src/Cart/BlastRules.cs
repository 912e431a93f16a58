/*
 * Computes deterministic blast footprints on the road grid and runs the bomb lifecycle for a
 * networked session. BlastRules maps positions to grid cells and decides who a blast touches.
 * BombAuthorityService keeps a BombDetonator only while the current link is the authority and
 * advances it each simulation frame. BombCarryService turns local player actions into numbered
 * requests, which the authority applies to its bomb registry and publishes. Each peer then draws
 * world views from the latest snapshot, either built from the registry on the authority or
 * received from it. Each service's Update first rebinds to the current link and resets on a new
 * run or attempt before doing any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Core;
using CallaDex.Combat;
using CallaDex.Stage;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>Deterministic blast footprint and its once-per-entity outcome. Simulation-free.</summary>
    public static class BlastRules
    {
        /// <summary>
        /// The 2D position is read as (world x, world z), so position.y goes to the grid's z axis
        /// at ground height.
        /// </summary>
        public static Vector2Int CellOf(Vector2 position) => RoadGrid.WorldToCell(new Vector3(position.x, 0f, position.y));

        /// <summary>Inclusive overlap of a circular body with the effective blast's selected cells.</summary>
        public static bool CoversBody(Vector2Int center, uint radiusCells, Vector2 position, float bodyRadius)
        {
            // This test treats a cell as 2 units wide, with cell k spanning [2k, 2k+2), so the
            // selected square runs from the near edge of cell center-r to the far edge of cell
            // center+r. For example, center.x 3 and radius 1 give minX 4 and maxX 10.
            float cell = 2f;
            float minX = (center.x - (int)radiusCells) * cell;
            float maxX = (center.x + (int)radiusCells + 1) * cell;
            float minY = (center.y - (int)radiusCells) * cell;
            float maxY = (center.y + (int)radiusCells + 1) * cell;
            // dx and dy are the gaps from the point to the square along each axis, and both are
            // zero inside it. The check then compares the squared distance to the nearest point of
            // the square with the squared body radius, and the epsilon makes an exact touch count.
            // For example, x 11 with maxX 10 and bodyRadius 1 gives 1 <= 1.000001, which is
            // covered.
            float dx = Math.Max(Math.Max(minX - position.x, 0f), position.x - maxX);
            float dy = Math.Max(Math.Max(minY - position.y, 0f), position.y - maxY);
            return dx * dx + dy * dy <= bodyRadius * bodyRadius + 1e-6f;
        }

        /// <summary>Pure Chebyshev predicate for one axial RoadGrid cell; does not inspect targets.</summary>
        public static bool Covers(Vector2Int center, uint radiusCells, Vector2Int cell) =>
            Math.Max(Math.Abs((long)cell.x - center.x), Math.Abs((long)cell.y - center.y)) <= radiusCells;

        /// <summary>Resolves every entity inside the effective footprint. Players inside are killed and bandits
        /// take the fixed enemy damage.</summary>
        public static BlastOutcome Resolve(
            Vector2 center, uint radiusCells,
            IEnumerable<BlastPlayer> players, IEnumerable<BlastBandit> bandits, Vector2? king, IEnumerable<BlastNode> nodes,
            float enemyDamage)
        {
            // Membership is decided by the grid cell that holds each position, not by body size,
            // so an entity counts only when its cell lies inside the Chebyshev square.
            var centerCell = CellOf(center);
            var outcome = new BlastOutcome { Center = centerCell };
            bool Within(Vector2 position) => Covers(centerCell, radiusCells, CellOf(position));
            // Only players that are alive with positive Hp are killed. Ids are deduplicated and
            // sorted so the outcome does not depend on input order.
            outcome.Killed.AddRange(players.Where(p => p.Alive && p.Hp > 0f && Within(p.Position)).Select(p => p.Id).Distinct().OrderBy(id => id));
            // A duplicate body cannot receive the same blast twice.
            foreach (var bandit in bandits.Where(b => b.Hp > 0f && Within(b.Position)).GroupBy(b => b.Id).Select(g => g.First()).OrderBy(b => b.Id))
            {
                // Damage is clamped at zero Hp, and the recorded damage is the Hp actually lost.
                // For example, Hp 30 against damage 50 records 30 dealt, 0 left and killed.
                var after = Math.Max(0f, bandit.Hp - enemyDamage);
                outcome.Bandits.Add(new BanditHit(bandit.Id, bandit.Hp - after, after, after == 0f));
            }
            // The king is only flagged as hit. No damage is computed for it here.
            outcome.KingHit = king.HasValue && Within(king.Value);
            // Nodes are tested by their own stored cell rather than a position. Depleted nodes are
            // skipped, and ids are deduplicated and sorted.
            outcome.Nodes.AddRange(nodes.Where(n => !n.Depleted && Covers(centerCell, radiusCells, n.Cell))
                .Select(n => n.Id).Distinct().OrderBy(id => id));
            return outcome;
        }
    }

    /// <summary>Self-installing singleton that runs bomb detonation while this peer is the authority.</summary>
    [DefaultExecutionOrder(80)]
    public sealed class BombAuthorityService : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake and read by the static entry points, which do nothing while it is null.
        /// </summary>
        static BombAuthorityService instance;
        CallaDex.Network.Advance.IAdvanceLink boundLink;
        BombDetonator detonator;
        /// <summary>
        /// Clears the static at subsystem registration, so a play session started without a domain
        /// reload does not keep a destroyed instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => instance = null;

        /// <summary>
        /// Creates the host object once after the first scene load and keeps it alive across scene
        /// changes.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            if (instance != null) return;
            var provider = new GameObject("BombAuthorityService");
            DontDestroyOnLoad(provider);
            provider.AddComponent<BombAuthorityService>();
        }

        void Awake() => instance = this;
        void OnDestroy() { if (instance == this) instance = null; }

        void Update()
        {
            if (!CallaDex.Core.SimulationTime.Advancing) return;
            var link = CallaDex.Network.Advance.AdvanceLink.Current;
            // The detonator is rebuilt when the link object changes, or when eligibility and the
            // detonator disagree. That means CanRun became true while none exists, or became false
            // while one exists.
            if (!ReferenceEquals(link, boundLink) || CanRun(link) == (detonator == null))
            {
                boundLink = link;
                detonator = CanRun(link)
                    ? new BombDetonator(link.Authority, new SceneBlastWorld(link), link.Broadcast)
                    : null;
            }
            // The detonator is null on non-authority peers, so only the authority detonates. It
            // uses the authority clock for due times.
            detonator?.DetonateDue(link.Authority.Now);
        }

        static bool CanRun(CallaDex.Network.Advance.IAdvanceLink link) =>
            link != null && link.IsAuthority && link.Authority != null;

        /// <summary>
        /// Forwards to the live detonator. When there is no instance or no authority detonator,
        /// nothing is queued.
        /// </summary>
        public static void QueueDue(double now, CallaDex.Network.Advance.EventQueue<Func<Action>> events) =>
            instance?.detonator?.QueueDue(now, events);

        /// <summary>
        /// Returns null instead of an action when no authority detonator exists, so callers must
        /// handle a null result.
        /// </summary>
        public static Action PrepareBomberBlast(ulong bomberId, Vector2 center, double at, Func<bool> stillArmed, Action<ulong, double> detonated) =>
            instance?.detonator?.PrepareBomber(bomberId, center, at, stillArmed, detonated);
    }

    /// <summary>Self-installing singleton that sends bomb carry actions, applies them on the authority and presents
    /// the bomb snapshots.</summary>
    [DefaultExecutionOrder(65)]
    public sealed class BombCarryService : MonoBehaviour
    {
        /// <summary>
        /// Holds the latest bomb snapshot, the run and attempt it belongs to, and the request
        /// counters. Per bomb it keeps a view, plus scratch sets that are reused each call to avoid
        /// allocation.
        /// </summary>
        static BombCarryService instance;
        CallaDex.Network.Advance.IAdvanceLink link;
        CallaDex.Network.Proto.BombsState snapshot;
        uint run;
        uint attempt;
        uint nextRequest;
        /// <summary>
        /// Used on the authority: it stores the highest request id applied per player, so repeated
        /// or older requests are refused.
        /// </summary>
        readonly Dictionary<ulong, uint> requests = new Dictionary<ulong, uint>();
        readonly Dictionary<ulong, BombWorldView> views = new Dictionary<ulong, BombWorldView>();
        readonly HashSet<ulong> retained = new HashSet<ulong>();
        readonly HashSet<ulong> receivedIds = new HashSet<ulong>();
        readonly List<ulong> removedViews = new List<ulong>();
        /// <summary>
        /// The registry the authority snapshot was last built from, so a replaced registry forces a
        /// rebuild.
        /// </summary>
        CallaDex.Network.Advance.BombRegistry snapshotSource;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => instance = null;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            if (instance != null) return;
            var provider = new GameObject("BombCarryService");
            DontDestroyOnLoad(provider);
            provider.AddComponent<BombCarryService>();
        }

        void Awake() => instance = this;
        void OnDestroy() { Bind(null); ClearViews(); if (instance == this) instance = null; }

        /// <summary>Durable dedicated id, offline id 1, or spawned owner id; zero means not yet identifiable.</summary>
        public static ulong PlayerId(GameObject actor)
        {
            // Resolution order: a dedicated identity on the actor or a parent, then the owner of a
            // spawned network object. Otherwise it returns 1 with no active session and 0 when a
            // session is active but the actor cannot yet be identified.
            if (actor == null) return 0;
            var dedicated = actor.GetComponentInParent<CallaDex.Player.DedicatedPlayerIdentity>();
            if (dedicated != null) return dedicated.ClientId;
            var net = actor.GetComponentInParent<NetworkObject>();
            if (net != null && net.IsSpawned) return CallaDex.Network.Advance.AdvancePlayerId.FromNgo(net.OwnerClientId);
            return CallaDex.Network.NetworkAuthority.IsSessionActive ? 0UL : 1UL;
        }

        /// <summary>
        /// The authority reads its registry directly. Other peers scan the last snapshot for a bomb
        /// held by this player. Zero means nothing is held or the player is unknown.
        /// </summary>
        ulong Held(ulong player)
        {
            if (player == 0) return 0;
            if (link?.IsAuthority == true && link.Authority != null)
                return link.Authority.Bombs.HeldBy(player);
            if (snapshot != null)
                foreach (var bomb in snapshot.Bombs)
                    if (bomb.HolderKind == CallaDex.Network.Proto.HolderKind.Player && bomb.HolderId == player)
                        return bomb.InstanceId;
            return 0;
        }

        public static bool IsHolding(GameObject actor) => instance != null && instance.Held(PlayerId(actor)) != 0UL;

        public static bool TakeOutput(GameObject actor) =>
            instance != null && instance.Send(actor, CallaDex.Network.Proto.BombAction.TakeOutput, 0);

        public static bool Pickup(GameObject actor, ulong id) =>
            instance != null && instance.Send(actor, CallaDex.Network.Proto.BombAction.Pickup, id);

        public static bool Throw(
            GameObject actor, Vector3 direction, Vector3 offset, Vector3 body, Vector3? target = null)
        {
            if (instance == null) return false;
            var held = instance.Held(PlayerId(actor));
            if (held == 0) return false;
            // Clamping to 1.5 keeps the offset within the limit that Apply enforces, where a
            // longer offset would be rejected.
            offset = Vector3.ClampMagnitude(offset, 1.5f);
            return instance.Send(actor, CallaDex.Network.Proto.BombAction.Throw, held, new CallaDex.Network.Proto.ThrowItem
            {
                Targeted = target.HasValue, TargetX = (target ?? default).x, TargetY = (target ?? default).y, TargetZ = (target ?? default).z,
                DirX = direction.x, DirY = direction.y, DirZ = direction.z,
                OffsetX = offset.x, OffsetY = offset.y, OffsetZ = offset.z,
                BodyVx = body.x, BodyVy = body.y, BodyVz = body.z
            });
        }

        /// <summary>Drops the carried bomb. True only once the player actually holds nothing afterwards.</summary>
        public static bool Drop(GameObject actor)
        {
            if (instance == null) return false;
            var player = PlayerId(actor);
            var held = instance.Held(player);
            // Holding nothing already counts as a successful drop.
            if (held == 0) return true;
            // On the authority the drop is settled at once through the same path used on death.
            if (instance.link?.IsAuthority == true)
                return DropOnDeath(actor);
            instance.Send(actor, CallaDex.Network.Proto.BombAction.Drop, held);
            // On a client the request is only sent, so this reads the current snapshot. It becomes
            // true only once a published snapshot shows the bomb released.
            return !IsHolding(actor);
        }

        // A death is settled directly on the authority, not requested.
        public static bool DropOnDeath(GameObject actor)
        {
            // Works only on the authority and never sends a request.
            if (instance == null || instance.link?.IsAuthority != true || instance.link.Authority == null || actor == null) return false;
            var player = PlayerId(actor);
            var held = instance.Held(player);
            if (held == 0) return true;
            // The drop point is resolved against the stage obstruction map from the actor's
            // position.
            var drop = CallaDex.Resource.PlayerDropController.ResolveDisconnectDropPosition(
                actor.transform.position, UnityEngine.Object.FindAnyObjectByType<StageObstructionMap>(), null);
            // A null velocity releases the bomb to the ground rather than throwing it.
            var released = instance.link.Authority.Bombs.Release(held, player, drop, null, instance.link.Authority.Now);
            if (released)
            {
                instance.link.Authority.PublishBombs();
                instance.Record(held, player, CallaDex.Network.Proto.BombAction.Drop);
            }
            return released;
        }

        /// <summary>
        /// Unsubscribes from the old link before switching, so events from a replaced link stop
        /// reaching this service. All per-link state is then reset.
        /// </summary>
        void Bind(CallaDex.Network.Advance.IAdvanceLink current)
        {
            if (link != null)
            {
                link.Received -= Receive;
                link.RequestReceived -= Request;
            }
            link = current;
            snapshot = null; run = attempt = nextRequest = 0; requests.Clear(); ClearViews();
            if (link != null)
            {
                link.Received += Receive;
                link.RequestReceived += Request;
            }
        }

        /// <summary>
        /// A change in run or attempt id (0 with no link) discards request numbering, the snapshot
        /// and all views, so state never crosses a run.
        /// </summary>
        void Boundary()
        {
            var run = link?.Session.RunId ?? 0u;
            var attempt = link?.Session.AttemptId ?? 0u;
            if (this.run == run && this.attempt == attempt) return;
            this.run = run; this.attempt = attempt; nextRequest = 0; requests.Clear();
            snapshot = null; ClearViews();
        }

        void Update()
        {
            if (!CallaDex.Core.SimulationTime.Advancing) return;
            var current = CallaDex.Network.Advance.AdvanceLink.Current;
            if (!ReferenceEquals(current, link)) Bind(current);
            Boundary();
            // Views are cleared and nothing is presented when no run is active or when the stage
            // has cleared or failed.
            if (link?.Session.IsRunActive != true) { ClearViews(); return; }
            var stage = CallaDex.Core.SceneObjects<StageManager>.FindAny();
            if (stage != null && stage.CurrentState is StageStateType.Clear or StageStateType.Failed) { ClearViews(); return; }

            // The authority refreshes its own snapshot before presenting, so it draws registry
            // state rather than received state.
            if (link.IsAuthority && link.Authority != null) RefreshAuthoritySnapshot();
            Present();
        }

        /// <summary>
        /// The protobuf snapshot is rebuilt only when the registry instance, its version or the
        /// session context has changed.
        /// </summary>
        void RefreshAuthoritySnapshot()
        {
            var registry = link.Authority.Bombs;
            var context = link.Session.Context;
            if (ReferenceEquals(snapshotSource, registry) && snapshot != null && snapshot.Version == registry.Version
                && Equals(snapshot.Context, context)) return;
            snapshot = registry.ToProto(context);
            snapshotSource = registry;
        }

        void Receive(CallaDex.Network.Proto.Envelope envelope)
        {
            Boundary();
            var received = envelope?.BombsState;
            // Snapshots are dropped unless the session accepts their context and they belong to
            // the current run and attempt.
            if (received == null || !link.Session.Accepts(received.Context) || received.Context.RunId != link.Session.RunId || received.Context.AttemptId != link.Session.AttemptId) return;
            Boundary();
            // Versions must rise strictly, so a repeated or older snapshot is ignored.
            if (snapshot != null && received.Version <= snapshot.Version) return;
            receivedIds.Clear();
            // One invalid bomb or a repeated instance id rejects the whole snapshot, and the
            // previous one stays in use.
            foreach (var bomb in received.Bombs) if (CallaDex.Network.Advance.AdvanceContract.CheckBomb(bomb) != null || !receivedIds.Add(bomb.InstanceId)) return;
            // A clone is stored rather than the envelope's own object.
            snapshot = received.Clone();
        }

        bool Send(GameObject actor, CallaDex.Network.Proto.BombAction action, ulong id,
            CallaDex.Network.Proto.ThrowItem throwing = null)
        {
            // Clients may act only for actors they control, while the authority may act for any
            // actor.
            if (link == null || !link.Session.IsRunActive || actor == null
                || (!link.IsAuthority && !CallaDex.Player.PlayerOwnership.CanControl(actor.transform))) return false;
            Boundary();
            var player = PlayerId(actor);
            // The counter stops at uint.MaxValue instead of wrapping, which would restart ids that
            // the authority has already seen.
            if (player == 0 || nextRequest == uint.MaxValue) return false;
            var request = new CallaDex.Network.Proto.BombActionRequest
            {
                Context = link.Session.Context,
                RequestId = ++nextRequest,
                InstanceId = id,
                Action = action,
                ThrowItem = throwing
            };
            // The authority applies the request locally and returns the real result. A client
            // returns true as soon as the request is sent.
            if (link.IsAuthority) return Apply(player, request);
            link.SendToAuthority(
                new CallaDex.Network.Proto.Envelope { Reliable = true, BombActionRequest = request });
            return true;
        }

        void Request(ulong player, CallaDex.Network.Proto.Envelope envelope)
        {
            if (envelope?.BombActionRequest != null && link?.IsAuthority == true)
                Apply(player, envelope.BombActionRequest);
        }

        /// <summary>
        /// Rejects the request when there is no authority, the ledger refuses the context, the id
        /// is 0, or the id is not above this player's last one. For example, after id 5, another 5
        /// is refused and 6 is accepted.
        /// </summary>
        bool Apply(ulong player, CallaDex.Network.Proto.BombActionRequest request)
        {
            Boundary();
            var authority = link?.Authority;
            if (authority == null || !CallaDex.Network.Advance.AdvanceGate.ServerAccepts(authority.Ledger.Admit(request.Context)) ||
                request.RequestId == 0 || (requests.TryGetValue(player, out var latest) && request.RequestId <= latest)) return false;
            // The id is recorded before the world and action checks, so a request that later fails
            // still uses up its id.
            requests[player] = request.RequestId;
            var world = new SceneSlotWorld(link);
            if (!world.InProgress) return false;
            var registry = authority.Bombs;
            var at = authority.Now;
            var changed = false;
            var bomb = request.InstanceId;
            if (request.Action == CallaDex.Network.Proto.BombAction.Impact)
            {
                // Impacts skip the alive and reach checks, and the registry alone decides whether
                // they apply.
                changed = request.Impact != null && registry.Impact(bomb, player, request.Impact, at);
            }
            else
            {
                var actor = CallaDex.Combat.CombatPlayers.Find(player);
                // All other actions need a known actor who is alive and not using a slot.
                if (actor == null || !world.IsAlive(player) || SlotOccupancy.IsUsing(actor)) return false;
                switch (request.Action)
                {
                    case CallaDex.Network.Proto.BombAction.TakeOutput:
                    {
                        var cart = FunctionalCart.Find(CartKind.Destruction);
                        // The destruction cart must have output and be within 3.5 units of the
                        // actor.
                        if (cart == null || cart.State.Output <= 0 || !FunctionalCart.CanReach(actor, cart.transform, 3.5f)) return false;
                        bomb = registry.AtCartOutput((ulong)CartKind.Destruction);
                        // Hands are freed before the cart is touched. The bomb the cart hands out
                        // must match the registry's cart-output bomb, or the transfer is refused.
                        if (bomb == 0 || !PrepareHand(actor, world, player) || cart.TakeBomb() != bomb) return false;
                        changed = registry.HandToPlayer(bomb, player);
                        break;
                    }
                    case CallaDex.Network.Proto.BombAction.Pickup:
                        var bombState = registry.Get(bomb);
                        // Only a resting ground bomb can be picked up. One in flight, or whose
                        // explode time has already passed, is refused.
                        if (bombState == null || bombState.HolderKind != CallaDex.Network.Proto.HolderKind.Ground ||
                            bombState.Flight?.Flying == true || (bombState.ExplodeAt > 0 && bombState.ExplodeAt <= at)) return false;
                        var offset = CallaDex.Network.Advance.BombRegistry.PositionAt(bombState, at) - actor.transform.position;
                        // Reach is checked separately: at most 3.5 horizontally and 3.5 vertically
                        // from the actor.
                        if (new Vector2(offset.x, offset.z).magnitude > 3.5f || Mathf.Abs(offset.y) > 3.5f || !PrepareHand(actor, world, player)) return false;
                        changed = registry.Pickup(bomb, player, at);
                        break;
                    case CallaDex.Network.Proto.BombAction.Drop:
                        var drop = CallaDex.Resource.PlayerDropController.ResolveDisconnectDropPosition(actor.transform.position, UnityEngine.Object.FindAnyObjectByType<StageObstructionMap>(), null);
                        changed = registry.Release(bomb, player, drop, null, at);
                        break;
                    case CallaDex.Network.Proto.BombAction.Throw:
                        // A missing ThrowItem gives impulse 0 and is refused here, before its
                        // fields are read below.
                        var impulse = request.ThrowItem == null ? 0f : new Vector3(request.ThrowItem.DirX, request.ThrowItem.DirY, request.ThrowItem.DirZ).magnitude;
                        if (!float.IsFinite(impulse) || impulse < 0.01f) return false;
                        var throwOffset = new Vector3(request.ThrowItem.OffsetX, request.ThrowItem.OffsetY, request.ThrowItem.OffsetZ);
                        if (!float.IsFinite(throwOffset.sqrMagnitude) || throwOffset.magnitude > 1.5f) return false;
                        // Pull the release point back in front of any scene geometry between the hand and the reported offset.
                        var wrist = actor.transform.position + Vector3.up * 0.25f;
                        var release = actor.transform.position + throwOffset;
                        if (CallaDex.Items.ItemThrowPhysics.Cast(wrist, release, actor.transform, out var releaseHit, false))
                            release = wrist + (release - wrist).normalized * Mathf.Max(0f, releaseHit.distance - 0.02f);
                        var aim = request.ThrowItem.Targeted ? new Vector3(request.ThrowItem.TargetX, request.ThrowItem.TargetY, request.ThrowItem.TargetZ) : (Vector3?)null;
                        if (aim.HasValue && !float.IsFinite(aim.Value.sqrMagnitude)) return false;
                        // The release velocity comes from ThrowAim using the direction, optional
                        // target, throw multiplier and body velocity. If no velocity results, the
                        // throw is refused.
                        if (!CallaDex.Items.ThrowAim.TryVelocity(release, new Vector3(request.ThrowItem.DirX, request.ThrowItem.DirY, request.ThrowItem.DirZ), aim,
                            CallaDex.Resource.PlayerDropController.ThrowMultiplier, new Vector3(request.ThrowItem.BodyVx, request.ThrowItem.BodyVy, request.ThrowItem.BodyVz),
                            out var velocity)) return false;
                        changed = registry.Release(bomb, player, release, velocity, at);
                        break;
                }
            }
            // Publishing and logging happen only when the registry actually changed.
            if (changed)
            {
                authority.PublishBombs();
                Record(bomb, player, request.Action);
            }
            return changed;
        }

        void Record(ulong id, ulong player, CallaDex.Network.Proto.BombAction action)
        {
            var bomb = link.Authority.Bombs.Get(id);
            // Each logged transfer takes a fresh event id from the ledger.
            UnityEngine.Debug.Log($"bomb_transfer: event={link.Authority.Ledger.NextEventId()}, id={id}, player={player}, action={action}, lit_at={bomb?.LitAt}, explode_at={bomb?.ExplodeAt}, radius={bomb?.RadiusCells}");
        }

        /// <summary>
        /// Hands count as ready when already empty. Carrying a corpse or cart blocks this.
        /// Otherwise the drop controller is asked to free the hands, and emptiness is checked
        /// again.
        /// </summary>
        static bool PrepareHand(GameObject actor, SceneSlotWorld world, ulong player)
        {
            if (world.HandsEmpty(player)) return true;
            if (actor.GetComponentInParent<CallaDex.Player.PlayerCorpseCarrier>()?.IsCarrying == true ||
                actor.GetComponentInParent<CallaDex.Player.PlayerCartCarry>()?.IsCarrying == true) return false;
            var drop = actor.GetComponentInParent<global::CallaDex.Resource.PlayerDropController>();
            return drop != null && drop.TryFreeHands() && world.HandsEmpty(player);
        }

        public static void ReportImpact(ulong id, CallaDex.Network.Proto.ItemImpact impact)
        {
            if (instance?.link == null || instance.nextRequest == uint.MaxValue) return;
            // On the authority the impact is applied at once for the flight's owner, without
            // request numbering.
            if (instance.link.IsAuthority && instance.link.Authority != null)
            {
                var registry = instance.link.Authority.Bombs;
                var bomb = registry.Get(id);
                if (bomb?.Flight != null && registry.Impact(id, bomb.Flight.Owner, impact, instance.link.Authority.Now))
                {
                    instance.link.Authority.PublishBombs();
                    instance.Record(id, bomb.Flight.Owner, CallaDex.Network.Proto.BombAction.Impact);
                }
            }
            else instance.link.SendToAuthority(new CallaDex.Network.Proto.Envelope
            {
                Reliable = true,
                BombActionRequest = new CallaDex.Network.Proto.BombActionRequest
                {
                    Context = instance.link.Session.Context,
                    RequestId = ++instance.nextRequest,
                    InstanceId = id,
                    Action = CallaDex.Network.Proto.BombAction.Impact,
                    Impact = impact
                }
            });
        }

        /// <summary>
        /// Creates views for new bombs, updates existing ones, and destroys views for bombs missing
        /// from the snapshot.
        /// </summary>
        void Present()
        {
            retained.Clear();
            var now = CombatPlayers.ServerNow();
            if (snapshot != null) foreach (var state in snapshot.Bombs)
            {
                // Bombs waiting at a cart output get no world view.
                if (state.HolderKind == CallaDex.Network.Proto.HolderKind.CartOutput) continue; // not a world projectile
                retained.Add(state.InstanceId);
                if (!views.TryGetValue(state.InstanceId, out var view))
                {
                    var managed = new GameObject("Bomb");
                    managed.transform.SetParent(transform);
                    view = managed.AddComponent<BombWorldView>();
                    views.Add(state.InstanceId, view);
                }
                // Impact handling for a flying bomb goes to the authority, the thrower's own peer,
                // or any peer when the thrower is not found locally.
                var hit = state.Flight != null && (link.IsAuthority || link.LocalPlayerId == state.Flight.Owner || CombatPlayers.Find(state.Flight.Owner) == null);
                view.Present(state, now, hit);
            }
            removedViews.Clear();
            // Removals are collected first and applied after the loop, so the dictionary is not
            // changed while it is being enumerated.
            foreach (var pair in views) if (!retained.Contains(pair.Key)) { Destroy(pair.Value.gameObject); removedViews.Add(pair.Key); }
            foreach (var id in removedViews) views.Remove(id);
        }

        void ClearViews()
        {
            // The null check skips views whose Unity objects were already destroyed.
            foreach (var view in views.Values) if (view != null) Destroy(view.gameObject);
            views.Clear();
        }
    }
}
