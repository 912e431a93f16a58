/*
 * Applies a clamped gain to each buffer, measures its RMS, and zeroes the buffer unless the gate
 * is open and Transmitting is set. Settings and readings cross between the main thread and the
 * audio thread through volatile fields; the hold counter is touched only by the audio callback.
 */
using System;
using UnityEngine;

namespace CallaDex.Voice
{
// Voice activation with hysteresis and a hold, running on Unity's audio thread.
[DisallowMultipleComponent]
public sealed class VoiceSendGate : MonoBehaviour
{
    public const float OpenThreshold = 0.020f;
    public const float CloseThreshold = 0.012f;
    public const float HoldSeconds = 0.35f;
    private const float MaxGain = 2f;

    private volatile float gain = 1f;
    public float Gain
    {
        get => gain;
        // Non-finite values reset the gain to 1; others are clamped to 0..2.
        set => gain = float.IsFinite(value) ? Mathf.Clamp(value, 0, MaxGain) : 1f;
    }
    // Written from the Unity main thread and observed in the audio thread.
    private volatile bool transmitting;
    public bool Transmitting { get => transmitting; set => transmitting = value; }
    private volatile bool open;
    public bool IsOpen => open;
    private volatile float level;
    public float Level => level;
    private volatile int sampleRate = 48000;
    private int holdRemaining;

    /// <summary>
    /// The output rate converts HoldSeconds to frames and is kept at least 1.
    /// </summary>
    private void Awake() => sampleRate = Math.Max(1, AudioSettings.outputSampleRate);

    private void OnEnable() =>
        AudioSettings.OnAudioConfigurationChanged += HandleAudioConfigurationChanged;

    private void OnDisable()
    {
        AudioSettings.OnAudioConfigurationChanged -= HandleAudioConfigurationChanged;
        open = false;
        level = 0;
    }

    private void HandleAudioConfigurationChanged(bool deviceWasChanged) =>
        sampleRate = Math.Max(1, AudioSettings.outputSampleRate);

    private void OnAudioFilterRead(float[] data, int channels)
    {
        if (data is null || data.Length == 0) return;
        var appliedGain = gain;
        double sum = 0;
        for (var i = 0; i < data.Length; ++i)
        {
            var sample = data[i] * appliedGain;
            // Boosted samples are hard-clipped to -1..1, and the RMS is taken after gain and
            // clipping.
            if (sample > 1) sample = 1; else if (sample < -1) sample = -1;
            data[i] = sample;
            sum += sample * sample;
        }
        var rms = (float)Math.Sqrt(sum / data.Length);
        level = rms;

        // The hold counts frames per channel. At 48000 Hz it is 16800 frames, so with 1024-frame
        // quiet buffers the gate closes on the 17th.
        var frames = data.Length / Math.Max(1, channels);
        var wasOpen = open;
        // Between the two thresholds, an open gate stays open and restarts its hold; a closed gate
        // stays closed.
        if (rms >= OpenThreshold || (wasOpen && rms >= CloseThreshold))
        {
            open = true;
            holdRemaining = (int)(HoldSeconds * sampleRate);
        }
        else if (wasOpen)
        {
            holdRemaining -= frames;
            if (holdRemaining <= 0) open = false;
        }

        // Level is still updated when the buffer is muted.
        if (!open || !transmitting) Array.Clear(data, 0, data.Length);
    }
}
}
