/*
 * Holds a stage's look as a serializable struct Unity shows in the Inspector: sun light, skybox
 * instance values, a sun flare toggle and linear fog. Also lists the four stage states, with
 * Prepare first as the zero default.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace CallaDex.Stage
{
    [Serializable]
    public struct StageLookSettings
    {
        [Header("태양")]
        [Tooltip("Directional Light 의 오일러 각. x 가 고도 — 작을수록 낮게 뜬 해.")]
        public Vector3 sunEuler;
        public Color sunColor;
        public float sunIntensity;

        [Header("스카이박스 — 원본 재질은 건드리지 않고 인스턴스에 아래 값을 넣는다")]
        public Material skyboxSource;
        public float skyboxExposure;
        [Tooltip("BOXOPHOBIC _TintColor. 회색(0.5)이 중립.")]
        public Color skyboxTint;
        public float skyboxRotation;
        [Tooltip("하늘에 해를 그릴지 (S15P21A603-709의 렌즈 플레어). 밤에는 끈다 - 달빛을 광원으로 쓰는 정비소에 태양 원반이 뜨면 시간대가 무너진다.")]
        public bool showSunFlare;

        [Header("안개 (선형)")]
        public Color fogColor;
        public float fogStart;
        public float fogEnd;
    }

    public enum StageStateType
    {
        Prepare,
        InProgress,
        Clear,
        Failed
    }
}
