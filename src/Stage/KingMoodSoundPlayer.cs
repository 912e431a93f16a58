/*
 * Turns the king's mood into sound. On enable it subscribes to KingManager's mood and reset
 * events. Update keeps retrying until it can subscribe to the stage network state's execution
 * event. Each mood change is compared with the last seen mood to spot a tribute rise. The mood
 * ratio is then mapped to an alert stage, which picks the repeating warning sound, its interval
 * scale and the background-music duck level. An execution plays the alarm, mutes relief sounds for
 * a while and holds a deeper duck until alarmDuckUntil passes, after which Update restores the
 * stage's duck.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 왕의 기분을 소리로 내보낸다.
    ///
    /// 기분 비율(<see cref="KingManager.MoodRatio"/>)에 따라 불안·위험 경고음을 되풀이하고,
    /// 헌납으로 기분이 크게 오르면 회복음을 낸다. 처형 순간에는 알람을 한 번 울리고
    /// 정해진 시간 동안 배경음을 물린다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class KingMoodSoundPlayer : MonoBehaviour
    {
        [Header("연결")]
        [Tooltip("비우면 같은 오브젝트나 부모에서 찾는다.")]
        [SerializeField] private KingManager kingManager;
        [Tooltip("비우면 상시 서비스를 찾는다.")]
        [SerializeField] private AudioManager audioManager;
        [Tooltip("경고음을 되풀이할 곳. 비우면 자식 오브젝트에 스스로 만든다.")]
        [SerializeField] private IntervalSoundEmitter warningEmitter;

        [Header("구간")]
        [Tooltip("이 비율 아래로 내려가면 경고를 시작한다. KingMoodGauge 의 midThreshold 와 같게 둔다.")]
        [SerializeField, Range(0f, 1f)] private float uneasyThreshold = 0.5f;
        [Tooltip("이 비율 아래가 위험이다. KingMoodGauge 의 lowThreshold 와 같게 둔다 - 색과 소리가 어긋나면 안 된다.")]
        [SerializeField, Range(0f, 1f)] private float dangerThreshold = 0.25f;
        [Tooltip("기분 0 에서의 경고음 간격 배율. 작을수록 촘촘해진다.")]
        [SerializeField, Range(0.05f, 1f)] private float fastestIntervalScale = 0.3f;

        [Header("소리")]
        [Tooltip("불안 구간. 악단이 흐트러지는 정도로 가볍게.")]
        [SerializeField] private SoundDefinition uneasySound;
        [Tooltip("위험 구간. 처형이 임박했다.")]
        [SerializeField] private SoundDefinition dangerSound;
        [Tooltip("처형 순간의 트럼펫 알람. 연출이 끝날 때까지 이어지도록 긴 클립을 쓴다.")]
        [SerializeField] private SoundDefinition executionAlarm;
        [Tooltip("헌납으로 기분이 회복될 때의 짧은 긍정 반응.")]
        [SerializeField] private SoundDefinition tributeRelief;

        [Header("헌납")]
        [Tooltip("한 번에 이만큼 이상 오르면 헌납으로 보고 회복음을 낸다. 공물 하나가 +20 이다.")]
        [SerializeField, Min(0.1f)] private float tributeMinRise = 5f;
        [Tooltip("처형 뒤 이 시간 동안은 회복음을 내지 않는다. 처형 회복(+50)을 헌납으로 오해하지 않기 위해서다.")]
        [SerializeField, Min(0f)] private float reliefSuppressSeconds = 2f;

        [Header("배경음 덕킹")]
        [Tooltip("불안 구간에서 배경음을 이만큼으로 물린다. 1 이면 그대로.")]
        [SerializeField, Range(0f, 1f)] private float uneasyDuck = 0.75f;
        [Tooltip("위험 구간에서 배경음을 이만큼으로 물린다.")]
        [SerializeField, Range(0f, 1f)] private float dangerDuck = 0.5f;
        [Tooltip("처형 알람이 우는 동안 배경음을 이만큼으로 물린다.")]
        [SerializeField, Range(0f, 1f)] private float alarmDuck = 0.25f;
        [Tooltip("알람 덕킹을 유지하는 시간(초). 트럼펫 길이에 맞춘다.")]
        [SerializeField, Min(0f)] private float alarmDuckSeconds = 3f;

        /// <summary>
        /// NaN means there is no baseline, so the next mood change can never count as a tribute.
        /// </summary>
        private float lastMood = float.NaN;
        /// <summary>
        /// Bound at most once per enable and kept until OnDisable, even if StageReplication.Current
        /// later changes.
        /// </summary>
        private IStageNetworkState boundNetworkState;
        private MoodAlertStage stage = MoodAlertStage.Calm;
        /// <summary>
        /// Simulation time before which relief stays silent; at 0 nothing is suppressed.
        /// </summary>
        private float reliefSuppressedUntil;
        /// <summary>
        /// Zero means no alarm duck is active; while it is positive, ApplyDuckForStage leaves the
        /// duck alone.
        /// </summary>
        private float alarmDuckUntil;

        private void Awake()
        {
            if (kingManager == null)
            {
                kingManager = GetComponentInParent<KingManager>(true);
            }
        }

        private void OnEnable()
        {
            // Runs before the null check, so the emitter exists even without a KingManager.
            EnsureEmitter();

            if (kingManager == null)
            {
                return;
            }

            kingManager.OnMoodChanged += HandleMoodChanged;
            kingManager.OnKingReset += HandleKingReset;

            // Seeds the baseline so the first change is measured against the real mood and not
            // against NaN.
            lastMood = kingManager.CurrentMood;
            // The stage is Calm after a disable, so a mood already in a warning range counts as a
            // change and starts the warning at once.
            ApplyStage(kingManager.MoodRatio);
        }

        private void OnDisable()
        {
            if (kingManager != null)
            {
                kingManager.OnMoodChanged -= HandleMoodChanged;
                kingManager.OnKingReset -= HandleKingReset;
            }

            UnbindNetworkState();
            StopWarning();
            // Resetting to Calm makes the next ApplyStage see a stage change and restart the
            // correct sound.
            stage = MoodAlertStage.Calm;
            ReleaseDuck();
        }

        private void Update()
        {
            // While simulation time is paused, both binding and alarm-duck expiry wait, because
            // the expiry is measured in SimulationTime.time.
            if (!SimulationTime.Advancing)
            {
                return;
            }

            TryBindNetworkState();

            // Once the alarm window ends, the duck returns to whatever the current stage calls
            // for.
            if (alarmDuckUntil > 0f && SimulationTime.time >= alarmDuckUntil)
            {
                alarmDuckUntil = 0f;
                ApplyDuckForStage();
            }
        }

        // ---------------------------------------------------------------
        // 네트워크
        // ---------------------------------------------------------------

        private void TryBindNetworkState()
        {
            if (boundNetworkState != null)
            {
                return;
            }

            IStageNetworkState current = StageReplication.Current;
            if (current == null)
            {
                return;
            }

            boundNetworkState = current;
            boundNetworkState.OnExecutionPlayed += HandleExecutionPlayed;
        }

        private void UnbindNetworkState()
        {
            if (boundNetworkState == null)
            {
                return;
            }

            boundNetworkState.OnExecutionPlayed -= HandleExecutionPlayed;
            boundNetworkState = null;
        }

        // ---------------------------------------------------------------
        // 기분 변화
        // ---------------------------------------------------------------

        private void EnsureEmitter()
        {
            if (warningEmitter != null)
            {
                return;
            }

            var holder = new GameObject("MoodWarning");
            // worldPositionStays is false, so the holder keeps a local origin under this object.
            holder.transform.SetParent(transform, false);
            warningEmitter = holder.AddComponent<IntervalSoundEmitter>();
        }

        private void HandleKingReset()
        {
            // 기준치를 현재 기분에 맞춰 두어 재설치가 곧바로 회복음으로 들리지 않게 한다.
            lastMood = kingManager != null ? kingManager.CurrentMood : float.NaN;
            StopWarning();
            ReleaseDuck();
            stage = MoodAlertStage.Calm;
        }

        private void HandleMoodChanged(float current)
        {
            // The baseline is updated before the checks, so each change is measured only against
            // the one just before it.
            float previous = lastMood;
            lastMood = current;

            // All three conditions must hold: a baseline exists, the rise reaches tributeMinRise,
            // and the post-execution window has passed.
            if (!float.IsNaN(previous)
                && current - previous >= tributeMinRise
                && SimulationTime.time >= reliefSuppressedUntil)
            {
                PlayOnce(tributeRelief);
            }

            // Without a KingManager, a ratio of 1 is used.
            ApplyStage(kingManager != null ? kingManager.MoodRatio : 1f);
        }

        // ---------------------------------------------------------------
        // 경고
        // ---------------------------------------------------------------

        private void ApplyStage(float ratio)
        {
            MoodAlertStage next = MoodAlertLevel.StageFor(ratio, uneasyThreshold, dangerThreshold);

            // The sound is swapped and restarted only when the stage changes, so the emitter is
            // not restarted on every mood tick.
            if (next != stage)
            {
                stage = next;
                SwitchWarningSound();
            }

            // The interval is refreshed on every change within a warning stage, so warnings
            // tighten as the mood keeps falling.
            if (warningEmitter != null && stage != MoodAlertStage.Calm)
            {
                warningEmitter.IntervalScale =
                    MoodAlertLevel.IntervalScaleFor(ratio, uneasyThreshold, fastestIntervalScale);
            }

            // The duck is reapplied on every change, but it is skipped while an alarm duck is
            // being held.
            ApplyDuckForStage();
        }

        private void SwitchWarningSound()
        {
            if (warningEmitter == null)
            {
                return;
            }

            if (stage == MoodAlertStage.Calm)
            {
                StopWarning();
                return;
            }

            // A stage with no sound assigned stops the warning rather than leaving the previous
            // stage's sound looping.
            SoundDefinition sound = stage == MoodAlertStage.Danger ? dangerSound : uneasySound;
            if (sound == null)
            {
                StopWarning();
                return;
            }

            warningEmitter.SetSound(sound);
            warningEmitter.Play();
        }

        private void StopWarning()
        {
            if (warningEmitter != null)
            {
                warningEmitter.Stop();
            }
        }

        // ---------------------------------------------------------------
        // 처형
        // ---------------------------------------------------------------

        private void HandleExecutionPlayed(int seat)
        {
            PlayOnce(executionAlarm);

            // The suppression window is set even when no AudioManager resolves.
            reliefSuppressedUntil = SimulationTime.time + reliefSuppressSeconds;

            AudioManager manager = AudioManager.Resolve(audioManager);
            if (manager == null)
            {
                return;
            }

            // The hold time is recorded only after a manager is found, so without one Update has
            // nothing to expire.
            alarmDuckUntil = SimulationTime.time + alarmDuckSeconds;
            manager.SetBgmDuck(alarmDuck, 4f);
        }

        private void ApplyDuckForStage()
        {
            if (alarmDuckUntil > 0f)
            {
                return;
            }

            AudioManager manager = AudioManager.Resolve(audioManager);
            if (manager == null)
            {
                return;
            }

            manager.SetBgmDuck(MoodAlertLevel.BgmDuckFor(stage, uneasyDuck, dangerDuck), 4f);
        }

        private void ReleaseDuck()
        {
            // Clearing this first ensures a later ApplyDuckForStage is not blocked by a stale
            // alarm window.
            alarmDuckUntil = 0f;

            // Uses the serialized reference when set, otherwise the first AudioManager found in
            // loaded scenes.
            AudioManager manager = audioManager != null
                ? audioManager
                : Object.FindAnyObjectByType<AudioManager>();

            if (manager != null)
            {
                // A level of 1 means the music is not lowered.
                manager.SetBgmDuck(1f, 4f);
            }
        }

        private void PlayOnce(SoundDefinition sound)
        {
            if (sound == null)
            {
                return;
            }

            AudioManager manager = AudioManager.Resolve(audioManager);
            if (manager == null)
            {
                return;
            }

            // The sound goes out through the manager's UI channel, not through the warning
            // emitter.
            manager.PlayUi(sound);
        }
    }
}
