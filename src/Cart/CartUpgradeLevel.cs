/*
 * One purchasable level of an upgrade: its point cost (never below 0), its main effect value and a
 * secondary value. Value is the final amount measured from the base value, not a step stacked on
 * earlier levels. Secondary value matters only when the definition has a secondary effect.
 */
using System;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>업그레이드의 한 레벨 (docs/gdd/시스템_기획서.md 6.2절 표).</summary>
    [Serializable]
    public class CartUpgradeLevel
    {
        [Tooltip("이 단계를 사는 데 드는 업그레이드 포인트.\n" +
                 "기획서는 골드로 적혀 있고 골드는 포인트의 100배이므로 200G 는 2 로 넣는다.")]
        [SerializeField, Min(0)] private int cost = 1;

        [Tooltip("이 단계의 주 효과값. 더하기 효과면 증가량, 곱하기 효과면 배수다.\n" +
                 "누적이 아니라 기본값 기준의 최종값을 넣는다 - 2단계 배수 0.25 는 1단계 배수에\n" +
                 "다시 곱하는 값이 아니라 기본값의 0.25 배라는 뜻이다.")]
        [SerializeField] private float value = 1f;

        [Tooltip("보조 효과값. 정의의 secondaryEffect 가 None 이면 쓰이지 않는다.\n" +
                 "제작 수레처럼 한 단계가 처리 시간과 재고를 함께 올리는 경우에 쓴다.")]
        [SerializeField] private float secondaryValue;

        public int Cost => cost;
        public float Value => value;
        public float SecondaryValue => secondaryValue;
    }
}
