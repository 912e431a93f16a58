/*
 * Drives the bow's draw, release and return presentation for one actor by feeding a BowPoseState
 * from two sources. When this actor is controlled here, the source is local input events; for
 * remote shooters, it is ArrowFeed draw times polled in Tick and fire events. Sound cues go out
 * through SoundPlayed and the presentation assets, and fullCue limits the full-draw cue to one per
 * draw. ApplyHeldBow takes the held bow transform, poses its string through a BowStringSampler and
 * places a nocked arrow at the sampled nock. OnEnable and OnDisable pair the static feed
 * subscriptions, and Clear resets everything on disable or when the arrow feed clears.
 */
using System;
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Combat
{
    [DefaultExecutionOrder(90)]
    [DisallowMultipleComponent]
    public sealed class BowPosePresenter : MonoBehaviour
    {
        PlayerAttackInput input;
        ResourceGatherer equipment;
        BowPresentationAssets assets;
        Transform sampledBow;
        BowStringSampler sampler;
        GameObject nocked;
        /// <summary>
        /// subscribed keeps OnEnable and OnDisable paired so each static event is added and removed
        /// once. fullCue stays true from the FullDraw cue until the pose stops drawing.
        /// </summary>
        bool fullCue, subscribed;
        /// <summary>
        /// drawRequest holds the input's draw request id and lastReleaseRequest the last release
        /// sent, so rejected combat events can be matched to them. lastReleaseRequest also drops a
        /// repeated ReleaseSending with the same id.
        /// </summary>
        uint lastReleaseRequest, drawRequest;

        public BowPoseState Pose { get; } = new();
        public Func<double> Clock { get; set; }
        public event Action<BowSound> SoundPlayed;
        /// <summary>
        /// A Clock set from outside replaces simulation time for every pose query made through this
        /// component.
        /// </summary>
        public double Now => Clock?.Invoke() ?? SimulationTime.timeAsDouble;
        public bool IsLocal => PlayerOwnership.CanControl(this);
        public float FovMultiplier => Pose.Fov(Now);
        public Transform StringNock => sampledBow != null && sampler != null ? sampler.Nock : null;
        /// <summary>
        /// Eased pull scales DrawOffset, so the hand sits at DrawOffset at full pull, with the
        /// tremor added on top.
        /// </summary>
        public Vector3 HandOffset => BowPresentationRules.DrawOffset * Pose.Pull(Now) + Pose.Tremor(Now);
        public Quaternion AimRotation
        {
            get
            {
                var camera = GetComponent<PlayerLook>();
                // The local player aims with its view transform. Others, or a local player without
                // one, fall back to the actor's own rotation.
                return IsLocal && camera != null && camera.ViewTransform != null ? camera.ViewTransform.rotation : transform.rotation;
            }
        }

        /// <summary>
        /// This id is matched against ArrowFeed draw times and fire events. It is a dedicated
        /// identity's ClientId, else a spawned NetworkPlayer's owner id plus one, else 1.
        /// </summary>
        ulong PlayerId =>
            GetComponent<DedicatedPlayerIdentity>() is { } identity ? identity.ClientId :
            GetComponent<NetworkPlayer>() is { IsSpawned: true } player ? player.OwnerClientId + 1 : 1;

        public static BowPosePresenter Ensure(GameObject actor) =>
            actor.TryGetComponent(out BowPosePresenter presenter) ? presenter : actor.AddComponent<BowPosePresenter>();
        void OnEnable()
        {
            if (subscribed) return;
            subscribed = true;
            equipment = GetComponent<ResourceGatherer>();
            assets = BowPresentationAssets.Load();
            ArrowFeed.Fired += Fired;
            ArrowFeed.Cleared += Clear;
            CombatEventFeed.Received += CombatResult;
            BindInput();
        }
        void OnDisable()
        {
            if (!subscribed) return;
            subscribed = false;
            ArrowFeed.Fired -= Fired;
            ArrowFeed.Cleared -= Clear;
            CombatEventFeed.Received -= CombatResult;
            UnbindInput();
            Clear();
        }
        void BindInput()
        {
            // BindInput runs on every Tick, so gaining or losing control here binds or unbinds the
            // input handlers without re-enabling the component.
            if (!IsLocal) { UnbindInput(); return; }
            if (input != null) return;
            input = PlayerAttackInput.Ensure(gameObject);
            input.Bow.Started += Started;
            input.Bow.Released += Released;
            input.Bow.Cancelled += Cancelled;
            input.Bow.ReleaseSending += ReleaseSending;
            // Binding while a draw is already held starts the pose at the input's original start
            // time rather than now.
            if (input.Bow.IsDrawing) Pose.Begin(input.Bow.StartedAt);
        }
        void UnbindInput()
        {
            if (input == null) return;
            input.Bow.Started -= Started;
            input.Bow.Released -= Released;
            input.Bow.Cancelled -= Cancelled;
            input.Bow.ReleaseSending -= ReleaseSending;
            input = null;
        }
        void Update()
        {
            if (SimulationTime.Advancing) Tick();
        }
        public void Tick()
        {
            BindInput();
            // Return only ends a draw in progress, so calling it every frame while the bow is not
            // held changes nothing after the first call.
            if (equipment == null || equipment.HeldTool != ToolType.Bow) { Pose.Return(Now, false); }
            else if (!IsLocal)
            {
                var before = Pose.StartedAt;
                // ObserveRemote changes StartedAt only when it accepts a newer draw, so comparing
                // with before detects a fresh remote draw.
                Pose.ObserveRemote(ArrowFeed.DrawnAt(PlayerId), CombatPlayers.ServerNow(), Now);
                if (Pose.Drawing && Pose.StartedAt != before)
                {
                    fullCue = false;
                    // The draw cue plays only when the observed start is under 0.2 s old, so a
                    // draw first seen well after it began stays silent.
                    if (Now - Pose.StartedAt < 0.2) Play(BowSound.Draw);
                }
            }
            // The first Tick where charge reaches 1 plays FullDraw and sets fullCue, which blocks
            // it for the rest of this draw.
            if (Pose.Drawing && Pose.Charge(Now) >= 1 && !fullCue) { fullCue = true; Play(BowSound.FullDraw); }
            if (!Pose.Drawing) fullCue = false;
        }
        void Started(double at)
        {
            Pose.Begin(at);
            // Remembered so that a later rejection of this draw request can end the pose.
            drawRequest = input.Bow.DrawRequestId;
            fullCue = false;
            Play(BowSound.Draw);
        }
        void Released(double at, float charge)
        {
            // Only the immediate presentation transition is authoritative here.
            // ReleaseSending is the single place that starts and predicts shot
            // flight; it alone has the protocol request and drawn charge.
            if (Pose.Drawing) Pose.Return(at, false);
        }
        void Cancelled() => Pose.Return(Now, false);
        void ReleaseSending(uint requestId, double at)
        {
            if (lastReleaseRequest == requestId) return;
            lastReleaseRequest = requestId;
            // Charge is read before Pose.Return below, because Charge returns 0 once Drawing is
            // false.
            var charge = Pose.Charge(at);
            input.GetBowAim(out var pitch, out var yaw);
            // The predicted flight starts from the actor's position with the input's aim, the
            // drawn charge and the release time, and is keyed by requestId.
            var trajectory = ArrowRules.Launch(AdvanceLink.Current.LocalPlayerId,
                new StrikePoint(transform.position.x, transform.position.y, transform.position.z), pitch, yaw, charge, at);
            ArrowFlightPresenter.Ensure().Predict(requestId, trajectory, charge);
            // Passing shot as true makes the sampler play the release clip instead of easing the
            // draw back.
            Pose.Return(at, true);
            Play(BowSound.Release);
        }
        void Fired(ArrowFired fire)
        {
            // Local shots are presented by ReleaseSending, so only fire events carrying this
            // remote actor's id are applied here.
            if (IsLocal || fire.ShooterId != PlayerId) return;
            // FireRemote returns true only for a new shot younger than ReturnSeconds, so late or
            // repeated events update the pose without a sound.
            if (Pose.FireRemote(fire.FiredAt, fire.Charge, CombatPlayers.ServerNow(), Now)) Play(BowSound.Release);
        }
        void Play(BowSound cue)
        {
            // Listeners hear every cue even when no assets were loaded.
            SoundPlayed?.Invoke(cue);
            if (assets != null) assets.Play(cue, transform.position);
        }
        void CombatResult(CombatEvent value)
        {
            // Only rejected bow events from this local player's own attacks get past this filter.
            if (!IsLocal || value?.Weapon != WeaponKind.Bow || value.Outcome != CombatOutcome.Rejected || value.Attacker?.Id != AdvanceLink.Current.LocalPlayerId) return;
            // A rejected draw request ends the draw as a non-shot return.
            if (value.RequestId == drawRequest) Pose.Return(Now, false);
            else if (value.RequestId == lastReleaseRequest && !Pose.Drawing) Pose.Return(Now, false);
        }
        public void Clear()
        {
            Pose.Clear();
            fullCue = false;
            lastReleaseRequest = 0;
            // The sampler is idled only while it still has its bow.
            if (sampledBow != null) sampler?.Idle();
            if (nocked != null) Dispose(nocked);
            nocked = null;
        }
        public void ApplyHeldBow(Transform bow, bool thirdPerson = false)
        {
            if (assets == null) assets = BowPresentationAssets.Load();
            if (assets == null) return;
            // A different bow Transform needs a new sampler. The nocked arrow was parented to the
            // old bow, so it is destroyed first.
            if (sampledBow != bow)
            {
                if (nocked != null) Dispose(nocked);
                nocked = null;
                sampledBow = bow;
                sampler = new BowStringSampler(bow, assets);
            }
            // Third-person view uses the tool-work animation to limit the draw; without that
            // component, the plain sample is used.
            if (thirdPerson && TryGetComponent<PlayerToolWorkAnimation>(out var toolWork))
            {
                sampler.SampleThirdPerson(Pose, Now, toolWork);
            }
            else
            {
                sampler.Sample(Pose, Now);
            }
            if (Pose.Drawing && assets.arrow != null)
            {
                if (nocked == null) { nocked = Instantiate(assets.arrow, bow); nocked.name = "NockedArrow"; }
                nocked.SetActive(true);
                // The nock is converted into bow space because the arrow is parented to the bow
                // and ArrowAxis works in bow space.
                var local = bow.InverseTransformPoint(sampler.Nock.position);
                nocked.transform.localScale = Vector3.one;
                nocked.transform.SetLocalPositionAndRotation(local, Quaternion.LookRotation(BowPresentationRules.ArrowAxis(local), Vector3.up));
            }
            else if (nocked != null)
            {
                // Between draws the arrow is hidden rather than destroyed, and the next draw
                // reuses it.
                nocked.SetActive(false);
            }
        }
        /// <summary>
        /// Destroy is deferred and only valid in play mode; in the editor, DestroyImmediate removes
        /// the object at once.
        /// </summary>
        static void Dispose(GameObject value) { if (Application.isPlaying) Destroy(value); else DestroyImmediate(value); }
    }
}
