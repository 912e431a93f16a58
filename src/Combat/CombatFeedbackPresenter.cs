/*
 * Turns combat events into hit visuals, HUD marks, sounds and a brief camera kick, using one
 * persistent host that installs itself after the first scene loads, except in batch mode.
 * Authority events arrive through CombatEventFeed, and each becomes a CombatFeedbackRules plan in
 * Present. The local player's confirmed swings arrive through a PlayerAttackInput that Update
 * keeps re-finding. Update also clears all feedback when the session's run or attempt changes,
 * then advances the kick, visuals and HUD. The kick is added to the main camera's rotation only
 * between that camera's begin and end rendering callbacks, so gameplay code never sees the rotated
 * transform.
 */
using System;
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace CallaDex.Combat
{
    /// <summary>
    /// Every body-level moment of combat feedback in one authority-free sink. Incoming authority
    /// events flow in through <see cref="CombatEventFeed.Received"/>; the attacker's confirmed swing
    /// is subscribed from the local attack input.
    /// </summary>
    public sealed class CombatFeedbackPresenter : MonoBehaviour
    {
        /// <summary>
        /// Once a player is bound, LocalPlayer.Find is polled at most once per 0.25 seconds of
        /// unscaled time.
        /// </summary>
        const float RebindInterval = 0.25f;

        /// <summary>
        /// The first component to Awake claims this, and Install will not create a second host
        /// while it is set.
        /// </summary>
        static CombatFeedbackPresenter instance;
        public static CombatFeedbackPresenter Instance => instance;

        /// <summary>
        /// Raised from ConfirmLocalAttack whenever the attacker feedback asks for a crosshair mark.
        /// </summary>
        public static event Action CrosshairHit;

        /// <summary>
        /// Runs before any scene loads, so static state left by an earlier play session cannot
        /// carry into the next one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            instance = null;
            CrosshairHit = null;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            if (Application.isBatchMode || instance != null) return;
            var host = new GameObject(nameof(CombatFeedbackPresenter));
            // The host survives scene changes; single-mode loads are handled by HandleSceneLoaded
            // instead.
            DontDestroyOnLoad(host);
            host.AddComponent<CombatFeedbackPresenter>();
        }

        void Awake()
        {
            if (instance == null) instance = this;
            EnsureParts();
        }

        void EnsureParts()
        {
            // Parts are built lazily on first use, so Advance, Present and the Visuals and Hud
            // accessors all work even if Awake has not run yet.
            if (visuals != null) return;
            visuals = new CombatHitVisuals(transform);
            hud = new CombatFeedbackHud(transform);
            // This may load nothing, and every use of profile checks for null, so a missing asset
            // only makes combat silent.
            profile = Resources.Load<CombatFeedbackProfile>(CombatFeedbackProfile.ResourcePath);
        }

        void OnEnable()
        {
            CombatEventFeed.Received += HandleCombatEvent;
            SceneManager.sceneLoaded += HandleSceneLoaded;
            RenderPipelineManager.beginCameraRendering += HandleBeginCamera;
            RenderPipelineManager.endCameraRendering += HandleEndCamera;
            // A zero deadline makes the next Update search for the local player at once.
            nextRebind = 0f;
        }

        void OnDisable()
        {
            CombatEventFeed.Received -= HandleCombatEvent;
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            RenderPipelineManager.beginCameraRendering -= HandleBeginCamera;
            RenderPipelineManager.endCameraRendering -= HandleEndCamera;
            // The camera rotation is restored first, so disabling the host in the middle of a
            // render leaves no lasting tilt.
            RestoreKick(kickedCamera);
            Bind(null);
            Clear();
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        void Update()
        {
            // While simulation time is not advancing, effects freeze in place and no rebinding or
            // attempt check happens.
            if (!SimulationTime.Advancing) return;
            RebindLocalAttack();
            WatchAttempt();
            Advance(SimulationTime.deltaTime);
        }

        public void Advance(float deltaTime)
        {
            EnsureParts();
            kick.Advance(deltaTime);
            var camera = Camera.main;
            visuals.Advance(deltaTime, camera);
            hud.Advance(deltaTime, camera);
        }

        public void Clear()
        {
            kick.Clear();
            pulseLimiter.Clear();
            visuals?.Clear();
            hud?.Clear();
            // StopVoices ignores a null AudioManager, so this is silent when the scene has none.
            if (Application.isPlaying && profile != null) profile.StopVoices(UnityEngine.Object.FindAnyObjectByType<AudioManager>());
        }

        /// <summary>Presents one authority event. Returns false when the event carries no feedback
        /// on this side.</summary>
        public bool Present(CombatEvent combatEvent, ulong localPlayerId, double now)
        {
            EnsureParts();
            // An empty plan returns false before any body lookup happens.
            var plan = CombatFeedbackRules.Plan(combatEvent, localPlayerId);
            if (plan.IsEmpty) return false;

            var body     = CombatBodies.Find(combatEvent.Target);
            var attacker = CombatBodies.Find(combatEvent.Attacker);
            // The point is null when the target body is not found; the attacker's position is
            // passed to ContactPoint only when that body is found. Flash, shield and sound all
            // need a point, but the damage edge does not.
            Vector3? point = body != null ? CombatBodies.ContactPoint(body.transform.position, attacker != null ? attacker.transform.position : (Vector3?)null) : (Vector3?)null;

            if (plan.Impact && point.HasValue)
            {
                // The flash is skipped when the local player takes damage while their body shows a
                // first-person view.
                if (!(plan.LocalDamage && body.TryGetComponent<PlayerLook>(out var look) && look.IsFirstPerson)) visuals.PlayFlash(point.Value);
                // Bosses get a tint on every hit; other targets get a pulse only when pulseLimiter
                // allows one for that kind and id at this time.
                if (combatEvent.Target.Kind == CombatantKind.Boss) visuals.PlayTint(body, CombatFeedbackRules.BossTint, CombatFeedbackRules.BossTintSeconds);
                else if (pulseLimiter.TryPulse((int)combatEvent.Target.Kind, combatEvent.Target.Id, now)) visuals.PlayPulse(body);
            }

            if (plan.Shield && point.HasValue)
            {
                // The shield is marked local only when the target is the local player and that
                // body is in first-person view.
                var local = combatEvent.Target.Kind == CombatantKind.Player && combatEvent.Target.Id == localPlayerId && body.TryGetComponent<PlayerLook>(out var look) && look.IsFirstPerson;
                hud.ShowShield(body.transform, point.Value, local);
            }

            if (plan.LocalDamage) hud.ShowDamageEdge();

            // A bandit attacker's sound always uses CombatHealthRules.SwordWeapon, whatever weapon
            // the event names; a null attacker keeps the plan's weapon.
            var weapon = combatEvent.Attacker?.Kind == CombatantKind.Bandit ? CombatHealthRules.SwordWeapon : plan.Weapon;
            if (point.HasValue) PlaySound(profile != null ? profile.Sound(plan.Sound, weapon) : null, point.Value);
            return true;
        }

        /// <summary>The attacker-side feedback for a confirmed swing.</summary>
        public AttackerFeedback ConfirmLocalAttack(in AttackResolution resolution)
        {
            // The player's camera reaction setting scales the kick angle.
            var feedback = CombatFeedbackRules.ForAttacker(in resolution, GameSettings.Current.cameraReaction);
            if (feedback.CrosshairMark) CrosshairHit?.Invoke();
            // Late or locally cancelled swings come back with zero degrees, so they never kick.
            if (feedback.CameraDegrees > 0f) kick.Add(feedback.CameraDegrees, feedback.ReturnSeconds);
            return feedback;
        }

        void HandleCombatEvent(CombatEvent combatEvent)
        {
            Present(combatEvent, AdvanceLink.Current.LocalPlayerId, SimulationTime.timeAsDouble);
        }

        void HandleAttackConfirmed(AttackResolution resolution) => ConfirmLocalAttack(in resolution);

        void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Additive loads keep the current feedback and binding.
            if (mode != LoadSceneMode.Single) return;
            Bind(null);
            Clear();
        }

        void WatchAttempt()
        {
            // A missing session reads as run 0 and attempt 0; a change in either id clears. For
            // example, run 3 attempt 1 changing to run 3 attempt 2 clears everything.
            var session = AdvanceLink.Session;
            var run = session?.RunId ?? 0u;
            var attempt = session?.AttemptId ?? 0u;
            if (run == seenRun && attempt == seenAttempt) return;
            seenRun = run;
            seenAttempt = attempt;
            Clear();
        }

        void RebindLocalAttack()
        {
            // While no player is bound, the throttle does not apply, so the search runs on every
            // Update.
            if (boundPlayer != null && SimulationTime.unscaledTime < nextRebind) return;
            nextRebind = SimulationTime.unscaledTime + RebindInterval;
            var player = LocalPlayer.Find();
            // When the same player is found but its attack input was missing, Bind runs again to
            // retry finding it.
            if (player == boundPlayer && (player == null || boundAttack != null)) return;
            Bind(player);
        }

        void Bind(Transform player)
        {
            // The old handler is removed before replacing it, so a swing is never handled twice.
            if (boundAttack != null) boundAttack.AttackConfirmed -= HandleAttackConfirmed;
            boundPlayer = player;
            boundAttack = player != null ? player.GetComponentInChildren<PlayerAttackInput>(true) : null;
            if (boundAttack != null) boundAttack.AttackConfirmed += HandleAttackConfirmed;
        }

        static void PlaySound(SoundDefinition sound, Vector3 point)
        {
            if (sound == null || !sound.HasClips || !Application.isPlaying) return;
            var audio = AudioManager.Resolve();
            if (audio != null) audio.PlayOneShot(sound, point);
        }

        void HandleBeginCamera(ScriptableRenderContext context, Camera camera)
        {
            if (camera == Camera.main) ApplyKick(camera);
        }

        void HandleEndCamera(ScriptableRenderContext context, Camera camera) => RestoreKick(camera);

        readonly CombatCameraKick kick = new CombatCameraKick();
        readonly HitPulseLimiter pulseLimiter = new HitPulseLimiter();

        CombatHitVisuals visuals;
        CombatFeedbackHud hud;
        CombatFeedbackProfile profile;
        Transform boundPlayer;
        PlayerAttackInput boundAttack;
        float nextRebind;
        uint seenRun;
        uint seenAttempt;

        Camera kickedCamera;
        Quaternion kickedRotation;

        /// <summary>Applies the accumulated kick to the camera. Called once per rendered camera, on its
        /// beginCameraRendering.</summary>
        public void ApplyKick(Camera camera)
        {
            // A non-null kickedCamera means a kick is still applied and not yet restored, so a
            // second camera in the same frame is left alone. Scene-view and preview cameras are
            // skipped.
            if (kickedCamera != null || kick.Angle <= 0f || camera == null || camera.cameraType != CameraType.Game) return;
            var transform = camera.transform;
            kickedCamera = camera;
            kickedRotation = transform.rotation;
            // The offset is multiplied on the right, so it turns the camera about its own local
            // axes.
            transform.rotation = kickedRotation * kick.Offset;
        }

        public void RestoreKick(Camera camera)
        {
            // Only the camera that was kicked gets its saved rotation back.
            if (kickedCamera == null || camera != kickedCamera) return;
            kickedCamera.transform.rotation = kickedRotation;
            kickedCamera = null;
        }

        public CombatCameraKick Kick => kick;
        public CombatHitVisuals Visuals { get { EnsureParts(); return visuals; } }
        public CombatFeedbackHud Hud { get { EnsureParts(); return hud; } }
    }
}
