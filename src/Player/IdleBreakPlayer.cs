using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 모닥불 앞에 앉아 있는 동안 가끔 자세를 바꾼다. 둘러보기, 기대기, 손 녹이기.
    ///
    /// <para>앉기 루프는 한 장짜리 동작이라 오래 켜 두면 마네킹처럼 보인다. 무작위 간격마다
    /// 트리거 하나를 골라 건다.</para>
    ///
    /// <para>시뮬레이션이 멈춘 동안은 남은 시간도 줄지 않는다.</para>
    /// </summary>
    [DisallowMultipleComponent]
    public class IdleBreakPlayer : MonoBehaviour
    {
        [Tooltip("컨트롤러에 만들어 둔 트리거 이름들. 이 중 하나를 무작위로 고른다.")]
        [SerializeField]
        private string[] triggers =
        {
            "LookAround",
            "LeanBack",
            "WarmHands"
        };

        [Tooltip("동작 사이 간격의 최소·최대(초). 규칙적이면 기계처럼 보인다.")]
        [SerializeField]
        private Vector2 interval = new Vector2(3.5f, 8f);

        [Tooltip("씬이 시작하자마자 움직이면 부자연스럽다. 첫 동작까지 더 기다린다.")]
        [SerializeField, Min(0f)]
        private float startupDelay = 1.5f;

        [Tooltip("앉기 루프의 시작 위상을 흩는 범위(초). 루프 길이와 같게 두면 된다.")]
        [SerializeField, Min(0f)]
        private float loopStagger = 6f;

        [SerializeField]
        private Animator animator;

        private float nextBreak;
        private int lastIndex = -1;

        private void Reset()
        {
            animator = GetComponentInChildren<Animator>();
        }

        void OnEnable()
        {
            if (animator == null)
                animator = GetComponentInChildren<Animator>();

            // The first break waits for the startup delay plus a full random interval.
            nextBreak = startupDelay + Random.Range(interval.x, interval.y);

            // 씬이 열리자마자 모든 인스턴스가 같은 지점에서 켜진다. 루프 시점을 흩지 않으면
            // 방 안의 인원이 같은 동작으로 돌아가 오히려 눈에 띈다.
            if (animator != null && animator.runtimeAnimatorController != null)
                animator.Update(Random.Range(0f, loopStagger));
        }

        void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (animator == null || triggers == null || triggers.Length == 0) return;
            if (animator.runtimeAnimatorController == null) return;

            // Simulation delta, so a pause also stops the countdown.
            nextBreak -= SimulationTime.deltaTime;
            if (nextBreak > 0f) return;

            // Random.Range over floats includes both ends. interval.x should not exceed
            // interval.y.
            nextBreak = Random.Range(interval.x, interval.y);
            animator.SetTrigger(PickTrigger());
        }

        // 직전 값을 피한다. 드물게 나오는 운이 아니라, 같은 동작이 이어지면 반복으로 보인다.
        private string PickTrigger()
        {
            if (triggers.Length == 1)
                return triggers[0];

            // Four tries at most. The fallback below may repeat the last trigger or pick an empty
            // name.
            for (int i = 0; i < 4; i++)
            {
                int pick = Random.Range(0, triggers.Length);
                if (pick == lastIndex) continue;
                if (string.IsNullOrEmpty(triggers[pick])) continue;

                lastIndex = pick;
                return triggers[pick];
            }

            return triggers[Random.Range(0, triggers.Length)];
        }
    }
}
