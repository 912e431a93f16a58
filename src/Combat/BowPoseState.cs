/*
 * Holds the timing state of one bow draw and derives charge, pull, aim weight, field of view and
 * tremor from it for any given time. Begin starts a draw, and Return ends one, recording the pull
 * and aim weight reached so they fade out afterwards. ObserveRemote and FireRemote do the same
 * from server timestamps converted to local time. Remote draws and shots are ordered by timestamp,
 * so a repeated or older event cannot undo a newer one.
 */
using System;
using UnityEngine;

namespace CallaDex.Combat
{
    public sealed class BowPoseState
    {
        float returnPull, returnAim;
        /// <summary>
        /// remoteDraw is the latest accepted remote draw time and suppressedThrough the latest fire
        /// time; draws at or before either are ignored.
        /// </summary>
        double lastFire = double.NegativeInfinity, remoteDraw, suppressedThrough;

        public bool Drawing { get; private set; }
        public double StartedAt { get; private set; }
        public bool Shot { get; private set; }
        public double ReturnedAt { get; private set; } = double.NegativeInfinity;
        public float ReleasedCharge { get; private set; }

        public float Charge(double now) => Drawing ? (float)ArrowRules.Charge(now - StartedAt) : 0;
        /// <summary>
        /// After a return the pull fades quadratically. With returnPull 1, 0.2 s later it is 1 × (1
        /// − 0.5)² = 0.25, and from 0.4 s on it is 0.
        /// </summary>
        public float Pull(double now) => Drawing ? BowPresentationRules.Ease(Charge(now)) : returnPull * BowPresentationRules.ReturnRemaining((float)(now - ReturnedAt));
        public float AimWeight(double now) => Drawing ? 1 : returnAim * BowPresentationRules.ReturnRemaining((float)(now - ReturnedAt));
        public float Fov(double now) => Drawing ? BowPresentationRules.FovMultiplier(Charge(now)) : Mathf.Lerp(1, BowPresentationRules.FullFovMultiplier, returnPull * BowPresentationRules.ReturnRemaining((float)(now - ReturnedAt), BowPresentationRules.FovReturnSeconds));
        /// <summary>
        /// For the first 1.5 s of a draw Tremor receives a negative time, which it clamps to 0, so
        /// no tremor shows until then.
        /// </summary>
        public Vector3 Tremor(double now) => Drawing ? BowPresentationRules.Tremor((float)(now - StartedAt - 1.5)) : Vector3.zero;

        public void Begin(double localAt)
        {
            Drawing = true;
            StartedAt = localAt;
            Shot = false;
        }
        public void Return(double now, bool shot)
        {
            if (!Drawing) return;
            // These values are captured before Drawing is cleared, since the getters read the
            // drawing branch.
            returnPull = Pull(now);
            returnAim = AimWeight(now);
            ReleasedCharge = Charge(now);
            Drawing = false;
            ReturnedAt = now;
            Shot = shot;
        }
        public void ObserveRemote(double drawnAt, double serverNow, double localNow)
        {
            if (drawnAt <= 0) { Return(localNow, false); return; }
            if (drawnAt <= suppressedThrough || drawnAt <= remoteDraw) return;
            remoteDraw = drawnAt;
            // The start is back-dated by the server-side age. drawnAt 10.0, serverNow 10.3 and
            // localNow 50 give StartedAt 49.7; a negative age is clamped to 0.
            Begin(localNow - Math.Max(0, serverNow - drawnAt));
        }
        public bool FireRemote(double firedAt, float charge, double serverNow, double localNow)
        {
            if (firedAt <= lastFire) return false;
            lastFire = firedAt;
            suppressedThrough = Math.Max(suppressedThrough, firedAt);
            // A stale authoritative shot cannot stop a newer observed draw.
            if (Drawing && remoteDraw > firedAt) return false;
            var age = Math.Max(0, serverNow - firedAt);
            if (Drawing) Return(localNow, true);
            else
            {
                // With no draw seen, the fade starts from the eased shot charge at full aim
                // weight.
                returnPull = BowPresentationRules.Ease(charge);
                returnAim = 1;
            }
            Drawing = false;
            Shot = true;
            ReleasedCharge = charge;
            ReturnedAt = localNow - age;
            // ReturnedAt is back-dated by the age as well, so the release fade resumes partway
            // through. The method returns true only while that age is under ReturnSeconds.
            return age < BowPresentationRules.ReturnSeconds;
        }
        public void Clear()
        {
            Drawing = Shot = false;
            StartedAt = remoteDraw = suppressedThrough = 0;
            lastFire = ReturnedAt = double.NegativeInfinity;
            returnPull = returnAim = ReleasedCharge = 0;
        }
    }
}
