/*
 * Removes an effect object either through Unity's delayed Destroy or once a deadline on
 * SimulationTime passes. Schedule stores an absolute deadline that HasExpired compares against, so
 * callers can poll expiry themselves. Update deactivates and then destroys the object only while
 * simulation time is advancing.
 */
using System;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// Fail-safe for any root whose authoritative owner has already stopped.
    /// HasExpired deliberately works without MonoBehaviour.Update.
    /// </summary>
    public sealed class GameEffectLifetime : MonoBehaviour
    {
        double expiresAt; bool scheduled;
        public bool HasExpired => scheduled && SimulationTime.timeAsDouble >= expiresAt;
        public static void DestroyAfter(GameObject effect, float seconds)
        {
            if (effect == null) return;
            if (!float.IsFinite(seconds) || seconds < 0f) throw new ArgumentOutOfRangeException(nameof(seconds));
            UnityEngine.Object.Destroy(effect, seconds);
        }
        public void Schedule(float seconds)
        {
            var now = SimulationTime.timeAsDouble;
            // The sum is checked as well, so a finite delay that would push the deadline past the
            // double range is rejected instead of stored.
            if (!float.IsFinite(seconds) || seconds < 0f || !double.IsFinite(now + seconds)) throw new ArgumentOutOfRangeException(nameof(seconds));
            expiresAt = now + seconds;
            scheduled = true;
        }
        void Update()
        {
            if (!SimulationTime.Advancing || !HasExpired) return;
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
