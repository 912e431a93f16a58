/*
 * Loops a scripted charge on a placed Mammoth model. Evaluate maps a time into a ready, rush,
 * recovery and reset cycle, moves the object along a flat direction and hides its renderers during
 * reset. It also poses the Animator by sampling clips at a fixed normalized time with speed zero.
 * Update feeds accumulated simulation time into Evaluate, RestartPreview rewinds it to zero, and
 * Configure sets the animator and start point the cycle works from.
 */
using UnityEngine;
using CallaDex.Core;

namespace CallaDex.Stage
{
    /// <summary>실제 보스와 같은 Mammoth_AI 클립을 전방 돌진 위치에 배치해 돌진 구도를 반복 검수한다.</summary>
    public sealed class MammothChargePreview : MonoBehaviour
    {
        [SerializeField] private Vector3 direction = Vector3.forward;
        [SerializeField] private float distance = 9f;
        [SerializeField] private float readyDuration = 2f;
        [SerializeField] private float rushDuration = 2f;
        [SerializeField] private float recoveryDuration = 0.65f;
        [SerializeField] private float resetDuration = 0.15f;
        [SerializeField] private Animator animator;
        [SerializeField] private Vector3 startPosition;

        private Renderer[] renderers;
        private float elapsed;
        private static readonly int Charge = Animator.StringToHash("Charge");
        private static readonly int Idle = Animator.StringToHash("Idle");
        private static readonly int Anticipation = Animator.StringToHash("Anticipation");

        public float CycleDuration => readyDuration + rushDuration + recoveryDuration + resetDuration;
        public Vector3 StartPosition => startPosition;
        public Vector3 EndPosition => startPosition + direction * distance;
        public float Distance => distance;
        public bool IsRushing { get; private set; }
        public bool IsVisible { get; private set; }
        public float PoseTime { get; private set; }
        public float ReadyDuration => readyDuration;

        public void Configure(Animator target, Vector3 start, Vector3 forward)
        {
            animator = target;
            startPosition = start;
            // The forward is flattened onto the ground plane and normalized, so a tilted input
            // still charges horizontally; a straight-up input normalizes to the zero vector and
            // the body never moves.
            direction = Vector3.ProjectOnPlane(forward, Vector3.up).normalized;
            transform.position = startPosition;
        }

        private void OnEnable()
        {
            elapsed = 0f;
            renderers = GetComponentsInChildren<Renderer>();
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            elapsed += SimulationTime.deltaTime;
            Evaluate(elapsed);
        }

        /// <summary>준비 포즈부터 다시 볼 수 있도록 연출을 처음으로 되감는다.</summary>
        public void RestartPreview()
        {
            elapsed = 0f;
            Evaluate(0f);
        }

        public void Evaluate(float seconds)
        {
            // With the default durations the cycle is 2 + 2 + 0.65 + 0.15 = 4.8 s. chargeTime is
            // negative during the ready pose, so rush stays 0 then, and rush stays 1 after the
            // rush so the body holds at the end point.
            float clockTime = Mathf.Repeat(seconds, CycleDuration);
            float chargeTime = clockTime - readyDuration;
            float rush = Mathf.Clamp01(chargeTime / rushDuration);
            // 시작할 때 천천히 가속하고 끝에서 감속해 충돌 지점에서 몸이 멈추는 것처럼 보이게 한다.
            float eased = rush < 0.15f
                ? rush * rush / (2f * 0.15f)
                : rush < 0.88f ? rush - 0.075f : 0.865f - (1f - rush) * (1f - rush) / 0.24f;
            // The three easing pieces meet at 0.075 and 0.805 and reach 0.865 at rush 1, so
            // dividing by 0.865 ends exactly on distance; for example rush 0.5 gives 0.425 / 0.865
            // × 9 ≈ 4.42 m.
            float displacement = distance * eased / 0.865f;

            IsRushing = chargeTime >= 0f && chargeTime < rushDuration;
            // Renderers are off only in the final reset window, which hides the jump back to the
            // start when the cycle wraps.
            IsVisible = clockTime < readyDuration + rushDuration + recoveryDuration;
            transform.position = startPosition + direction * displacement;

            if (renderers == null) renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer rendererItem in renderers) rendererItem.enabled = IsVisible;

            // 돌진 중에는 이동 거리를 보폭으로 나눈 값을 포즈 시간으로 써서 발이 땅에서 미끄러지지 않게 한다.
            float stride = 0.17f * transform.lossyScale.y / 0.26f;
            bool ready = clockTime < readyDuration;
            PoseTime = ready ? clockTime : IsRushing ? displacement / stride
                : Mathf.Max(0f, chargeTime - rushDuration);

            if (animator == null) return;
            animator.applyRootMotion = false;
            animator.SetBool("Charging", IsRushing);
            animator.SetBool("Walking", false);
            // Speed zero with Play at a normalized time and Update(0) poses the model at once
            // without the Animator advancing on its own; Charge loops once per 0.5 of PoseTime and
            // Idle once per 3.
            animator.speed = 0f;
            animator.Play(ready ? Anticipation : IsRushing ? Charge : Idle, 0,
                ready ? clockTime / readyDuration : PoseTime / (IsRushing ? 0.5f : 3f));
            animator.Update(0f);
        }

        private void OnDisable()
        {
            // Hands the Animator speed and renderers back to normal when the preview is turned
            // off.
            if (animator != null) animator.speed = 1f;
            if (renderers == null) return;
            foreach (Renderer rendererItem in renderers) if (rendererItem != null) rendererItem.enabled = true;
        }
    }
}
