/*
 * Instantiates and activates the shared runtime prefab once per play execution, but only in a
 * start scene whose configured origin matches the launch origin. Awake runs very early because of
 * the execution order attribute, and the AfterSceneLoad hook calls the same start routine again. A
 * stored execution id keeps those two calls from creating two runtimes. Afterwards, Update watches
 * the owned runtime's GameManager for an initialization error and destroys the runtime when one
 * appears, while OnGUI draws any recorded error.
 */
using System;
using CallaDex.UI;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// 출처별 첫 씬에서 각각의 공통 런타임 에셋을 1회만 인스턴스화한다.
    /// </summary>
    [DefaultExecutionOrder(-32000)]
    public sealed class RuntimeEntryPoint : MonoBehaviour
    {
        [SerializeField] private RuntimeComposition runtimePrefab;
        [SerializeField] private RuntimeLaunchOrigin origin;

        /// <summary>
        /// Starts as Guid.Empty. A session's ExecutionId can never be empty, so the first call in
        /// each execution always gets past the guard.
        /// </summary>
        private Guid startedExecution;
        private RuntimeComposition ownedComposition;
        public string Error { get; private set; }

        private void Awake() => StartForCurrentExecution();

        /// <summary>씬 재로딩 없이 Play가 시작돼도 씬 로드 후 진입점을 시작한다.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void EnsureEntryWithoutSceneReload()
        {
            foreach (var entry in FindObjectsByType<RuntimeEntryPoint>(
                FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                entry.StartForCurrentExecution();
        }

        private void StartForCurrentExecution()
        {
            if (!Application.isPlaying)
                return;
            RuntimeLaunchSession session = RuntimeLaunch.Current;
            // Awake and the AfterSceneLoad hook both reach this point, and the second call in the
            // same execution returns here.
            if (startedExecution == session.ExecutionId)
                return;
            startedExecution = session.ExecutionId;
            Error = null;
            if (session.Origin != origin)
            {
                Error = "시작 씬과 실행 출처가 다릅니다. Play를 종료하고 개발자 실행 메뉴로 다시 시작해 주세요.";
                Debug.LogError(Error, this);
                return;
            }
            // 공통 DontDestroyOnLoad는 DeveloperLaunch 뒤 WaitingRoom 진입도 같은
            // 런타임 인스턴스를 이어받게 한다. 단, 출처별 시작 씬은 각각 검증한다.
            if (RuntimeComposition.Active != null)
                return;
            // The prefab must be inactive so the instance stays dormant until Activate has
            // validated it.
            if (runtimePrefab == null || runtimePrefab.gameObject.activeSelf)
            {
                Error = "비활성 공통 런타임 프리팹이 연결되지 않았습니다.";
                Debug.LogError(Error, this);
                return;
            }

            var instance = Instantiate(runtimePrefab);
            if (!instance.Activate())
            {
                // On failure, Activate has already logged and recorded its own error. This copies
                // it when it is available.
                Error = instance != null ? instance.Error : "공통 런타임 초기화 실패";
                return;
            }
            ownedComposition = instance;
        }

        private void Update()
        {
            // Only a runtime this entry point created is watched. A runtime inherited from an
            // earlier scene is left alone.
            if (ownedComposition == null
                || string.IsNullOrEmpty(ownedComposition.Manager.InitializationError))
                return;
            // Destroying the runtime clears ownedComposition, so this teardown happens once and
            // the error stays visible through OnGUI.
            Error = ownedComposition.Manager.InitializationError;
            SceneLoadingOverlay.Instance?.HideImmediate();
            Destroy(ownedComposition.gameObject);
            ownedComposition = null;
        }

        private void OnGUI()
        {
            if (!string.IsNullOrEmpty(Error))
                GUI.Box(new Rect(20, 20,
                    Math.Max(400, Screen.width - 40), 100), Error);
        }
    }
}
