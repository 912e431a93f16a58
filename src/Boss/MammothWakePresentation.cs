/*
 * Draws a mammoth's eye blend shapes, eyelid meshes, a breath particle burst, a 3D trumpet sound
 * and expanding air-wave rings from a phase and timestamps passed in on each call. The constructor
 * finds bones and renderers under the animator and builds a child effects object to hold the
 * rings, particles and audio. On every call, Present recomputes everything from the wake elapsed
 * time. Between calls it keeps only the mammoth id and whether the roar has fired. Reset rewinds
 * the roar when the id changes or the mammoth sleeps again. Dispose reopens the eyes, hides the
 * lids and destroys the effects object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Core.Audio;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Boss
{
    /// <summary>
    /// Mammoth end-of-sleep presentation. Server still owns the wake
    /// recovery; this class only renders visual/audio state from that authority.
    /// </summary>
    public sealed class MammothWakePresentation : IDisposable
    {
        /// <summary>
        /// Seconds of wake time at which the roar fires. Present starts sound and breath only when
        /// it first sees a wake time within 0.4 s after this.
        /// </summary>
        public const float RoarAt = 2.15f;
        /// <summary>
        /// Used as the breath particle system's duration.
        /// </summary>
        public const float RoarDuration = 4.05f;
        readonly Transform actor;
        readonly Transform tip;
        readonly Transform head;
        readonly Transform trunkBase;
        readonly GameObject root;
        readonly ParticleSystem breath;
        readonly AudioSource audio;
        readonly SkinnedMeshRenderer[] eyes;
        readonly SkinnedMeshRenderer[] lids;
        readonly Material material;
        readonly LineRenderer[] rings = new LineRenderer[3];
        readonly Dictionary<Mesh, int> eyeShapes = new Dictionary<Mesh, int>();
        /// <summary>
        /// Caches each mesh's SleepClose blend-shape index, so the name lookup runs once per mesh
        /// rather than on every Present.
        /// </summary>
        int EyeShape(Mesh mesh)
        {
            if (!eyeShapes.TryGetValue(mesh, out int shape))
                eyeShapes[mesh] = shape = mesh.GetBlendShapeIndex("SleepClose");
            return shape;
        }
        /// <summary>
        /// Id of the mammoth last presented; a different id passed to Present resets the roar.
        /// </summary>
        ulong instance;
        /// <summary>
        /// Set once a visible wake passes RoarAt, so the roar fires at most once per instance until
        /// Reset.
        /// </summary>
        bool roarPlayed;
        public int RoarCount { get; private set; }

        public MammothWakePresentation(Transform owner, Animator animator)
        {
            actor = owner;
            // With no animator, root stays null, so Present and Reset return early and Dispose
            // skips its null arrays.
            if (animator == null) return;
            tip = animator.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "TrunkTip");
            head = animator.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "Head");
            trunkBase = animator.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "Trunk.01");
            // Eye renderers are any skinned meshes carrying a SleepClose shape, while lid meshes
            // are found by name prefix instead.
            eyes = animator.GetComponentsInChildren<SkinnedMeshRenderer>()
                .Where(r => r.sharedMesh != null && r.sharedMesh.GetBlendShapeIndex("SleepClose") >= 0).ToArray();
            lids = animator.GetComponentsInChildren<SkinnedMeshRenderer>()
                .Where(r => r.name.StartsWith("SleepLid.") || r.name.StartsWith("SleepCrease.")).ToArray();
            root = new GameObject("Mammoth wake effects");
            root.transform.SetParent(owner, false);
            material = Resources.Load<Material>("Boss/MammothRoarEffect");
            for (int i = 0; i < rings.Length; i++)
            {
                var go = new GameObject("Roar air wave " + i);
                go.transform.SetParent(root.transform, false);
                var line = go.AddComponent<LineRenderer>();
                line.sharedMaterial = material;
                line.positionCount = 65;
                line.useWorldSpace = true;
                line.shadowCastingMode = ShadowCastingMode.Off;
                line.receiveShadows = false;
                line.enabled = false;
                rings[i] = line;
            }
            var breathGo = new GameObject("Cold trumpet breath");
            breathGo.transform.SetParent(root.transform, false);
            breath = breathGo.AddComponent<ParticleSystem>();
            // The new system is stopped and cleared before it is configured, so it stays idle
            // until the roar calls Play.
            breath.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            var main = breath.main;
            main.playOnAwake = false; main.loop = false; main.duration = RoarDuration;
            main.startLifetime = .75f; main.startSpeed = 3f; main.startSize = new ParticleSystem.MinMaxCurve(.16f, .45f);
            main.startColor = new Color(.86f, .95f, 1f, .32f); main.simulationSpace = ParticleSystemSimulationSpace.World; main.maxParticles = 100;
            var emission = breath.emission; emission.rateOverTime = 35;
            var shape = breath.shape; shape.shapeType = ParticleSystemShapeType.Cone; shape.angle = 18; shape.radius = .12f;
            var size = breath.sizeOverLifetime; size.enabled = true; size.size = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.Linear(0, .5f, 1, 2));
            var color = breath.colorOverLifetime; color.enabled = true;
            var grad = new Gradient(); grad.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(0, 0), new GradientAlphaKey(.6f, .15f), new GradientAlphaKey(0, 1) }); color.color = grad;
            breathGo.GetComponent<ParticleSystemRenderer>().sharedMaterial = Resources.Load<Material>("Boss/MammothBreath");
            audio = root.AddComponent<AudioSource>(); audio.playOnAwake = false; audio.spatialBlend = 1f; audio.rolloffMode = AudioRolloffMode.Linear;
            audio.minDistance = 8; audio.maxDistance = 55; audio.volume = .7f; audio.clip = Resources.Load<AudioClip>("Boss/MammothTrumpet");
            if (Application.isPlaying) SettingsAudioSource.Bind(audio, AudioChannel.Sfx).SetVolume(.7f);
        }

        /// <summary>
        /// Seconds since awakeAt plus the rule's WakeSeconds, so at now == awakeAt it returns
        /// WakeSeconds.
        /// </summary>
        public static float WakeElapsed(double now, double awakeAt) =>
            (float)(now - awakeAt + MammothRules.Current.WakeSeconds);

        public void Present(ulong id, MammothPhase phase, double now, double awakeAt, bool effectsAllowed = true, double diedAt = double.NaN)
        {
            if (root == null) return;
            // A new id always resets. An asleep phase also resets if the roar has already played,
            // which lets the next wake roar again.
            if (id != instance || phase == MammothPhase.Asleep)
            {
                if (id != instance || roarPlayed) Reset();
                instance = id;
            }
            float wake = WakeElapsed(now, awakeAt);
            // Waking eyes open over the first 0.65 s: at wake 0.325, SmoothStep gives 0.5, so the
            // weight is 50. Dead eyes close over 0.8 s from diedAt, or are shut at once when
            // diedAt is NaN. Awake gives 0.
            float sleep = phase == MammothPhase.Waking
                    ? 100 * (1 - Mathf.SmoothStep(0, 1, wake / .65f))
                    : phase == MammothPhase.Asleep ? 100
                    : phase == MammothPhase.Dead ? double.IsNaN(diedAt) ? 100 : 100 * Mathf.SmoothStep(0, 1, (float)(now - diedAt) / .8f)
                    : 0;
            foreach (var r in eyes)
            {
                r.SetBlendShapeWeight(EyeShape(r.sharedMesh), sleep);
                // Open-eye meshes show below weight 50 and lid meshes at 50 or above, so they swap
                // exactly at the halfway point. The checks avoid writing enabled when it is
                // unchanged.
                if (r.enabled != sleep < 50) r.enabled = sleep < 50;
            }
            foreach (var r in lids)
                if (r.enabled != sleep >= 50) r.enabled = sleep >= 50;
            bool visible = phase == MammothPhase.Waking && effectsAllowed;
            // Without a TrunkTip bone, effects start 5 units above the actor's origin.
            Vector3 mouth = tip != null ? tip.position : actor.position + Vector3.up * 5;
            Vector3 forward = actor.forward;
            // Forward is the head-to-trunk-base direction flattened onto the plane of the actor's
            // up. It falls back to actor.forward when that vector is near zero length.
            if (head != null && trunkBase != null)
            {
                Vector3 local = Vector3.ProjectOnPlane(trunkBase.position - head.position, actor.up);
                if (local.sqrMagnitude > 1e-6f) forward = local.normalized;
            }
            // localA and localB span the plane perpendicular to forward, where the rings are
            // drawn.
            Vector3 localA = Vector3.Cross(actor.up, forward).normalized;
            Vector3 localB = Vector3.Cross(forward, localA).normalized;
            breath.transform.SetPositionAndRotation(mouth, Quaternion.LookRotation(forward));
            // Once the wake is visible and past RoarAt, the roar is marked done. Sound, breath and
            // RoarCount happen only within 0.4 s of RoarAt, so a first call at wake 3.0 stays
            // silent. Playback is further limited to play mode.
            if (visible && !roarPlayed && wake >= RoarAt) { roarPlayed = true;
                if (wake < RoarAt + .4f) { RoarCount++;
                    if (Application.isPlaying) { breath.Play(); if (audio.clip != null) audio.Play(); }
                } }
            // Outside Waking, or when effects are disallowed, sound stops and breath stops
            // emitting, leaving live particles to fade.
            if (!visible) { if (audio.isPlaying) audio.Stop(); breath.Stop(true, ParticleSystemStopBehavior.StopEmitting); }
            for (int i = 0; i < rings.Length; i++)
            {
                // Ring i restarts every 1.2 s (3 rings × 0.4 s), offset by 0.4·i, and no wave
                // starts at or after 3.3 s past RoarAt. Ring 0 starts at 0, 1.2 and 2.4; ring 1 at
                // 0.4, 1.6 and 2.8; ring 2 at 0.8, 2.0 and 3.2. Each wave lives 0.95 s.
                float sequence = wake - RoarAt - i * .4f;
                float cycleIndex = Mathf.Floor(sequence / (rings.Length * .4f));
                float cycle = i * .4f + cycleIndex * rings.Length * .4f;
                float age = wake - RoarAt - cycle;
                LineRenderer line = rings[i];
                line.enabled = visible && sequence >= 0 && cycle < 3.3f && age >= 0 && age < .95f;
                if (!line.enabled) continue;
                // Example: ring 1 at wake RoarAt+2.0 has sequence 1.6, cycle 1.6 and age 0.4. That
                // gives an amount of about 0.42, a radius of about 1.13 and a centre 1.2 units
                // ahead of the mouth; alpha and width shrink as amount grows.
                float amount = age / .95f;
                float radius = .25f + 2.1f * amount;
                Color color = new Color(.78f, .91f, 1, .55f * (1 - amount));
                line.startColor = line.endColor = color;
                line.widthMultiplier = .065f * (1 - .6f * amount);
                Vector3 centre = mouth + forward * (age * 3f);
                // Points 0 and 64 coincide at angles 0 and 2π, closing the circle within the 65
                // positions set in the constructor.
                for (int p = 0; p <= 64; p++)
                {
                    float angle = p * Mathf.PI * 2 / 64;
                    line.SetPosition(p, centre + radius * (localA * Mathf.Cos(angle) + localB * Mathf.Sin(angle)));
                }
            }
        }

        /// <summary>
        /// Clears roar state even when there are no effects objects, then silences audio, clears
        /// breath particles and hides rings.
        /// </summary>
        public void Reset()
        {
            roarPlayed = false; RoarCount = 0;
            if (root == null) return;
            audio.Stop(); breath.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            foreach (var r in rings) r.enabled = false;
        }

        public void Dispose()
        {
            // Eyes are put back open and lids hidden before the effects object is destroyed.
            // DestroyImmediate is used outside play mode, where Destroy is not allowed.
            if (eyes != null) foreach (var r in eyes) if (r != null) { r.SetBlendShapeWeight(EyeShape(r.sharedMesh), 0); if (!r.enabled) r.enabled = true; }
            if (lids != null) foreach (var r in lids) if (r != null) r.enabled = false;
            if (root != null) { if (Application.isPlaying) UnityEngine.Object.Destroy(root); else UnityEngine.Object.DestroyImmediate(root); }
        }
    }

}
