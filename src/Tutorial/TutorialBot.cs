/*
 * Keeps a tutorial dummy hidden until a step calls Appear or AppearAlive. Appearing places it,
 * switches its body on, gives its execution state a seat number and poses its animators standing.
 * Fall downs it once through the shared PlayerExecutionState. IsDown and IsRevived then report
 * whether it is down or has come back after being downed. The hasAppeared and wasDowned flags make
 * Appear, AppearAlive and Fall return early after their first effective call.
 */
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Tutorial
{
    /// 왕실 연무장의 허수아비. 규칙은 튜토리얼이 쥐고, 기절·소생 규칙은 본
    /// 게임과 같은 한 덩이를 쓴다.
    ///
    /// 처음부터 화면에 있지는 않다. 실물은 꺼 둔 채 시작하고, 소생 단계에
    /// 이르러서야 비로소 등장한다.
    [DisallowMultipleComponent]
    public class TutorialBot : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("켜고 끌 봇 실물. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private GameObject body;

        [Tooltip("쓰러뜨릴 대상. 비우면 실물에서 찾는다.")]
        [SerializeField] private PlayerExecutionState execution;

        [Header("Rules")]
        [Tooltip("봇에게 줄 좌석 번호. 실제 플레이어 좌석(1~4)과 겹치지 않는 값을 쓴다.")]
        [SerializeField] private int playerId = 99;

        [Tooltip("시작할 때 실물을 꺼 둔다. 소생 단계에 이르러서야 등장시킨다.")]
        [SerializeField] private bool hiddenAtStart = true;

        /// <summary>
        /// Set once by AppearAlive and never cleared, so the bot cannot be placed or shown a second
        /// time.
        /// </summary>
        private bool hasAppeared;
        /// <summary>
        /// Set once by Fall; it separates a bot that was never downed from one that was downed and
        /// later revived.
        /// </summary>
        private bool wasDowned;

        public bool IsDown => execution != null && execution.IsExecuted;

        /// <summary>
        /// Needs all three facts: a bot that has appeared but not yet fallen also reads not
        /// executed, and without wasDowned it would count as revived before Fall.
        /// </summary>
        public bool IsRevived =>
            hasAppeared && wasDowned && execution != null && !execution.IsExecuted;

        public int PlayerId => playerId;

        public Vector3 Position => Body.transform.position;

        public PlayerCorpse Corpse => Body.GetComponentInChildren<PlayerCorpse>(includeInactive: true);

        /// <summary>
        /// Falls back to this object when body is left empty; Position, Corpse, hiding and showing
        /// all go through it.
        /// </summary>
        private GameObject Body => body != null ? body : gameObject;

        private void Awake()
        {
            if (execution == null)
            {
                execution = Body.GetComponentInChildren<PlayerExecutionState>(includeInactive: true);
            }

            if (execution == null)
            {
                Debug.LogWarning(
                    "TutorialBot: PlayerExecutionState 를 찾지 못해 쓰러뜨릴 수 없다.", this);
            }

            if (hiddenAtStart)
            {
                // Disabled before any tutorial step runs; AppearAlive switches it back on.
                Body.SetActive(false);
            }
        }

        /// 제자리에 등장시키고 곧바로 쓰러뜨린다.
        public void Appear()
        {
            if (hasAppeared)
            {
                return;
            }

            // Uses the bot's own spot with yaw 0; the hasAppeared guard above keeps a second
            // Appear from downing it again.
            AppearAlive(transform.position, 0f);
            Fall();
        }

        /// 주어진 자리에 산 채로 나타난다.
        public void AppearAlive(Vector3 groundPosition, float yaw = 0f)
        {
            if (hasAppeared)
            {
                return;
            }

            // Moves this component's transform, which carries Body only when Body is this object
            // or one of its children.
            transform.SetPositionAndRotation(groundPosition, Quaternion.Euler(0f, yaw, 0f));
            hasAppeared = true;
            // Activated before StandStill, because GetComponentsInChildren without includeInactive
            // skips animators on inactive objects.
            Body.SetActive(true);

            if (execution != null)
            {
                execution.AssignPlayerId(playerId);
            }

            StandStill();
        }

        /// 모델이 기본 자세(T-pose)로 굳지 않게 Animator 를 멈춰 선 상태로 맞춘다.
        /// 튜토리얼 봇은 오브젝트가 아니라 사람처럼 보여야 한다.
        private void StandStill()
        {
            foreach (Animator animator in Body.GetComponentsInChildren<Animator>())
            {
                // An animator without a controller has no parameters or states to set, so it is
                // skipped.
                if (animator.runtimeAnimatorController == null)
                {
                    continue;
                }

                foreach (AnimatorControllerParameter parameter in animator.parameters)
                {
                    // Only parameters the controller actually has are set, so a controller lacking
                    // some of these names gets no missing-parameter warning.
                    if (parameter.name == "Speed")
                    {
                        animator.SetFloat(parameter.nameHash, 0f);
                    }
                    else if (parameter.name == "Grounded")
                    {
                        animator.SetBool(parameter.nameHash, true);
                    }
                    else if (parameter.name == "MotionSpeed")
                    {
                        animator.SetFloat(parameter.nameHash, 1f);
                    }
                    else if (parameter.name == "Twerk")
                    {
                        animator.SetBool(parameter.nameHash, false);
                    }
                }

                int locomotion = Animator.StringToHash("Base Layer.Locomotion");
                // Restarts locomotion at time 0 and forces Update(0) so the standing pose shows
                // this frame instead of on the next animator tick; HasState skips controllers with
                // no such state on layer 0.
                if (animator.isActiveAndEnabled && animator.HasState(0, locomotion))
                {
                    animator.Play(locomotion, 0, 0f);
                    animator.Update(0f);
                }
            }
        }

        public void Fall()
        {
            if (!hasAppeared || execution == null || wasDowned)
            {
                return;
            }

            // wasDowned 는 Execute 호출 "전"에 올려 둔다.
            wasDowned = true;
            // With the flag already up, a Fall reached again while Execute runs stops at the
            // guard, and the bot still counts as downed if Execute throws.
            execution.Execute();
        }
    }
}
