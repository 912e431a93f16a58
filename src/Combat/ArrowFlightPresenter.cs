/*
 * Keeps purely visual arrows in step with the networked arrow feed, from the local shot through
 * flight to embedding, sticking in a target or falling. Local shots are predicted and keyed by
 * request id. An authoritative fire with the same request id from the local shooter takes over
 * that visual, so only one arrow is drawn. Ends that arrive before their fire are held until the
 * fire arrives. Each LateUpdate, Tick moves flying arrows along the shared ArrowRules ballistics.
 * It also keeps ended arrows attached to a moving body or surface, drops them when that body or
 * surface goes, and removes them when their linger time runs out.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Combat
{
    /// <summary>Owns no authority. It only keeps real hit-scan arrow visuals alive.</summary>
    [DefaultExecutionOrder(1200)]
    public sealed class ArrowFlightPresenter : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference; Ensure creates the host object lazily and OnDestroy clears it
        /// again.
        /// </summary>
        private static ArrowFlightPresenter instance;
        /// <summary>
        /// Authoritative flights keyed by server arrow id, both in flight and ended-but-lingering.
        /// </summary>
        private readonly Dictionary<ulong, Flight> arrows = new Dictionary<ulong, Flight>();
        /// <summary>
        /// Local predictions keyed by request id; an entry leaves when it is rejected, taken over
        /// by its authoritative fire or times out.
        /// </summary>
        private readonly Dictionary<uint, Flight> predictions = new Dictionary<uint, Flight>();
        /// <summary>
        /// Arrow ids already presented as fired or ended, so repeated feed events are ignored; only
        /// Clear resets these.
        /// </summary>
        private readonly HashSet<ulong> fired = new HashSet<ulong>();
        private readonly HashSet<ulong> ended = new HashSet<ulong>();
        /// <summary>
        /// Request ids ever predicted; Reject and take-over do not remove them, so an id can be
        /// predicted only once until Clear.
        /// </summary>
        private readonly HashSet<uint> predictedRequests = new HashSet<uint>();
        /// <summary>
        /// End events whose fire has not been seen yet; Present(ArrowFired) applies and drops them.
        /// </summary>
        private readonly Dictionary<ulong, ArrowEnded> earlyEnds = new Dictionary<ulong, ArrowEnded>();
        private readonly ArrowPresentationArchitecture architecture = new ArrowPresentationArchitecture();
        private BowPresentationAssets assets;
        private bool subscribed;
        /// <summary>
        /// Optional clock overrides; when unset, Now uses SimulationTime and ServerNow uses
        /// CombatPlayers.ServerNow.
        /// </summary>
        public Func<double> Clock { get; set; }
        public Func<double> ServerClock { get; set; }
        private double Now => Clock?.Invoke() ?? SimulationTime.timeAsDouble;
        private double ServerNow => ServerClock?.Invoke() ?? CombatPlayers.ServerNow();
        public int VisualCount => arrows.Count + predictions.Count;
        public Flight Find(ulong id) => arrows.TryGetValue(id, out Flight flight) ? flight : null;

        /// <summary>
        /// Drops the static reference at play start so a presenter from an earlier session is not
        /// returned by Ensure.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() => instance = null;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install() => PrepareStage();

        public static ArrowFlightPresenter Ensure()
        {
            if (instance != null) return instance;
            var host = new GameObject("ArrowFlightPresenter");
            // DontDestroyOnLoad is only valid in play mode, so edit-mode hosts stay scene-bound.
            if (Application.isPlaying) DontDestroyOnLoad(host);
            return instance = host.AddComponent<ArrowFlightPresenter>();
        }

        private void OnEnable()
        {
            // The flag makes OnEnable and OnDisable idempotent, so OnDestroy can call OnDisable
            // again without unsubscribing twice.
            if (subscribed) return;
            subscribed = true;
            assets = BowPresentationAssets.Load();
            ArrowFeed.Fired += HandleFired;
            ArrowFeed.Ended += HandleEnded;
            ArrowFeed.Cleared += Clear;
            CombatEventFeed.Received += HandleCombat;
            SceneManager.sceneLoaded += SceneLoaded;
            SceneManager.sceneUnloaded += SceneUnloaded;
            // Arrows already live in the feed before subscribing get visuals too; fires reported
            // after this point come through HandleFired.
            foreach (var value in ArrowFeed.Active.Values)
                Present(value, AdvanceLink.Current.LocalPlayerId);
        }

        private void OnDisable()
        {
            if (!subscribed) return;
            subscribed = false;
            ArrowFeed.Fired -= HandleFired;
            ArrowFeed.Ended -= HandleEnded;
            ArrowFeed.Cleared -= Clear;
            CombatEventFeed.Received -= HandleCombat;
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneUnloaded -= SceneUnloaded;
            // Destroys all visuals and resets the de-duplication sets, so the same ids would be
            // accepted again after re-enabling.
            Clear();
            architecture.Clear();
        }

        private void OnDestroy() { OnDisable(); if (instance == this) instance = null; }

        public static void PrepareStage()
        {
            if (Application.isPlaying) Ensure().architecture.Prepare();
        }

        private void SceneUnloaded(Scene scene) => architecture.Prepare();

        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // A single-mode load replaces the world, so every visual and the surface architecture
            // are discarded. Additive loads keep them.
            if (mode == LoadSceneMode.Single) { Clear(); architecture.Clear(); }
            var game = GameManager.Instance;
            // While the game's scene flow is mid-transition, preparation is left to a later load
            // or unload callback.
            if (game != null && game.SceneFlow != null && game.SceneFlow.IsTransitioning) return;
            architecture.Prepare();
        }

        private void HandleFired(ArrowFired value) => Present(value, AdvanceLink.Current.LocalPlayerId);
        private void HandleEnded(ArrowEnded value) => Present(value);

        private void HandleCombat(CombatEvent value)
        {
            // Only a rejected bow shot by the local player can have a prediction here, so other
            // rejections are ignored.
            if (value?.Weapon == WeaponKind.Bow && value.Outcome == CombatOutcome.Rejected &&
                value.Attacker?.Kind == CombatantKind.Player && value.Attacker.Id == AdvanceLink.Current.LocalPlayerId)
                Reject(value.RequestId);
        }

        /// <summary>Starts local camera-ray flight.</summary>
        public bool Predict(uint requestId, ArrowTrajectory trajectory, float charge)
        {
            // Refuses request id 0, charges below one third and request ids already predicted. The
            // 1e-6 tolerance lets a float charge that rounds to one third still pass.
            if (requestId == 0 || charge + 0.000001f < 1d / 3d || !predictedRequests.Add(requestId)) return false;
            var flight = Create();
            flight.Trajectory = trajectory;
            predictions[requestId] = flight;
            Place(flight);
            return true;
        }

        /// <summary>Removes only the overlapping local reservation.</summary>
        public void Reject(uint requestId)
        {
            // Unknown or already replaced requests are a no-op; the request id stays in
            // predictedRequests.
            if (!predictions.TryGetValue(requestId, out Flight value)) return;
            DestroyVisual(value);
            predictions.Remove(requestId);
        }

        /// <summary>Replaces a matching prediction without double-rendering any peer's visual-only arrow.</summary>
        public bool Present(ArrowFired value, ulong localPlayerId)
        {
            if (value == null || value.ArrowId == 0 || !fired.Add(value.ArrowId)) return false;
            Flight flight = null;
            // Only the local shooter's own prediction is reused; a peer's arrow always gets a
            // fresh visual, even if its request id collides.
            if (value.ShooterId == localPlayerId && predictions.TryGetValue(value.RequestId, out flight))
                predictions.Remove(value.RequestId);
            flight ??= Create();
            // Marking it authoritative switches Place to the server clock and the fire's
            // trajectory.
            flight.Authoritative = true;
            flight.Trajectory = Trajectory(value);
            arrows[value.ArrowId] = flight;
            Place(flight);
            // Applies an end that arrived first. With a zero linger time End has already destroyed
            // the visual, so the entry is dropped.
            if (earlyEnds.TryGetValue(value.ArrowId, out ArrowEnded end))
            {
                earlyEnds.Remove(value.ArrowId);
                End(flight, end);
                if (EndLifetime(end.Reason) <= 0) arrows.Remove(value.ArrowId);
            }
            return true;
        }

        /// <summary>Embeds an authoritative arrow at its exact endpoint.</summary>
        public bool Present(ArrowEnded value)
        {
            // The id enters ended even when its fire is still unknown, so a duplicate end is
            // rejected either way.
            if (value == null || value.ArrowId == 0 || !ended.Add(value.ArrowId)) return false;
            if (arrows.TryGetValue(value.ArrowId, out Flight flight))
            {
                End(flight, value);
                if (EndLifetime(value.Reason) <= 0) arrows.Remove(value.ArrowId);
            }
            else earlyEnds[value.ArrowId] = value.Clone();
            return true;
        }

        /// <summary>
        /// Hits linger 15 s. Blocked, ground and expired ends linger 30 s. Every other reason gets
        /// 0, so the visual is destroyed the moment it ends.
        /// </summary>
        public static float EndLifetime(ArrowEndReason reason) => reason == ArrowEndReason.Hit ? 15f : reason is ArrowEndReason.Blocked or ArrowEndReason.Ground or ArrowEndReason.Expired ? 30f : 0f;

        private void End(Flight flight, ArrowEnded value)
        {
            flight.Ended = true;
            flight.Reason = value.Reason;
            // Maps the server end time onto the local clock by subtracting how long ago it ended.
            // Example: Now 100, ServerNow 250, EndedAt 248 gives EndLocalAt 98.
            flight.EndLocalAt = Now - Math.Max(0, ServerNow - value.EndedAt);
            flight.EndPosition = new Vector3(value.X, value.Y, value.Z);
            flight.EndVelocity = Velocity(flight.Trajectory, Math.Max(0, value.EndedAt - flight.Trajectory.FiredAt));
            // LookRotation needs a non-zero direction, so a near-zero velocity keeps the current
            // rotation.
            if (flight.EndVelocity.sqrMagnitude > 1e-08f) flight.Visual.transform.rotation = Quaternion.LookRotation(flight.EndVelocity);
            SetTip(flight, flight.EndPosition);
            // Only hits look up a body; when the body or a contact point is missing, a hit still
            // lingers but falls from rest.
            GameObject body = value.Reason == ArrowEndReason.Hit ? CombatBodies.Find(value.Target) : null;
            if (body != null && ArrowPresentationSurface.BodyContact(body, flight.EndPosition, flight.Visual.transform.forward, out Vector3 contact, out Transform socket))
            {
                flight.HadTarget = true;
                flight.TargetBody = body;
                if (value.Target.Kind == CombatantKind.Boss) flight.BossTarget = value.Target.Clone();
                // The first ICombatTarget found among the body's children is kept so Tick can drop
                // the arrow once the target is no longer alive.
                foreach (Component component in body.GetComponentsInChildren<Component>())
                    if (component is ICombatTarget) { flight.TargetLife = component; break; }
                SetTip(flight, contact);
                Attach(flight, socket);
            }
            else if (value.Reason != ArrowEndReason.Hit && EndLifetime(value.Reason) > 0 &&
                     SurfaceNearEnd(flight, out RaycastHit hit)) Embed(flight, hit);
            else if (EndLifetime(value.Reason) > 0)
                StartFalling(flight, value.Reason == ArrowEndReason.Hit ? Vector3.zero : flight.EndVelocity, flight.EndLocalAt);
            // The embed sound plays only for ends within 0.3 s of now, so late or buffered ends
            // stay silent.
            if (value.Reason is ArrowEndReason.Blocked or ArrowEndReason.Ground &&
                Now - flight.EndLocalAt < 0.3 && assets != null)
                assets.Play(BowSound.Embed, new Vector3(value.X, value.Y, value.Z));
            if (EndLifetime(value.Reason) <= 0) DestroyVisual(flight);
        }

        private Flight Create()
        {
            if (assets == null) assets = BowPresentationAssets.Load();
            // Without the prefab an empty placeholder is made so flights still track state; it is
            // parented on the next line.
            GameObject visual = assets != null && assets.arrow != null
                ? Instantiate(assets.arrow, transform) : new GameObject("ArrowVisual (missing assets)");
            if (visual.transform.parent == null) visual.transform.SetParent(transform, false);
            return new Flight { Visual = visual };
        }

        public static ArrowTrajectory Trajectory(ArrowFired fire) => new ArrowTrajectory(
            fire.ShooterId,
            new StrikePoint(fire.OriginX, fire.OriginY, fire.OriginZ),
            new StrikePoint(fire.VelocityX, fire.VelocityY, fire.VelocityZ),
            fire.FiredAt, (0, 0), ArrowRules.TimeScaleFor(fire.Charge));

        public static Vector3 Velocity(ArrowTrajectory arrow, double seconds)
        {
            StrikePoint velocity = ArrowRules.Velocity(arrow, seconds);
            return new Vector3((float)velocity.X, (float)velocity.Y, (float)velocity.Z);
        }

        private void Place(Flight flight)
        {
            if (flight.Visual == null) return;
            // Predictions are timed on the local clock, authoritative arrows on the server clock.
            // Elapsed time is clamped to 0–15 s, so an arrow holds its 15 s position until Tick
            // removes it at 17 s.
            double elapsed = Math.Clamp((flight.Authoritative ? ServerNow : Now) - flight.Trajectory.FiredAt, 0, 15);
            StrikePoint point = ArrowRules.Position(flight.Trajectory, elapsed);
            Vector3 velocity = Velocity(flight.Trajectory, elapsed);
            flight.Visual.transform.position = new Vector3((float)point.X, (float)point.Y, (float)point.Z);
            if (velocity.sqrMagnitude > 1e-08f) flight.Visual.transform.rotation = Quaternion.LookRotation(velocity);
        }

        /// <summary>
        /// Nothing moves or expires while simulation time is not advancing.
        /// </summary>
        private void LateUpdate() { if (SimulationTime.Advancing) Tick(); }

        public void Tick()
        {
            // Trimming runs first so the loop below never handles the arrows it evicts.
            TrimStuck();
            // Iterates over a copy because the loop removes entries.
            foreach (KeyValuePair<ulong, Flight> pair in new List<KeyValuePair<ulong, Flight>>(arrows))
            {
                Flight flight = pair.Value;
                if (!flight.Ended)
                {
                    // An arrow with no end reported within 17 s of server time is discarded.
                    if (ServerNow - flight.Trajectory.FiredAt > 17) { DestroyVisual(flight); arrows.Remove(pair.Key); continue; }
                    Place(flight);
                    continue;
                }
                float dt = (float)Math.Max(0, Now - flight.EndLocalAt);
                // Linger time is counted on the local clock from EndLocalAt; a visual destroyed
                // elsewhere also removes the entry.
                if (flight.Visual == null || dt >= EndLifetime(flight.Reason)) { DestroyVisual(flight); arrows.Remove(pair.Key); continue; }
                // A boss reference that now resolves to a different body means the stuck arrow's
                // body was replaced, so it drops.
                if (flight.HadTarget && flight.BossTarget != null && CombatBodies.Find(flight.BossTarget) != flight.TargetBody)
                    StartFalling(flight, Vector3.zero, Now);
                if (flight.Target != null)
                {
                    // Reapplies the offsets stored by Attach, so the arrow follows the body or
                    // surface it is stuck in.
                    flight.Visual.transform.rotation = flight.Target.rotation * flight.TargetRotation;
                    SetTip(flight, flight.Target.TransformPoint(flight.TargetPoint));
                }
                if (flight.HadTarget && (flight.Target == null || flight.TargetBody == null || !flight.TargetBody.activeInHierarchy ||
                    !flight.Target.gameObject.activeInHierarchy || (flight.TargetLife != null && !((ICombatTarget)flight.TargetLife).IsCombatAlive)))
                    StartFalling(flight, Vector3.zero, Now);
                // Support is checked every 0.2 s rather than every frame.
                if (flight.HadSupport && Now >= flight.SupportCheckAt)
                {
                    flight.SupportCheckAt = Now + 0.2;
                    if (!SupportRemains(flight)) StartFalling(flight, Vector3.zero, Now);
                }
                // Integrates from the last fall time to now, then advances FallAt so no time is
                // counted twice.
                if (flight.Falling) { Fall(flight, (float)Math.Max(0, Now - flight.FallAt)); flight.FallAt = Now; }
            }
            foreach (KeyValuePair<uint, Flight> pair in new List<KeyValuePair<uint, Flight>>(predictions))
            {
                // Predictions never get an end; one not taken over within 15.5 s of local time is
                // discarded.
                if (Now - pair.Value.Trajectory.FiredAt > 15.5) { DestroyVisual(pair.Value); predictions.Remove(pair.Key); continue; }
                Place(pair.Value);
            }
        }

        /// <summary>
        /// Distance from the visual's pivot to its tip: the Tip child's local z times world z
        /// scale, or 0.75 when there is no Tip child.
        /// </summary>
        private static float Length(Flight flight)
        {
            Transform tip = flight.Visual != null ? flight.Visual.transform.Find("Tip") : null;
            return tip != null ? tip.localPosition.z * flight.Visual.transform.lossyScale.z : 0.75f;
        }

        private static Vector3 Tip(Flight flight) => flight.Visual.transform.position + flight.Visual.transform.forward * Length(flight);

        /// <summary>
        /// Moves the visual back along its forward axis so its tip, not its pivot, lands on the
        /// point.
        /// </summary>
        private static void SetTip(Flight flight, Vector3 point) =>
            flight.Visual.transform.position = point - flight.Visual.transform.forward * Length(flight);

        private static void Attach(Flight flight, Transform target)
        {
            flight.Target = target;
            // Stores the tip position and rotation in the target's local space so Tick can rebuild
            // them as the target moves.
            flight.TargetPoint = target.InverseTransformPoint(Tip(flight));
            flight.TargetRotation = Quaternion.Inverse(target.rotation) * flight.Visual.transform.rotation;
        }

        private bool SurfaceNearEnd(Flight flight, out RaycastHit hit)
        {
            Vector3 forward = flight.Visual.transform.forward;
            // Casts from 0.4 behind the end point over 1.05, reaching 0.65 past it along the
            // arrow's direction.
            if (SurfaceRaycast(flight.EndPosition - forward * 0.4f, forward, 1.05f, out hit)) return true;
            if (flight.Reason != ArrowEndReason.Ground) return false;
            Vector3 above = flight.EndPosition;
            // Ground ends also cast straight down from 32 above the higher of the end and the
            // launch point. Example: end y 2, origin y 5 gives a cast from 37 over 36, down to y
            // 1. Hits below the end height, such as y 1.5, are rejected.
            above.y = Mathf.Max(above.y, (float)flight.Trajectory.Origin.Y) + 32f;
            return SurfaceRaycast(above, Vector3.down, above.y - flight.EndPosition.y + 1f, out hit) && hit.point.y >= flight.EndPosition.y;
        }

        private bool SurfaceRaycast(Vector3 origin, Vector3 direction, float distance, out RaycastHit hit)
        {
            bool found = ArrowPresentationSurface.Raycast(origin, direction, distance, out hit);
            // The architecture's cast is capped at the world hit's distance, so its hit wins only
            // when it is no farther away.
            if (architecture.Raycast(origin, direction, found ? hit.distance : distance, Now, out RaycastHit canonical))
            {
                hit = canonical;
                return true;
            }
            return found;
        }

        private void Embed(Flight flight, RaycastHit hit)
        {
            // The tip sits 0.03 past the surface point so it appears driven in.
            SetTip(flight, hit.point + flight.Visual.transform.forward * 0.03f);
            flight.Falling = false;
            flight.Support = hit.collider;
            flight.HadSupport = true;
            Transform canonical = architecture.Anchor(hit.collider);
            // Stored in the anchor's local space so SupportRemains can locate the contact after
            // the anchor moves.
            flight.SupportPoint = canonical.InverseTransformPoint(hit.point);
            flight.SupportNormal = canonical.InverseTransformDirection(hit.normal);
            flight.SupportCheckAt = Now + 0.2;
            Attach(flight, canonical);
        }

        private bool SupportRemains(Flight flight)
        {
            // Support is lost when the architecture cannot refresh the collider and the collider
            // is not a visible body.
            if (!architecture.RefreshSupport(flight.Support) && !ArrowPresentationSurface.VisibleBody(flight.Support))
                return false;
            Transform canonical = architecture.Anchor(flight.Support);
            Vector3 point = canonical.TransformPoint(flight.SupportPoint);
            Vector3 normal = canonical.TransformDirection(flight.SupportNormal).normalized;
            // Re-probes the collider from 0.08 outside along the stored normal over 0.16. The
            // support holds only if the hit lands within 0.015 of the stored point.
            return flight.Support.Raycast(new Ray(point + normal * 0.08f, -normal), out RaycastHit hit, 0.16f) &&
                   (hit.point - point).sqrMagnitude <= 0.000225f;
        }

        /// <summary>
        /// Drops every attachment so the Tick checks for target and support stop, then starts
        /// falling from the given local time.
        /// </summary>
        private static void StartFalling(Flight flight, Vector3 velocity, double at)
        {
            flight.HadTarget = flight.HadSupport = false;
            flight.Target = null; flight.TargetBody = null; flight.TargetLife = null;
            flight.Support = null; flight.BossTarget = null;
            flight.Falling = true; flight.FallAt = at; flight.FallVelocity = velocity;
        }

        private void Fall(Flight flight, float dt)
        {
            if (flight.Visual == null) return;
            while (dt > 0)
            {
                // Integrates in sub-steps of at most 0.04 s; 0.1 s runs as 0.04, 0.04 and 0.02.
                float step = Mathf.Min(dt, 0.04f);
                dt -= step;
                Vector3 tip = Tip(flight);
                Vector3 velocity = flight.FallVelocity;
                // Each step reuses the shared ballistics from the current tip and fall velocity,
                // with the original flight's time scale.
                ArrowTrajectory sample = new ArrowTrajectory(0, new StrikePoint(tip.x, tip.y, tip.z),
                    new StrikePoint(velocity.x, velocity.y, velocity.z), 0, (0, 0), flight.Trajectory.TimeScale);
                StrikePoint next = ArrowRules.Position(sample, step);
                Vector3 delta = new Vector3((float)next.X, (float)next.Y, (float)next.Z) - tip;
                flight.FallVelocity = Velocity(sample, step);
                if (flight.FallVelocity.sqrMagnitude > 1e-08f)
                    flight.Visual.transform.rotation = Quaternion.LookRotation(flight.FallVelocity);
                // Sweeps the step's segment from the tip; a hit embeds the arrow and ends the fall
                // early.
                if (delta.sqrMagnitude > 1e-10f && SurfaceRaycast(tip, delta.normalized, delta.magnitude, out RaycastHit hit))
                {
                    Embed(flight, hit);
                    return;
                }
                SetTip(flight, tip + delta);
            }
        }

        private void TrimStuck()
        {
            // Caps lingering ended arrows at 60 by evicting the earliest local end times. Example:
            // 63 ended arrows lose the three oldest.
            int ended = 0;
            foreach (Flight flight in arrows.Values) if (flight.Ended) ended++;
            for (; ended > 60; ended--)
            {
                ulong oldest = 0;
                double time = double.MaxValue;
                foreach (KeyValuePair<ulong, Flight> pair in arrows)
                    if (pair.Value.Ended && pair.Value.EndLocalAt < time) { oldest = pair.Key; time = pair.Value.EndLocalAt; }
                DestroyVisual(arrows[oldest]);
                arrows.Remove(oldest);
            }
        }

        public void Clear()
        {
            foreach (Flight flight in arrows.Values) DestroyVisual(flight);
            foreach (Flight flight in predictions.Values) DestroyVisual(flight);
            // Resets de-duplication and buffered ends as well, so previously seen ids are accepted
            // again.
            arrows.Clear(); predictions.Clear(); fired.Clear(); ended.Clear(); earlyEnds.Clear(); predictedRequests.Clear();
        }

        private static void DestroyVisual(Flight value)
        {
            if (value.Visual == null) return;
            // Destroy only takes effect at the end of the frame, so the visual is hidden right
            // away. Nulling it makes repeat calls no-ops.
            value.Visual.SetActive(false);
            if (Application.isPlaying) Destroy(value.Visual); else DestroyImmediate(value.Visual);
            value.Visual = null;
        }

        /// <summary>Renderer-only flight state. Never serialized or fed into combat authority.</summary>
        public sealed class Flight
        {
            public GameObject Visual;
            public ArrowTrajectory Trajectory;
            /// <summary>
            /// Chooses the clock Place uses: server when true, local when false.
            /// </summary>
            public bool Authoritative;
            public bool Ended;
            public ArrowEndReason Reason;
            /// <summary>
            /// Local clock time of the end, used to count linger time and to age the embed sound.
            /// </summary>
            public double EndLocalAt;
            public Vector3 EndPosition, EndVelocity;
            public Transform Target;
            /// <summary>
            /// Tip position and rotation in Target's local space, set by Attach.
            /// </summary>
            public Vector3 TargetPoint;
            public Quaternion TargetRotation;
            public GameObject TargetBody;
            /// <summary>
            /// Held as a Component and cast to ICombatTarget when Tick checks whether the target is
            /// still alive.
            /// </summary>
            public Component TargetLife;
            public CombatantRef BossTarget;
            public Collider Support;
            /// <summary>
            /// Contact point and normal in the anchor's local space, set by Embed.
            /// </summary>
            public Vector3 SupportPoint, SupportNormal;
            public bool HadSupport;
            public double SupportCheckAt;
            public bool HadTarget;
            public bool Falling;
            public Vector3 FallVelocity;
            /// <summary>
            /// Local time the fall was last integrated up to.
            /// </summary>
            public double FallAt;
        }
    }
}
