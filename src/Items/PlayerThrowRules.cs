/*
 * Holds the maximum throw range per advancement stage, read once from a JSON resource and cached
 * in a static field; if the resource is missing or fails Parse, built-in values are used and an
 * error is logged. MaxRange multiplies the base range by the stage's multiplier, clamping the
 * stage to the last entry.
 */
using System;
using UnityEngine;

namespace CallaDex.Items
{
// 발전 단계별 "최대 사거리" (Resources/StageData/advance.json)
[Serializable]
public sealed class PlayerThrowRules
{
    public float baseRange;
    public float[] rangeMultipliers;

    static PlayerThrowRules current;
    public static PlayerThrowRules Current => current ?? (current = Load());

    // stages 에 없는 단계는 마지막 배율을 쓴다.
    public float MaxRange(uint stage)
    {
        if (rangeMultipliers == null || rangeMultipliers.Length == 0) return baseRange;
        // Example with the fallback values: stage 7 clamps to index 2, giving 4.5 × 2 = 9.
        var index = (int)Math.Min(stage, (uint)(rangeMultipliers.Length - 1));
        return baseRange * rangeMultipliers[index];
    }

    /// <summary>
    /// When the multiplier list is empty MaxRange falls back to baseRange, so this returns 1.
    /// </summary>
    public float Multiplier(uint stage) => MaxRange(stage) / baseRange;

    public static PlayerThrowRules Parse(string json)
    {
        var rules = UnityEngine.JsonUtility.FromJson<AdvanceFile>(json)?.playerThrow;
        // Rejects a missing section, a non-positive base range or an empty multiplier list; Load
        // treats the null result as a load failure.
        return rules != null && rules.baseRange > 0f && rules.rangeMultipliers is {Length: > 0}
            ? rules : null;
    }

    static PlayerThrowRules Load()
    {
        var asset = Resources.Load<TextAsset>("StageData/advance");
        var rules = asset != null ? Parse(asset.text) : null;
        if (rules != null) return rules;
        Debug.LogError("PlayerThrowRules: Resources/StageData/advance.json 의 playerThrow 를 " +
                       "읽지 못해 기획 2.3 값을 쓴다.");
        return new PlayerThrowRules {baseRange = 4.5f,
            rangeMultipliers = new[] {1f, 1.5f, 2f}};
    }

    [Serializable]
    sealed class AdvanceFile
    {
        public PlayerThrowRules playerThrow;
    }
}
}
