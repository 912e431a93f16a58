/*
 * Replaces the chest's own renderers with an opening-chest prefab sized to their combined bounds,
 * then animates it. Initialize builds the visual once. Begin clears any pending completion and
 * plays a latch click. SetProgress shakes the body and opens the lid partway, and Complete starts
 * a 0.22-second swing open after which Update invokes the stored callback once. ResetVisual
 * restores the captured rest pose and drops the callback, and both click clips are synthesized on
 * first use and shared by every instance through static fields.
 */
using System;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Items
{
public sealed class LootChestPresentation : MonoBehaviour
{
    Transform visual;
    Transform lid;
    Vector3 position;
    Quaternion rotation;
    Quaternion lidRotation;
    Action onCompleted;
    float completionTime;
    AudioSource audioSource;
    static AudioClip latchClip;
    static AudioClip openClip;
    bool initialized;

    public void Initialize()
    {
        // The flag is set before the early returns, so a missing prefab or an empty renderer list
        // is not retried on later calls.
        if (initialized) return;
        initialized = true;
        var prefab = Resources.Load<GameObject>("Loot/OpeningChest");
        var renderers = GetComponentsInChildren<Renderer>();
        if (prefab == null || renderers.Length == 0) return;

        // Only when the chest carries an acorn reward, the first enabled renderer whose name
        // contains "Band" lends its material, which is copied onto the prefab's band and latch
        // renderers below.
        Material acornMaterial = null;
        var loot = GetComponent<LootChest>();
        if (loot != null && loot.AcornReward > 0)
            foreach (var renderer in renderers)
                if (renderer.enabled && renderer.name.Contains("Band"))
                {
                    acornMaterial = renderer.sharedMaterial;
                    break;
                }

        // The union of every original renderer's world bounds is the footprint the replacement
        // must fill.
        var bounds = renderers[0].bounds;
        foreach (var renderer in renderers) bounds.Encapsulate(renderer.bounds);
        foreach (var renderer in renderers) renderer.enabled = false;

        visual = Instantiate(prefab, transform, false).transform;
        visual.name = "OpeningChestVisual";
        if (acornMaterial != null)
            foreach (var renderer in visual.GetComponentsInChildren<Renderer>())
                if (renderer.name.Contains("Band") || renderer.name == "Latch")
                    renderer.sharedMaterial = acornMaterial;
        var scale = transform.lossyScale;
        // The visual is a child, so world size is divided by the parent's absolute scale; for
        // example bounds 2 wide under a parent scale of 0.5 give a local x of 4, and the 0.001
        // floor avoids dividing by a zero scale.
        visual.localScale = new Vector3(bounds.size.x / Mathf.Max(0.001f, Mathf.Abs(scale.x)),
            bounds.size.y / Mathf.Max(0.001f, Mathf.Abs(scale.y)),
            bounds.size.z / Mathf.Max(0.001f, Mathf.Abs(scale.z)));
        // Places the visual's origin at the bottom centre of the original bounds.
        visual.position = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
        // These rest values are captured after placement; SetProgress, Update and ResetVisual all
        // pose relative to them.
        position = visual.localPosition;
        rotation = visual.localRotation;
        // The loop variable shadows the component's own transform, and if several children are
        // named LidPivot the last one found wins.
        foreach (var transform in visual.GetComponentsInChildren<Transform>())
            if (transform.name == "LidPivot") lid = transform;
        if (lid != null) lidRotation = lid.localRotation;

        // The audio source exists only when the prefab path succeeded; Begin and Complete play
        // nothing while it is null.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.spatialBlend = 1f;
        audioSource.minDistance = 1f;
        audioSource.maxDistance = 12f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.playOnAwake = false;
        SettingsAudioSource.Bind(audioSource, AudioChannel.Sfx);
    }

    public void Begin()
    {
        // Clearing the callback stops any Update-driven opening from an earlier Complete.
        onCompleted = null;
        if (audioSource == null) return;
        if (latchClip == null) latchClip = MakeClick("ChestLatch", 0.07f, 1250f);
        audioSource.PlayOneShot(latchClip, 0.25f);
    }

    public void SetProgress(float progress)
    {
        if (visual == null) return;
        // The 27 rad/s sine drives both the vertical bob, up to 0.008 units, and the pitch wobble,
        // while a separate 31 rad/s sine rolls the body.
        var vibration = Mathf.Sin(Core.SimulationTime.time * 27f);
        visual.localPosition = position + Vector3.up * (Mathf.Abs(vibration) * 0.008f);
        visual.localRotation = rotation * Quaternion.Euler(vibration * 0.8f, 0f,
            Mathf.Sin(Core.SimulationTime.time * 31f) * 0.9f);
        // Mathf.Lerp clamps progress, so the lid rests at 1 degree at 0 and 16 degrees at 1 or
        // beyond, plus up to 2 degrees of jitter.
        if (lid != null) lid.localRotation = lidRotation * Quaternion.Euler(
            Mathf.Lerp(1f, 16f, progress) + Mathf.Abs(vibration) * 2f, 0f, 0f);
    }

    public void Complete(Action completed)
    {
        onCompleted = completed;
        completionTime = Core.SimulationTime.time;
        if (audioSource != null)
        {
            if (openClip == null) openClip = MakeClick("ChestOpen", 0.12f, 700f);
            audioSource.PlayOneShot(openClip, 0.3f);
        }
    }

    void Update()
    {
        // While simulation time is paused the opening freezes and the callback waits.
        if (!Core.SimulationTime.Advancing) return;
        if (onCompleted == null) return;
        // For example 0.11 s after Complete, normalized is 0.5, the cubic ease-out gives 0.875,
        // and the lid sits at 16 + 89 × 0.875 ≈ 93.9 degrees.
        var normalized = Mathf.Clamp01((Core.SimulationTime.time - completionTime) / 0.22f);
        if (visual != null)
        {
            visual.localPosition = position;
            visual.localRotation = rotation;
        }
        if (lid != null)
        {
            var eased = 1f - Mathf.Pow(1f - normalized, 3f);
            lid.localRotation = lidRotation * Quaternion.Euler(Mathf.Lerp(16f, 105f, eased), 0f, 0f);
        }
        if (normalized < 1f) return;
        // The field is cleared before invoking, so a callback that calls Complete again keeps its
        // new callback instead of having it erased.
        var action = onCompleted;
        onCompleted = null;
        action();
    }

    public void ResetVisual()
    {
        onCompleted = null;
        if (visual != null)
        {
            visual.localPosition = position;
            visual.localRotation = rotation;
        }
        if (lid != null) lid.localRotation = lidRotation;
    }

    // Generated click/thump samples provide audible chest feedback without
    // a replaceable sound asset becoming a requirement for the interaction.
    static AudioClip MakeClick(string name, float seconds, float frequency)
    {
        const int rate = 22050;
        // At 22050 samples per second the latch clip of 0.07 s has 1543 samples after truncation.
        var samples = new float[(int)(rate * seconds)];
        for (var index = 0; index < samples.Length; index++)
        {
            var time = index / (float)rate;
            // A fundamental plus a 35% partial at 3.13 times the frequency, decaying as e^(-60t),
            // so the amplitude falls to about 5% by 0.05 s.
            samples[index] = (Mathf.Sin(time * frequency * Mathf.PI * 2f) +
                              0.35f * Mathf.Sin(time * frequency * 3.13f * Mathf.PI * 2f)) *
                             Mathf.Exp(-time * 60f) * 0.4f;
        }
        var clip = AudioClip.Create(name, samples.Length, 1, rate, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
}
