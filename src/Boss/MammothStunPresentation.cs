/*
 * Draws a boss's stun as a dizzy pose and cartoon stars, driven each frame by server time.
 * MammothStunView.LateUpdate finds the live stun effect with FindEffect and passes it, along with
 * the charge impact time, to Present. Present runs while either the stun or the impact window is
 * live, and hides everything otherwise. It keeps the episode identity and impact time across
 * frames, so a stun that lands soon after an impact keeps the impact's clock instead of
 * restarting. Each frame it blends the frozen-animator Stun pose over the bones, then places the
 * orbit ring, three stars and their trails.
 */
using System;
using System.Linq;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Boss
{
    // Dizzy loop with orbiting five-point stars over the server-authoritative stun window.
    // A charge impact starts the loop early, before the stun effect itself arrives.
    public sealed class MammothStunPresentation : IDisposable
    {
        /// <summary>
        /// One Stun clip loop; elapsed 3.0 s gives normalized time Repeat(1.25, 1) = 0.25.
        /// </summary>
        public const float LoopSeconds = 2.4f;
        private readonly Animator animator;
        private readonly Transform actor;
        private readonly Transform head;
        private readonly Transform[] bones;
        /// <summary>
        /// Entry arrays hold the bones as they were when an episode began; idle arrays are
        /// resampled every frame.
        /// </summary>
        private readonly Vector3[] entryPositions, idlePositions;
        private readonly Quaternion[] entryRotations, idleRotations;
        private readonly GameObject root;
        private readonly Mesh starMesh;
        private readonly Transform[] stars = new Transform[3];
        private readonly LineRenderer[] trails = new LineRenderer[3];
        private readonly LineRenderer orbit;
        private readonly float size;
        private readonly MammothImpactPresentation impact;
        /// <summary>
        /// instance and effectId identify the running episode; collisionInstance is the boss that
        /// collisionAt belongs to.
        /// </summary>
        private ulong instance, effectId, collisionInstance;
        /// <summary>
        /// NaN means no impact has been recorded.
        /// </summary>
        private double collisionAt = double.NaN;

        public bool Active { get; private set; }
        public GameObject EffectsRoot => root;
        public MammothImpactPresentation Impact => impact;

        public MammothStunPresentation(Transform owner, Animator target)
        {
            actor = owner;
            animator = target;
            // Without an animator nothing else is built, root stays null, and Present and Reset
            // return at once.
            if (animator == null) return;
            bones = animator.GetComponentsInChildren<Transform>();
            head = bones.FirstOrDefault(t => t.name == "Head");
            // size is 1 when the animator's world x-scale is 10.1827; all orbit, star and line
            // dimensions below are multiplied by it.
            size = Mathf.Abs(animator.transform.lossyScale.x) / 10.1827f;
            entryPositions = new Vector3[bones.Length]; idlePositions = new Vector3[bones.Length];
            entryRotations = new Quaternion[bones.Length]; idleRotations = new Quaternion[bones.Length];
            root = new GameObject("Mammoth dizzy effects"); root.transform.SetParent(actor, false);
            starMesh = MakeStar();
            var gold = Resources.Load<Material>("Boss/MammothDizzyGold");
            var path = Resources.Load<Material>("Boss/MammothDizzyTrail");
            // 65 points, because DrawCartoons writes indices 0 to 64 and the last one closes the
            // ring.
            orbit = Line("Dizzy orbit", path, 65, 0.035f * size);
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = MeshObject("Dizzy star " + i, starMesh, gold);
                trails[i] = Line("Star trail " + i, gold, 19, 0.065f * size);
                // Width rises from 0 at the trail's tail to full at the star.
                trails[i].widthCurve = AnimationCurve.Linear(0, 0, 1, 1);
            }
            root.SetActive(false);
            impact = new MammothImpactPresentation(actor, animator);
        }

        public static TimedEffect FindEffect(EffectsState effects, ulong id, double now)
        {
            // Returns null on missing state, zero id or non-finite time; otherwise it returns the
            // first stun on this boss whose half-open window [StartedAt, ExpiresAt) contains now.
            if (effects == null || id == 0 || !double.IsFinite(now)) return null;
            foreach (var e in effects.Effects)
                if (e.Kind == EffectKind.Stun && e.Subject?.Kind == CombatantKind.Boss
                    && e.Subject.Id == id && e.StartedAt <= now && now < e.ExpiresAt) return e;
            return null;
        }

        // Shows the stun on the awake boss while its stun effect or a charge impact is live.
        public void Present(ulong id, bool awake, double now, TimedEffect effect, double impactAt = double.NaN)
        {
            if (root == null || head == null) return;
            // A different boss or a sleeping one drops the recorded impact, so it cannot join a
            // later stun.
            if (collisionInstance != id || !awake) { collisionInstance = id; collisionAt = double.NaN; }
            double striking = MammothRules.Current.Attacks.charge.recoverySeconds;
            // With impactAt 10 and a recovery of 1.5 s, the impact is due for 10 <= now < 11.5.
            bool impactDue = awake && id != 0 && double.IsFinite(now) && double.IsFinite(impactAt)
                && now >= impactAt && now < impactAt + striking;
            if (impactDue) collisionAt = impactAt;
            bool stun = awake && id != 0 && effect != null && effect.Subject?.Kind == CombatantKind.Boss
                && effect.Subject.Id == id && effect.Kind == EffectKind.Stun
                && double.IsFinite(now) && effect.StartedAt <= now && now < effect.ExpiresAt;
            if (!stun && !impactDue)
            {
                // Clearing effectId makes the next episode capture a fresh entry pose.
                Active = false; effectId = 0; root.SetActive(false);
                impact.Present(id, awake, now, impactAt, false);
                return;
            }
            // A stun that follows a charge impact continues the animation started at the impact.
            bool startedFromImpact = double.IsFinite(collisionAt) && (impactDue || stun
                && effect.StartedAt >= collisionAt - 0.001 && effect.StartedAt <= collisionAt + striking + 0.25);
            ulong stunId = stun ? effect.EffectId : 0;
            // Entry pose is captured only for a new episode: first active frame, another boss, or
            // an unlinked different stun. Index 0, the animator's own transform, is left alone.
            if (!Active || instance != id || (!startedFromImpact && effectId != stunId))
                for (int i = 1; i < bones.Length; i++) { entryPositions[i] = bones[i].localPosition; entryRotations[i] = bones[i].localRotation; }
            instance = id; effectId = stunId; Active = true; root.SetActive(true);
            // A linked episode measures time from the impact, so the arriving stun doesn't restart
            // the loop.
            float elapsed = (float)(now - (startedFromImpact ? collisionAt : effect.StartedAt));
            // An impact without a stun has no end, so leave stays at 1.
            float remaining = stun ? (float)(effect.ExpiresAt - now) : float.PositiveInfinity;
            // enter ramps in over 0.16 s and leave ramps out over the last 0.28 s; at 0.14 s
            // remaining, leave is SmoothStep of 0.5, which is 0.5.
            float enter = Mathf.SmoothStep(0, 1, elapsed / 0.16f), leave = Mathf.SmoothStep(0, 1, remaining / 0.28f);
            // Linked episodes start the clip 1.1 s back; Repeat wraps this, so elapsed 0 samples
            // normalized time 0.5417.
            SamplePose(startedFromImpact ? elapsed - 1.1f : elapsed, enter, leave);
            impact.Present(id, awake, now, impactAt, startedFromImpact);
            // In a linked episode the stars stay hidden until 0.24 s and reach full size at 0.60
            // s.
            float cartoon = startedFromImpact ? Mathf.SmoothStep(0, 1, (elapsed - 0.24f) / 0.36f) : 1;
            DrawCartoons(elapsed, Mathf.Min(enter, leave) * cartoon);
        }

        private void SamplePose(float elapsed, float enter, float leave)
        {
            // Without a Stun state the bones are left untouched.
            if (!animator.isActiveAndEnabled || !animator.HasState(0, Animator.StringToHash("Base Layer.Stun"))) return;
            // Speed 0 stops normal playback, so the pose comes only from the explicit Update(0)
            // calls.
            animator.speed = 0;
            // Idle is sampled first so that leave can blend back to it.
            animator.Play("Idle", 0, 0); animator.Update(0);
            for (int i = 1; i < bones.Length; i++) { idlePositions[i] = bones[i].localPosition; idleRotations[i] = bones[i].localRotation; }
            animator.Play("Stun", 0, Mathf.Repeat(elapsed / LoopSeconds, 1)); animator.Update(0);
            for (int i = 1; i < bones.Length; i++)
            {
                // enter blends entry toward stun; leave then blends idle toward that result, so
                // leave 0 gives pure idle.
                var p = Vector3.Lerp(entryPositions[i], bones[i].localPosition, enter);
                var r = Quaternion.Slerp(entryRotations[i], bones[i].localRotation, enter);
                bones[i].localPosition = Vector3.Lerp(idlePositions[i], p, leave);
                bones[i].localRotation = Quaternion.Slerp(idleRotations[i], r, leave);
            }
        }

        private void DrawCartoons(float elapsed, float envelope)
        {
            // Orbit centre sits 3 size units above the head, along the actor's up.
            var center = head.position + actor.up * (3.0f * size);
            // The stars circle at 3.4 radians per second.
            float ring = elapsed * 3.4f;
            // The ring traces the stars' ellipse scaled to 0.88, so it sits just inside their
            // path.
            for (int i = 0; i <= 64; i++) orbit.SetPosition(i, center + 0.88f * (OrbitPoint(center, i * Mathf.PI * 2 / 64) - center));
            orbit.widthMultiplier = 0.035f * size * envelope;
            for (int i = 0; i < stars.Length; i++)
            {
                // Three stars spaced 120 degrees apart.
                float a = ring + i * Mathf.PI * 2 / stars.Length;
                stars[i].position = OrbitPoint(center, a);
                // Stars face the main camera, or the actor's forward when there is none.
                var camera = Camera.main ? Camera.main.transform.position - stars[i].position : actor.forward;
                stars[i].rotation = Quaternion.LookRotation(camera, actor.up) * Quaternion.Euler(0, 0, elapsed * 100 + i * 33);
                // Divided by the root's world scale because the stars are its children, giving a
                // world size of 0.43 * size * envelope.
                stars[i].localScale = Vector3.one * (0.43f * size * envelope / Mathf.Abs(root.transform.lossyScale.x));
                // The trail spans 0.55 rad behind the star, from the tail at j = 0 to the star at
                // j = 18.
                for (int j = 0; j < 19; j++) trails[i].SetPosition(j, OrbitPoint(center, a - 0.55f + 0.55f * j / 18f));
                trails[i].widthMultiplier = 0.065f * size * envelope;
            }
        }

        /// <summary>
        /// An ellipse with radii 1.9 and 1.25 size in the actor's right/forward plane.
        /// </summary>
        private Vector3 OrbitPoint(Vector3 center, float a) => center + size * (actor.right * (1.9f * Mathf.Cos(a)) + actor.forward * (1.25f * Mathf.Sin(a)));

        private Transform MeshObject(string name, Mesh mesh, Material material)
        {
            var item = new GameObject(name); item.transform.SetParent(root.transform, false);
            item.AddComponent<MeshFilter>().sharedMesh = mesh;
            Renderer renderer = item.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material; renderer.shadowCastingMode = ShadowCastingMode.Off; renderer.receiveShadows = false;
            return item.transform;
        }

        private LineRenderer Line(string name, Material material, int count, float width)
        {
            var item = new GameObject(name); item.transform.SetParent(root.transform, false);
            var line = item.AddComponent<LineRenderer>(); line.sharedMaterial = material;
            line.useWorldSpace = true; line.positionCount = count; line.widthMultiplier = width;
            line.shadowCastingMode = ShadowCastingMode.Off; line.receiveShadows = false;
            return line;
        }

        private static Mesh MakeStar()
        {
            // 22 vertices give each face a centre plus 10 rim points at z ±0.12; 120 indices hold
            // 20 face triangles and 10 side quads of two triangles each.
            var vertices = new Vector3[22]; var triangles = new int[120];
            for (int side = 0; side < 2; side++)
            {
                int c = side * 11; vertices[c] = new Vector3(0, 0, side == 0 ? .12f : -.12f);
                for (int i = 0; i < 10; i++)
                {
                    // Even rim points are tips at radius 1 and odd ones are notches at 0.46,
                    // stepping 36 degrees from the top.
                    float ang = Mathf.PI / 2 + i * Mathf.PI / 5f; float r = i % 2 == 0 ? 1 : .46f;
                    vertices[c + 1 + i] = new Vector3(r * Mathf.Cos(ang), r * Mathf.Sin(ang), vertices[c].z);
                    int t = (side * 10 + i) * 3; triangles[t] = c; triangles[t + 1] = c + 1 + i; triangles[t + 2] = c + 1 + (i + 1) % 10;
                }
            }
            for (int i = 0; i < 10; i++)
            {
                // Joins front rim vertex i+1 to back rim vertex i+12 and to the next pair, closing
                // the star's sides.
                int t = 60 + i * 6, next = (i + 1) % 10, f = i + 1, b = f + 11, fn = next + 1, bn = fn + 11;
                triangles[t] = f; triangles[t + 1] = fn; triangles[t + 2] = b; triangles[t + 3] = fn; triangles[t + 4] = bn; triangles[t + 5] = b;
            }
            var mesh = new Mesh { name = "Dizzy five point star", vertices = vertices, triangles = triangles };
            mesh.RecalculateNormals(); mesh.RecalculateBounds(); return mesh;
        }

        public void Reset()
        {
            if (root == null) return;
            impact?.Reset();
            collisionAt = double.NaN;
            collisionInstance = 0;
            Active = false; instance = 0; effectId = 0; root.SetActive(false);
        }
        public void Dispose()
        {
            Reset();
            impact?.Dispose();
            Release(root); Release(starMesh);
        }
        private static void Release(UnityEngine.Object value)
        {
            if (value == null) return;
            // Destroy while playing, DestroyImmediate in the editor.
            if (Application.isPlaying) UnityEngine.Object.Destroy(value); else UnityEngine.Object.DestroyImmediate(value);
        }
    }

    // Keeps the visible stunned body and orbit on the Mammoth encounter's actual transform.
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(100)]
    public sealed class MammothStunView : MonoBehaviour
    {
        private MammothEncounter encounter;
        private MammothStunPresentation presentation;
        public void Bind(MammothEncounter source, Animator animator)
        {
            // Rebinding disposes the old presentation so its root and mesh are released.
            presentation?.Dispose();
            encounter = source;
            presentation = new MammothStunPresentation(source.transform, animator);
        }
        private void LateUpdate()
        {
            // While simulation time is frozen, the last pose is held.
            if (!SimulationTime.Advancing) return;
            if (presentation == null || encounter == null) return;
            double now = CombatPlayers.ServerNow();
            // A disabled encounter or a missing display state counts as not awake, so Present
            // hides the effects.
            bool awake = encounter.isActiveAndEnabled && encounter.TryGetDisplay(out MammothDisplayState state)
                && state.Phase == BossPhase.Awake;
            var effect = MammothStunPresentation.FindEffect(AdvanceLink.Current.Session.MovementEffects,
                encounter.InstanceId, now);
            presentation.Present(encounter.InstanceId, awake, now, effect, encounter.ChargeImpactAt());
        }
        /// <summary>
        /// Disabling only hides the effects; destroying releases them.
        /// </summary>
        private void OnDisable() => presentation?.Reset();
        private void OnDestroy() => presentation?.Dispose();
    }
}
