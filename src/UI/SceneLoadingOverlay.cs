/*
 * Covers scene loads with a panel whose road segments fill with progress while an animated
 * character stands on the furthest filled segment, then fades the panel out. It listens to the
 * scene-flow manager, found lazily through GameManager, and moves through Hidden, Loading, then
 * Completing or Failed, and back to Hidden. Event handlers only set the target progress and the
 * phase. The per-frame AdvanceAnimation decides what is drawn, capping the shown progress by
 * elapsed time and by the wait limit. For the Endless scene, a finished load is held at the wait
 * limit until the journey stops loading, which Update polls.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

namespace CallaDex.UI
{
    /// <summary>
    /// 행차 길 진행률 로딩 오버레이.
    ///
    /// 씬이 로드되는 동안 길 조각을 진행률만큼 채우고, 토끼 캐릭터가 가장 앞에 채워진 조각
    /// 위를 걷는다. 표시 진행률은 실제 진행률을 바로 따라가지 않고 부드럽게 보간하며,
    /// 최소 애니메이션 시간보다 빨리 차지 않는다.
    ///
    /// 로드가 끝나면 길을 끝까지 채우고 잠깐 머문 뒤 페이드 아웃한다. 실패하면 실패 문구를
    /// 잠시 보여 준 뒤 같은 방식으로 사라진다.
    /// </summary>
    public sealed class SceneLoadingOverlay : MonoBehaviour
    {
        /// <summary>
        /// Only Loading accepts scene-flow events (see IsFollowing). Completing and Failed end in a
        /// fade, after which HideImmediate returns to Hidden.
        /// </summary>
        private enum Phase
        {
            Hidden,
            Loading,
            Completing,
            Failed
        }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy only by the same instance, so a later overlay
        /// takes over the reference.
        /// </summary>
        public static SceneLoadingOverlay Instance { get; private set; }

        /// <summary>실패 문구를 이만큼 보여 준 뒤 사라진다 — 실패한 채로 화면을 계속 가리지 않게 한다.</summary>
        private const float FailureHoldSeconds = 1.5f;

        [SerializeField] private string defaultMessage = "길을 준비하는 중...";
        [SerializeField] private string mainMenuMessage = "시작 화면으로 돌아가는 중...";
        [SerializeField] private string gameplayMessage = "행차를 시작하는 중...";
        [SerializeField] private string stageClearMessage = "스테이지 클리어! 정비 공간으로 이동하는 중...";
        [SerializeField, FormerlySerializedAs("stage2Message")]
        private string nextStageMessage = "다음 길을 준비하는 중...";
        [SerializeField, FormerlySerializedAs("stage3Message")]
        private string finalStageMessage = "마지막 길을 준비하는 중...";
        [SerializeField] private string runClearMessage = "행차 완주! 결과를 정리하는 중...";
        [SerializeField] private string waitingRoomMessage = "행차 준비 공간으로 이동하는 중...";
        [SerializeField] private string loadFailureMessage = "길을 준비하지 못했습니다. 다시 시도해 주세요.";
        [SerializeField] private string networkWaitingMessage = "다른 플레이어와 준비 상태를 맞추는 중...";

        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TMP_Text statusText;
        [Tooltip("길을 까는 토끼가 설 자리. 프레임이 없으면 숨긴다.")]
        [SerializeField] private Image roadLayerCharacter;
        [Tooltip("토끼 걷기 스프라이트를 순서대로 넣는다. 아트가 들어오면 여기만 채우면 된다.")]
        [SerializeField] private Sprite[] roadLayerFrames;
        [SerializeField] private RectTransform[] roadSegments;
        [SerializeField] private float characterFrameRate = 18f;
        /// <summary>중심을 타일보다 이만큼 옆에 둔다.</summary>
        [SerializeField] private float characterTileOffset = 35f;
        [SerializeField] private float progressSmoothingDuration = 0.2f;
        [SerializeField] private float minimumAnimationDuration = 1.5f;
        /// <summary>
        /// Cap on the road while waiting for other players or for Endless map preparation. With
        /// 0.85, the road stops at 85% until completion.
        /// </summary>
        [SerializeField] private float waitingProgressLimit = 0.85f;
        [SerializeField] private float completionDuration = 0.45f;
        [SerializeField] private float minimumVisibleDuration = 0.65f;
        [SerializeField] private float completedHoldDuration = 0.3f;

        private Phase phase;
        /// <summary>
        /// Null means events for any scene are followed until a load start names one.
        /// </summary>
        private SceneId? trackedScene;
        private bool waitingForNetwork;
        private float targetProgress;
        private float shownProgress;
        private float visibleSeconds;
        private float phaseSeconds;
        private float fadeSeconds;
        private float characterSeconds;
        /// <summary>
        /// Captured once, so each frame scales from the original size instead of compounding.
        /// </summary>
        private Vector3[] baseSegmentScales;
        private Vector2 characterBasePosition;
        private SceneFlowManager boundFlow;
        private JourneyLoadingPresentation presentation;

        public bool IsVisible => phase != Phase.Hidden;

        private void Awake()
        {
            Instance = this;
            // The overlay starts visible, so the first scene is covered even before a flow manager
            // is bound.
            Show(defaultMessage);
        }

        private void Update()
        {
            // Binding is retried every frame until GameManager provides a flow manager.
            if (boundFlow == null)
                BindSceneFlow(GameManager.Instance != null ? GameManager.Instance.SceneFlow : null);

            // 무한 행차 구간은 씬 로드가 끝나도 맵 준비가 끝날 때까지 기다렸다가
            // 준비가 끝나는 순간 완료 단계로 넘어간다.
            if (trackedScene == SceneId.Endless && phase == Phase.Loading && waitingForNetwork &&
                !AdvanceLink.Session.Journey.Loading)
            {
                // Calling this again after journey loading ends moves the overlay straight to
                // Completing.
                HandleSceneLoaded(SceneId.Endless);
            }

            // Unscaled time keeps the animation and the fade running while game time is paused or
            // slowed.
            AdvanceAnimation(Time.unscaledDeltaTime);
        }

        private void OnDestroy()
        {
            BindSceneFlow(null);
            if (Instance == this) Instance = null;
        }

        public void Show(string message)
        {
            // Created once and reused. Begin restarts it on each Show.
            presentation ??= JourneyLoadingPresentation.Create(canvasGroup, statusText);
            presentation?.Begin();
            // Must come before ApplyRoadProgress, which reads the length of the cached scale
            // array.
            EnsureGeometryCached();
            phase = Phase.Loading;
            // Show clears the tracked scene, and HandleSceneLoadStarted names it afterwards, so
            // that order matters.
            trackedScene = null;
            waitingForNetwork = false;
            targetProgress = 0f;
            shownProgress = 0f;
            visibleSeconds = 0f;
            phaseSeconds = 0f;
            fadeSeconds = 0f;

            SetMessage(message);
            ApplyRoadProgress(0f);
            ResetCharacter();
            SetVisible(true);
        }

        public void HideImmediate()
        {
            // Only the phase, tracking and canvas are cleared. Progress values stay until the next
            // Show.
            phase = Phase.Hidden;
            trackedScene = null;
            SetVisible(false);
        }

        public string GetTransitionMessage(SceneId sceneId)
        {
            // Challenge is checked first and wins even during an endless journey.
            if (sceneId == SceneId.Challenge) return "도전 모드를 불러오는 중...";

            EndlessJourneyState journey = AdvanceLink.Session.Journey;
            if (journey.IsEndless)
            {
                if (sceneId == SceneId.Endless)
                    return $"무한 행차 · {journey.Segment}구간을 불러오는 중...";
                if (sceneId == SceneId.Maintenance)
                    return journey.Recovery.Length > 0
                        ? "맵 준비가 끝나지 않아 정비소로 복귀하는 중..."
                        : $"{journey.Segment}구간 통과! 정비소로 이동하는 중...";
                if (sceneId == SceneId.Result) return $"무한 행차 종료 · {journey.Segment}구간 기록을 정리하는 중...";
            }

            switch (sceneId)
            {
                case SceneId.MainMenu:
                    return mainMenuMessage;
                case SceneId.WaitingRoom:
                    return waitingRoomMessage;
                case SceneId.Maintenance:
                    return stageClearMessage;
                case SceneId.Result:
                    return runClearMessage;
                case SceneId.Demo:
                    return gameplayMessage;
            }

            // Stage scenes are matched against the active list. Gameplay or the first stage gets
            // the gameplay text, the last stage the final text, any other registered stage the
            // next-stage text, and an unknown scene the default. With a single stage, the
            // first-stage check wins.
            StageDefinitionRegistry registry = StageDefinitionRegistry.LoadDefault();
            IReadOnlyList<StageDefinition> stages = registry.ActiveStages;
            if (stages.Count == 0) return defaultMessage;
            if (sceneId == SceneId.Gameplay || sceneId == stages[0].SceneId) return gameplayMessage;
            if (sceneId == stages[stages.Count - 1].SceneId) return finalStageMessage;
            return registry.TryGetStage(sceneId, out _) ? nextStageMessage : defaultMessage;
        }

        private void BindSceneFlow(SceneFlowManager flow)
        {
            // Rebinding the same manager does nothing, which keeps the retry in Update from
            // stacking handlers.
            if (ReferenceEquals(flow, boundFlow)) return;

            if (boundFlow != null)
            {
                boundFlow.OnSceneLoadStarted -= HandleSceneLoadStarted;
                boundFlow.OnSceneLoadProgressChanged -= HandleSceneLoadProgressChanged;
                boundFlow.OnSceneLoadWaitingForNetwork -= HandleSceneLoadWaitingForNetwork;
                boundFlow.OnSceneLoaded -= HandleSceneLoaded;
                boundFlow.OnSceneLoadFailed -= HandleSceneLoadFailed;
            }

            boundFlow = flow;
            if (boundFlow == null) return;

            boundFlow.OnSceneLoadStarted += HandleSceneLoadStarted;
            boundFlow.OnSceneLoadProgressChanged += HandleSceneLoadProgressChanged;
            boundFlow.OnSceneLoadWaitingForNetwork += HandleSceneLoadWaitingForNetwork;
            boundFlow.OnSceneLoaded += HandleSceneLoaded;
            boundFlow.OnSceneLoadFailed += HandleSceneLoadFailed;

            // If the scene finished loading before binding, no load event will come, so it is
            // treated as loaded to let the startup overlay complete and fade.
            if (!trackedScene.HasValue && boundFlow.CurrentAdditiveScene.HasValue && !boundFlow.IsTransitioning)
                HandleSceneLoaded(boundFlow.CurrentAdditiveScene.Value);
        }

        private void HandleSceneLoadStarted(SceneId sceneId)
        {
            Show(GetTransitionMessage(sceneId));
            trackedScene = sceneId;
        }

        private void HandleSceneLoadProgressChanged(SceneId sceneId, float progress)
        {
            if (!IsFollowing(sceneId)) return;
            trackedScene = sceneId;
            // Only the target changes here. The drawn value follows it in AdvanceAnimation.
            targetProgress = Mathf.Clamp01(progress);
        }

        private void HandleSceneLoadWaitingForNetwork(SceneId sceneId)
        {
            if (!IsFollowing(sceneId)) return;
            trackedScene = sceneId;
            waitingForNetwork = true;
            SetMessage(networkWaitingMessage);
        }

        private void HandleSceneLoaded(SceneId sceneId)
        {
            if (!IsFollowing(sceneId)) return;

            // Endless waits for map preparation. The overlay switches to the waiting message and
            // holds at the wait limit, and Update calls this method again once Journey.Loading
            // turns false.
            if (sceneId == SceneId.Endless && AdvanceLink.Session.Journey.Loading)
            {
                HandleSceneLoadWaitingForNetwork(sceneId);
                targetProgress = waitingProgressLimit;
                return;
            }

            EnterPhase(Phase.Completing);
            targetProgress = 1f;
        }

        private void HandleSceneLoadFailed(SceneId sceneId, string _)
        {
            if (!IsFollowing(sceneId)) return;
            EnterPhase(Phase.Failed);
            SetMessage(sceneId == SceneId.Endless
                ? "맵을 불러오지 못했습니다. 패배가 아닙니다. 복귀를 기다려 주세요."
                : loadFailureMessage);
            // The presentation gets the current shown progress, so the bar stays where it was when
            // the load failed.
            presentation?.Progress(shownProgress, false, true);
        }

        private bool IsFollowing(SceneId sceneId)
        {
            // Events are ignored once Completing or Failed starts, and events for other scenes are
            // ignored once a scene is tracked.
            return phase == Phase.Loading && (!trackedScene.HasValue || trackedScene.Value == sceneId);
        }

        private void EnterPhase(Phase next)
        {
            phase = next;
            // Resetting both timers gives each phase its own hold and fade timing.
            phaseSeconds = 0f;
            fadeSeconds = 0f;
        }

        private void AdvanceAnimation(float deltaTime)
        {
            if (phase == Phase.Hidden) return;

            if (phase == Phase.Loading)
                presentation?.Advance(deltaTime);

            visibleSeconds += deltaTime;
            phaseSeconds += deltaTime;

            // With minimumAnimationDuration 1.5, after 0.3 visible seconds the limit is at most
            // 0.2, even if the load already reported 1. Completing aims for 1 but keeps this time
            // cap. Failed skips both caps and heads for the last target.
            float limit = phase == Phase.Completing ? 1f : targetProgress;
            if (phase != Phase.Failed)
            {
                limit = Mathf.Min(limit, visibleSeconds / Mathf.Max(minimumAnimationDuration, 0.01f));
                if (phase == Phase.Loading && waitingForNetwork)
                    limit = Mathf.Min(limit, waitingProgressLimit);
            }

            // Moves at most deltaTime / progressSmoothingDuration per frame, so with 0.2 an
            // empty-to-full sweep takes at least 0.2 seconds. It also moves back down if the limit
            // drops.
            shownProgress = Mathf.MoveTowards(shownProgress, limit,
                deltaTime / Mathf.Max(progressSmoothingDuration, 0.01f));
            ApplyRoadProgress(shownProgress);
            UpdateCharacterAnimation(deltaTime);

            bool readyToFade;
            switch (phase)
            {
                case Phase.Completing:
                    // 길이 다 찬 뒤 잠깐 머물고, 최소 표시 시간을 채운 뒤에야 사라진다.
                    readyToFade = shownProgress >= 1f &&
                                  phaseSeconds >= completedHoldDuration &&
                                  visibleSeconds >= minimumVisibleDuration;
                    break;
                case Phase.Failed:
                    // A failure fades after its hold time, whatever the progress.
                    readyToFade = phaseSeconds >= FailureHoldSeconds;
                    break;
                default:
                    readyToFade = false;
                    break;
            }

            if (!readyToFade) return;

            // Fade time grows only on frames where fading is allowed. With 0.45 seconds, alpha is
            // 0.5 after 0.225 seconds.
            fadeSeconds += deltaTime;
            float duration = Mathf.Max(completionDuration, 0.01f);
            if (fadeSeconds >= duration)
            {
                // HideImmediate sets alpha to 0 and stops blocking raycasts, which ends the fade.
                HideImmediate();
                return;
            }

            if (canvasGroup != null) canvasGroup.alpha = 1f - (fadeSeconds / duration);
        }

        private void SetVisible(bool visible)
        {
            if (canvasGroup == null) return;
            canvasGroup.alpha = visible ? 1f : 0f;
            // Blocking raycasts while visible keeps clicks from reaching the scene underneath.
            canvasGroup.blocksRaycasts = visible;
            canvasGroup.interactable = visible;
        }

        private void SetMessage(string message)
        {
            if (statusText != null) statusText.text = message;
        }

        private void EnsureGeometryCached()
        {
            if (baseSegmentScales != null) return;

            int segmentCount = roadSegments != null ? roadSegments.Length : 0;
            baseSegmentScales = new Vector3[segmentCount];
            for (int i = 0; i < segmentCount; i++)
                baseSegmentScales[i] = roadSegments[i] != null ? roadSegments[i].localScale : Vector3.one;
            if (roadLayerCharacter != null)
                characterBasePosition = roadLayerCharacter.rectTransform.anchoredPosition;
        }

        private void ApplyRoadProgress(float progress)
        {
            presentation?.Progress(progress, phase == Phase.Completing, phase == Phase.Failed);
            int segmentCount = baseSegmentScales.Length;
            for (int i = 0; i < segmentCount; i++)
            {
                RectTransform segment = roadSegments[i];
                if (segment == null) continue;

                Vector3 scale = baseSegmentScales[i];
                // Each segment covers 1/n of the progress. With 4 segments and progress 0.6,
                // progress*n is 2.4, so segments 0 and 1 are full, segment 2 is at 40% width and
                // segment 3 is empty.
                scale.x *= Mathf.Clamp01(progress * segmentCount - i);
                segment.localScale = scale;
            }

            UpdateCharacterPosition(progress, segmentCount);
        }

        private bool HasCharacterFrames => roadLayerCharacter != null &&
                                           roadLayerFrames != null &&
                                           roadLayerFrames.Length > 0;

        private void ResetCharacter()
        {
            if (roadLayerCharacter == null) return;
            characterSeconds = 0f;
            // With no frames, the character image is hidden instead of showing an old sprite.
            roadLayerCharacter.enabled = HasCharacterFrames;
            if (HasCharacterFrames) roadLayerCharacter.sprite = roadLayerFrames[0];
        }

        /// <summary>프레임 번호가 아니라 경과 시간 기준으로 돌린다 — 프레임률과 상관없이 걷는 속도가 일정하다.</summary>
        private void UpdateCharacterAnimation(float deltaTime)
        {
            if (!HasCharacterFrames) return;
            characterSeconds += deltaTime;
            // With 6 frames at 18 per second, after 0.5 seconds floor(9) % 6 gives frame 3.
            int frame = Mathf.FloorToInt(characterSeconds * characterFrameRate) % roadLayerFrames.Length;
            roadLayerCharacter.sprite = roadLayerFrames[frame];
        }

        /// <summary>현재 타일(가장 앞에 채워진 것) 위에 세워 둔다.</summary>
        private void UpdateCharacterPosition(float progress, int segmentCount)
        {
            if (roadLayerCharacter == null || segmentCount == 0) return;

            // The 2.4 example gives tile 2. At progress 1 the index would be n, so it is clamped
            // to the last segment.
            int tile = Mathf.Clamp(Mathf.FloorToInt(progress * segmentCount), 0, segmentCount - 1);
            RectTransform segment = roadSegments[tile];
            if (segment == null) return;

            RectTransform rt = roadLayerCharacter.rectTransform;
            // Anchored at the horizontal centre of the segment's anchors and moved sideways by
            // characterTileOffset, keeping the cached vertical position.
            float anchorX = (segment.anchorMin.x + segment.anchorMax.x) * 0.5f;
            rt.anchorMin = new Vector2(anchorX, rt.anchorMin.y);
            rt.anchorMax = new Vector2(anchorX, rt.anchorMax.y);
            rt.anchoredPosition = new Vector2(
                segment.anchoredPosition.x + characterTileOffset,
                characterBasePosition.y);
        }
    }
}
