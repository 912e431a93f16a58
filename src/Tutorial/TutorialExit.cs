/*
 * Waits for a tutorial director to report that it has finished, then returns to the main menu by
 * requesting the main-menu game state and loading the main-menu scene. The finish handler is
 * subscribed in OnEnable, which also catches a director that finished before this component was
 * enabled. The leaving flag makes the exit start only once. The flag is cleared again on disable
 * or when the scene load fails, so a later finish can retry.
 */
using System.Collections;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Tutorial
{
    [DisallowMultipleComponent]
    public sealed class TutorialExit : MonoBehaviour
    {
        [Tooltip("끝맺음을 지켜볼 대상. 비우면 씬에서 찾는다.")]
        [SerializeField] private TutorialDirector director;
        [Tooltip("맺음 문구를 읽을 틈. 이 시간이 지나면 메인 메뉴로 넘어간다.")]
        [SerializeField, Min(0f)] private float readingSeconds = 2.5f;

        private bool leaving;

        private void Awake()
        {
            if (director == null) director = FindAnyObjectByType<TutorialDirector>();
        }

        private void OnEnable()
        {
            if (director != null) director.OnFinished += HandleFinished;
            if (director != null && director.IsFinished) HandleFinished();
        }

        private void OnDisable()
        {
            if (director != null) director.OnFinished -= HandleFinished;
            StopAllCoroutines();
            leaving = false;
        }

        private void HandleFinished()
        {
            if (leaving) return;
            leaving = true;
            StartCoroutine(LeaveRoutine());
        }

        /// <summary>
        /// The reading pause is measured in real time, so it still elapses when Time.timeScale is
        /// zero.
        /// </summary>
        private IEnumerator LeaveRoutine()
        {
            // 완주했을 때만 맺음 문구를 읽을 틈을 둔다. 건너뛰면 곧바로 돌아간다.
            if (director == null || !director.WasSkipped)
                yield return new WaitForSecondsRealtime(readingSeconds);

            var gm = GameManager.Instance;
            if (gm == null || gm.SceneFlow == null)
            {
                Debug.Log("TutorialExit: 상주 GameManager 가 없어 메인 메뉴로 돌아가지 않는다.", this);
                yield break;
            }

            // The state request is sent before the scene load, and a load that reports failure is
            // logged.
            gm.RequestState(GameStateType.MainMenu);
            if (!gm.SceneFlow.LoadScene(SceneId.MainMenu, true))
            {
                Debug.LogError("TutorialExit: 메인 메뉴로 돌아가지 못했다.", this);
                // Resetting the flag lets the next finish notification start the exit again.
                leaving = false;
            }
        }
    }
}
