/*
 * Drives a global post-processing Volume's weight from the king's mood and from player executions.
 * Each mood change sets a target through MoodWeight, and Update moves the applied mood weight
 * toward that target at a capped speed. An execution starts a pulse that fades out, and the larger
 * of the two values is written unless the CinematicLook switch is off. Bindings to KingManager and
 * PlayerSessionManager are rebuilt on enable and on every active-scene change, with the session
 * retried once a second while it is missing.
 */
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    /// <summary>
    /// 왕의 기분이 떨어질수록 화면에 스며드는 공포 룩(Look B).
    ///
    ///   기분 weight  = g(moodRatio)
    ///   처형 펄스      = 1.8초 동안 1 → 0
    ///   최종 weight   = max(moodWeight, pulseWeight)
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class KingMoodLook : MonoBehaviour
    {
        /// <summary>
        /// Tracks executed player ids. MarkExecuted returns true only when the id is newly added,
        /// so repeated execution reports for a downed player do not pulse again.
        /// </summary>
        public sealed class ExecutionEdge
        {
            public bool MarkExecuted(int playerId) => downed.Add(playerId);
            public void MarkRespawned(int playerId) => downed.Remove(playerId);
            public void Clear() => downed.Clear();
            readonly HashSet<int> downed = new HashSet<int>();
        }

        /// <summary>기분이 최대치의 이 비율 이하가 되면 공포 룩이 스며들기 시작한다.</summary>
        public const float MoodStartRatio = 0.5f;

        [Header("연결 — 빌더가 채운다")]
        [Tooltip("weight 를 굴릴 전역 Volume. 프로파일은 DreadLook.")]
        [SerializeField] private Volume dreadVolume;
        [Tooltip("전체 룩 끄기 체크박스를 따른다. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private CinematicLook look;

        [Header("연출")]
        [Tooltip("처형 펄스 길이(초). 처형 알람 트럼펫이 울리는 동안이면 충분하다.")]
        [SerializeField, Min(0.1f)] private float pulseSeconds = 1.8f;
        [Tooltip("기분 쪽 weight 가 목표를 따라가는 속도(weight/초). 공물 +20 이 한 번에 확 밝아지지 않게.")]
        [SerializeField, Min(0.1f)] private float moodFollowSpeed = 1f;

        /// <summary>현재 Volume weight.</summary>
        public float CurrentWeight => dreadVolume != null ? dreadVolume.weight : 0f;

        private KingManager kingManager;
        private PlayerSessionManager session;
        readonly ExecutionEdge executionEdge = new ExecutionEdge();

        /// <summary>
        /// moodTarget is where the mood weight is heading, and moodWeight is the value currently
        /// applied after smoothing.
        /// </summary>
        private float moodTarget;
        private float moodWeight;
        /// <summary>
        /// Negative infinity makes the elapsed time infinite, so no pulse shows until Pulse is
        /// called.
        /// </summary>
        private float pulseStartTime = float.NegativeInfinity;
        private float nextSessionRetryTime;
        private const float SessionRetrySeconds = 1f;

        /// <summary>
        /// Smoothstep over the ratio falling from 0.5 to 0. For example, a ratio of 0.25 gives t =
        /// 0.5 and a weight of 0.5, any ratio of 0.5 or more gives 0, and a ratio of 0 gives 1.
        /// </summary>
        public static float MoodWeight(float moodRatio)
        {
            float t = Mathf.Clamp01(Mathf.InverseLerp(MoodStartRatio, 0f, moodRatio));
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// Eases out quadratically. For example, 0.9 s into a 1.8 s pulse gives 1 - 0.25 = 0.75.
        /// Negative elapsed time clamps to full strength.
        /// </summary>
        public static float PulseWeight(float elapsedSeconds, float durationSeconds)
        {
            if (durationSeconds <= 0f || elapsedSeconds >= durationSeconds) return 0f;
            float progress = Mathf.Clamp01(elapsedSeconds / durationSeconds);
            return 1f - progress * progress;
        }

        public static float Combine(float moodWeight, float pulseWeight)
        {
            return Mathf.Max(moodWeight, pulseWeight);
        }

        /// <summary>처형 펄스를 쏜다.</summary>
        public void Pulse()
        {
            // Uses the same simulation clock that Update subtracts from.
            pulseStartTime = SimulationTime.time;
        }

        private void OnEnable()
        {
            if (look == null) look = GetComponent<CinematicLook>();
            SceneManager.activeSceneChanged += HandleActiveSceneChanged;
            Rebind();
        }

        private void OnDisable()
        {
            SceneManager.activeSceneChanged -= HandleActiveSceneChanged;
            Unbind();
            // Zeroing the weight keeps the look from staying on screen after this component stops
            // updating.
            if (dreadVolume != null) dreadVolume.weight = 0f;
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (dreadVolume == null) return;
            // The session is retried only while a king is bound.
            if (session == null && kingManager != null && Time.unscaledTime >= nextSessionRetryTime)
                TryBindSession();

            // At the default speed of 1 per second, going from 0 to full weight takes one second.
            moodWeight = Mathf.MoveTowards(moodWeight, moodTarget, moodFollowSpeed * SimulationTime.deltaTime);
            float pulse = PulseWeight(SimulationTime.time - pulseStartTime, pulseSeconds);
            // Without a CinematicLook, the look is treated as enabled.
            bool enabled = look == null || look.IsLookEnabled;
            dreadVolume.weight = enabled ? Combine(moodWeight, pulse) : 0f;
        }

        private void HandleActiveSceneChanged(Scene previous, Scene next)
        {
            Rebind();
        }

        private void Rebind()
        {
            Unbind();
            // Inactive objects are excluded. With no king found, all look state is cleared.
            kingManager = FindFirstObjectByType<KingManager>(FindObjectsInactive.Exclude);
            if (kingManager == null)
            {
                moodTarget = 0f;
                moodWeight = 0f;
                pulseStartTime = float.NegativeInfinity;
                return;
            }

            kingManager.OnMoodChanged += HandleMoodChanged;
            kingManager.OnKingReset += HandleKingReset;
            moodTarget = MoodWeight(kingManager.MoodRatio);
            TryBindSession();
        }

        private void TryBindSession()
        {
            // The retry time is set before resolving, so a failed resolve waits a full second
            // before trying again.
            nextSessionRetryTime = Time.unscaledTime + SessionRetrySeconds;
            session = PlayerSessionManager.Resolve();
            if (session == null) return;

            session.OnPlayerExecuted += HandlePlayerExecuted;
            session.OnPlayerRespawned += HandlePlayerRespawned;
            session.OnPlayerReset += HandlePlayerReset;
            // Players who are already executed are recorded first, so a later report about them
            // does not trigger a pulse.
            executionEdge.Clear();
            foreach (PlayerInfo player in session.Players)
                if (player.LifeState == PlayerLifeState.Executed)
                    executionEdge.MarkExecuted(player.PlayerId);
        }

        private void Unbind()
        {
            if (kingManager != null)
            {
                kingManager.OnMoodChanged -= HandleMoodChanged;
                kingManager.OnKingReset -= HandleKingReset;
                kingManager = null;
            }
            if (session != null)
            {
                session.OnPlayerExecuted -= HandlePlayerExecuted;
                session.OnPlayerRespawned -= HandlePlayerRespawned;
                session.OnPlayerReset -= HandlePlayerReset;
                session = null;
            }
            executionEdge.Clear();
        }

        private void HandleMoodChanged(float mood)
        {
            if (kingManager != null) moodTarget = MoodWeight(kingManager.MoodRatio);
        }

        /// <summary>
        /// Clears the target, the weight, any running pulse and the execution record together.
        /// </summary>
        private void HandleKingReset()
        {
            moodTarget = 0f;
            moodWeight = 0f;
            pulseStartTime = float.NegativeInfinity;
            executionEdge.Clear();
        }

        private void HandlePlayerExecuted(PlayerInfo info)
        {
            if (info != null && executionEdge.MarkExecuted(info.PlayerId)) Pulse();
        }

        private void HandlePlayerRespawned(PlayerInfo info)
        {
            if (info != null) executionEdge.MarkRespawned(info.PlayerId);
        }

        /// <summary>
        /// A player reset clears the downed mark the same way a respawn does.
        /// </summary>
        private void HandlePlayerReset(PlayerInfo info)
        {
            if (info != null) executionEdge.MarkRespawned(info.PlayerId);
        }
    }
}
