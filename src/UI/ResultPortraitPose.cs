/*
 * Sets up a character Animator for the result screen and gives each seat its own pose variation.
 * Apply does a one-time reset into a grounded locomotion pose. Facing is meant to be sampled
 * repeatedly with elapsed time to produce a slow sway around a seat-dependent slant.
 */
using UnityEngine;

namespace CallaDex.UI
{
    internal static class ResultPortraitPose
    {
        internal static void Apply(Animator animator, int seat)
        {
            // Without a controller there are no states or parameters to set, so the Animator is
            // left as it was.
            if (animator.runtimeAnimatorController == null) return;

            animator.enabled = true;
            animator.applyRootMotion = false;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            // Unscaled time keeps the pose animating even when Time.timeScale is zero.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            animator.Rebind();

            // Triggers are cleared. Bools are false except "Grounded". Floats are zero except
            // "MotionSpeed", which is 1, so the locomotion blend starts from a standing, grounded
            // state.
            foreach (AnimatorControllerParameter parameter in animator.parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Trigger)
                    animator.ResetTrigger(parameter.nameHash);
                else if (parameter.type == AnimatorControllerParameterType.Bool)
                    animator.SetBool(parameter.nameHash, parameter.name == "Grounded");
                else if (parameter.type == AnimatorControllerParameterType.Float)
                    animator.SetFloat(parameter.nameHash, parameter.name == "MotionSpeed" ? 1f : 0f);
            }

            // In C#, % keeps the sign, so Abs maps negative seats into 0–3. Example: seat 6 gives
            // index 2, speed 1.02, and a start at normalized time 0.46. Seat −5 gives index 1.
            int index = Mathf.Abs(seat % 4);
            animator.speed = 0.94f + index * 0.04f;
            int locomotion = Animator.StringToHash("Base Layer.Locomotion");
            animator.Play(animator.HasState(0, locomotion) ? locomotion : 0,
                0, index * 0.23f);
            // A zero-length update applies the new state and parameters at once without advancing
            // time.
            animator.Update(0f);
        }

        internal static Quaternion Facing(int seat, float elapsed)
        {
            int index = Mathf.Abs(seat % 4);
            // Even indices turn −10°, odd indices +10°, plus a ±3° sine sway. The per-seat phase
            // offset keeps seats out of step. Example: seat 1 at elapsed 0 gives 10 + 3·sin(1.7) ≈
            // 12.97°.
            float slant = index % 2 == 0 ? -10f : 10f;
            return Quaternion.Euler(0f,
                slant + Mathf.Sin(elapsed * 0.65f + index * 1.7f) * 3f, 0f);
        }
    }
}
