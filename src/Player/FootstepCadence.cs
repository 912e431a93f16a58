using UnityEngine;

namespace CallaDex.Player
{
    // A foot falling once per stride, and once when the feet meet the ground.
    //
    // Deliberately plain C#: this is the whole answer to "when does a footstep
    // happen", and it takes arbitrary inputs so it can be tested without an
    // Animator, an AudioSource, or a scene. FootstepPlayer only wires it.
    public sealed class FootstepCadence
    {
        readonly float strideLength;
        readonly float idleThreshold;

        float travelled;
        bool grounded = true;
        bool wasMoving;

        public FootstepCadence(float strideLength, float idleThreshold)
        {
            this.strideLength = strideLength;
            this.idleThreshold = idleThreshold;
        }

        public float Travelled => travelled;
        public bool Grounded => grounded;

        // Returns true once when the player comes down from the air.
        public bool ConsumeLanding(bool isGrounded)
        {
            // True only on the air-to-ground edge; repeated grounded calls return false.
            bool landed = isGrounded && !grounded;
            grounded = isGrounded;
            return landed;
        }

        // Returns how many steps this stretch of travel should play. A fast
        // frame (or a very high speed) can cross more than one stride, so the
        // count is what keeps the rhythm honest.
        public int Tick(float speed, bool isGrounded, float deltaTime)
        {
            // Tick also records grounding, which can hide a landing from a later ConsumeLanding in
            // the same frame.
            grounded = isGrounded;

            if (!isGrounded)
            {
                travelled = 0f;
                wasMoving = false;
                return 0;
            }

            if (speed < idleThreshold)
            {
                // Standing at a wall must not keep walking in place.
                travelled = 0f;
                wasMoving = false;
                return 0;
            }

            // A non-positive stride would never leave the loop below, so it plays nothing.
            if (strideLength <= 0f || deltaTime <= 0f) return 0;

            if (!wasMoving)
            {
                // Stepping off is its own sound.
                wasMoving = true;
                // Distance is counted from the step-off, so the next step comes one full stride
                // later.
                travelled = 0f;
                return 1;
            }

            travelled += speed * deltaTime;

            int count = 0;
            // Remainder carries over, e.g. stride 1.9 and 4.0 travelled gives 2 steps and 0.2
            // left.
            while (travelled >= strideLength)
            {
                travelled -= strideLength;
                count++;
            }
            return count;
        }

        public void Reset()
        {
            travelled = 0f;
            // Starts grounded so the first grounded frame after a reset does not count as a
            // landing.
            grounded = true;
            wasMoving = false;
        }
    }
}
