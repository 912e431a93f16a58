using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 정신력이 낮아질수록 단계적으로 고조되는 심장박동과 BGM 더킹의 순수 수치.
    /// 상태를 두지 않아 클라이언트별 재생 컴포넌트가 같은 정신력만으로 판단한다.
    /// </summary>
    public static class MoodAlertLevel
    {
        /// <summary>위험 임계 이하면 위험, 위험보다 높고 불안 임계 이하면 불안이다.</summary>
        public static MoodAlertStage StageFor(float ratio, float uneasyThreshold, float dangerThreshold)
        {
            // Danger is checked first, so a ratio at or below both thresholds counts as Danger.
            if (ratio <= dangerThreshold) return MoodAlertStage.Danger;
            return ratio <= uneasyThreshold ? MoodAlertStage.Uneasy : MoodAlertStage.Calm;
        }

        /// <summary>
        /// 불안 임계에서 1, 0에 가까워질수록 fastestScale로 선형 단축한다.
        /// 불안 임계가 0 이하인 기존 설정은 단계가 없으므로 기본 간격을 유지한다.
        /// </summary>
        public static float IntervalScaleFor(float ratio, float uneasyThreshold, float fastestScale)
        {
            // Clamped so the beat interval never collapses to zero or grows longer than the base.
            fastestScale = Mathf.Clamp(fastestScale, .01f, 1f);
            if (uneasyThreshold <= 0f || ratio >= uneasyThreshold) return 1f;
            if (ratio <= 0f) return fastestScale;
            // Example: threshold 0.4, ratio 0.1 gives pressure 0.75; with fastestScale 0.5 the
            // result is 0.625.
            float pressure = 1f - ratio / uneasyThreshold;
            return Mathf.Lerp(1f, fastestScale, pressure);
        }

        /// <summary>1은 더킹하지 않고, 낮을수록 현재 BGM 출력을 줄여 심장박동을 앞세운다.</summary>
        public static float BgmDuckFor(MoodAlertStage stage, float uneasyDuck, float dangerDuck) =>
            stage == MoodAlertStage.Danger ? Mathf.Clamp01(dangerDuck)
                : stage == MoodAlertStage.Uneasy ? Mathf.Clamp01(uneasyDuck) : 1f;
    }
}
