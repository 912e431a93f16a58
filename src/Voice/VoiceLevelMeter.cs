/*
 * Publishes the RMS of each audio buffer passing through this object's filter callback as Level,
 * using a volatile field so other threads can read it. Level is 0 while disabled or after an empty
 * buffer.
 */
using System;
using UnityEngine;

namespace CallaDex.Voice
{
[DisallowMultipleComponent]
public sealed class VoiceLevelMeter : MonoBehaviour
{
    private volatile float level;
    public float Level => level;

    private void OnDisable() => level = 0;

    private void OnAudioFilterRead(float[] data, int channels)
    {
        if (data is null || data.Length == 0) { level = 0; return; }
        double sum = 0;
        for (var i = 0; i < data.Length; ++i) sum += data[i] * data[i];
        level = (float)Math.Sqrt(sum / data.Length);
    }
}
}
