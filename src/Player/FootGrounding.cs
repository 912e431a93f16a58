using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Player
{
    // Per-clip vertical correction for the rendered model. The
    // CharacterController owns the transform; only the model's local
    // position is moved here, and restored when the component is disabled.
    [RequireComponent(typeof(CharacterController))]
    public class FootGrounding : MonoBehaviour
    {
        // Per-clip vertical correction, in metres. An empty table or an
        // unlisted clip is zero.
        [System.Serializable]
        public struct ClipOffset
        {
            public string clip;
            public float offset;
        }

        [Header("References")]
        [Tooltip("비우면 자식에서 찾는다.")]
        [SerializeField] private Animator animator;

        [Tooltip("세로로 밀 모델 루트. 비우면 Animator가 붙은 오브젝트를 쓴다.")]
        [SerializeField] private Transform visual;

        [Header("Calibration")]
        [Tooltip("클립별 세로 보정값(m). 보정 툴이 채운다.")]
        [SerializeField] private ClipOffset[] offsets = System.Array.Empty<ClipOffset>();

        [Tooltip("클립이 바뀔 때 보정값을 따라가는 시간(초). 0이면 즉시 튄다.")]
        [SerializeField, Min(0f)] private float smoothing = 0.06f;

        Vector3 baseLocalPosition;
        float currentOffset;
        float offsetVelocity;
        bool ready;
        PlayerExecutionState execution;

        void Awake()
        {
            // Optional; without it the executed check is skipped.
            execution = GetComponent<PlayerExecutionState>();
            if (animator == null) animator = GetComponentInChildren<Animator>();

            if (visual == null && animator != null)
                visual = animator.transform;
            // With no model to move, the component disables itself and ready stays false, so
            // OnDisable leaves positions alone.
            if (visual == null)
            {
                Debug.LogWarning("FootGrounding: 옮길 모델을 찾지 못했다.", this);
                enabled = false;
                return;
            }

            // Captured once; OnDisable restores exactly this local position.
            baseLocalPosition = visual.localPosition;
            ready = true;
        }

        void OnDisable()
        {
            // currentOffset and its velocity are also cleared, so re-enabling starts smoothing
            // from zero.
            if (ready && visual != null)
                visual.localPosition = baseLocalPosition;
            currentOffset = 0f;
            offsetVelocity = 0f;
        }

        void LateUpdate()
        {
            // Nothing moves while simulation time is not advancing.
            if (!SimulationTime.Advancing)
                return;
            if (!ready) return;
            // An executed player is left alone.
            if (execution != null && execution.IsExecuted) return;

            float target = ResolveTargetOffset();
            // Zero smoothing jumps straight to the target; SimulationTime.deltaTime keeps the
            // damping in step with paused simulation time.
            currentOffset = smoothing > 0f
                ? Mathf.SmoothDamp(currentOffset, target, ref offsetVelocity, smoothing, float.PositiveInfinity, SimulationTime.deltaTime)
                : target;
            visual.localPosition = baseLocalPosition + Vector3.up * currentOffset;
        }

        // The offset for whatever the Animator is actually showing right now.
        // During a crossfade BOTH clips are in the blend, so the weighted mix
        // is used — not one clip's constant.
        float ResolveTargetOffset()
        {
            if (animator == null || animator.runtimeAnimatorController == null) return 0f;

            float sum = 0f;
            float weight = 0f;

            // Layer 0 only; other layers never affect the offset.
            if (animator.IsInTransition(0))
            {
                // Current clips fade by 1 - progress and next clips gain progress, e.g. 0.25
                // through a fade weights them 0.75 and 0.25.
                float progress = animator.GetAnimatorTransitionInfo(0).normalizedTime;
                Accumulate(animator.GetCurrentAnimatorClipInfo(0), 1f - progress, ref sum, ref weight);
                Accumulate(animator.GetNextAnimatorClipInfo(0), progress, ref sum, ref weight);
            }
            else
            {
                Accumulate(animator.GetCurrentAnimatorClipInfo(0), 1f, ref sum, ref weight);
            }

            // Dividing by total weight keeps the result a weighted mean; with no weighted clip it
            // is zero.
            return weight > 0f ? sum / weight : 0f;
        }

        void Accumulate(AnimatorClipInfo[] clips, float scale, ref float sum, ref float weight)
        {
            if (clips == null || scale <= 0f) return;
            foreach (var info in clips)
            {
                // Null or zero-weight clips would add weight without a meaningful offset.
                if (info.clip == null || info.weight <= 0f) continue;
                float w = info.weight * scale;
                sum += LookupOffset(info.clip.name) * w;
                weight += w;
            }
        }

        // Empty/unlisted is zero.
        float LookupOffset(string clipName)
        {
            // Matched by clip name; with duplicate entries the first one wins.
            foreach (var entry in offsets)
                if (entry.clip == clipName) return entry.offset;
            return 0f;
        }
    }
}
