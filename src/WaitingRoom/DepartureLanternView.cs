/*
 * Sets a lantern light's intensity every frame according to whether a DepartureCountdown reports
 * that it is counting down, easing toward a steady base level or toward a brighter sine pulse.
 */
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    /// <summary>
    /// 대기실 출발 랜턴의 빛. 평소에는 기본 밝기로 켜 두고, 카운트다운 중에는
    /// (DepartureCountdown.IsCountingDown) 더 밝게 맥동한다.
    /// 밝기는 목표값을 부드럽게 따라간다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class DepartureLanternView : MonoBehaviour
    {
        [SerializeField]
        private Light lanternLight;

        [Tooltip("평소 밝기.")]
        [SerializeField]
        [Min(0.0f)]
        private float baseIntensity = 1.2f;

        [Tooltip("카운트다운 중 밝기 배수.")]
        [SerializeField]
        [Min(1.0f)]
        private float countdownMultiplier = 2.0f;

        [Tooltip("맥동 폭의 비율. 0.15 면 ±15% 다.")]
        [SerializeField]
        [Range(0.0f, 0.5f)]
        private float pulseAmount = 0.15f;

        [Tooltip("맥동 속도(Hz 에 가깝다). 모닥불(1.7)보다 느리게 둔다.")]
        [SerializeField]
        [Min(0.1f)]
        private float pulseSpeed = 1.1f;

        [Tooltip("밝기가 목표로 따라가는 속도. 켜고 끌 때 툭 튀지 않게 한다.")]
        [SerializeField]
        [Min(0.1f)]
        private float responseSpeed = 6.0f;

        private DepartureCountdown countdown;
        private float current;

        private void Reset()
        {
            // Picks up a child light when the component is first added or reset in the editor.
            lanternLight = GetComponentInChildren<Light>();
        }

        private void Awake()
        {
            if (lanternLight == null)
            {
                lanternLight = GetComponentInChildren<Light>();
            }

            // Starts at the base level so the first frames don't fade in from zero.
            current = baseIntensity;
        }

        private void Update()
        {
            if (lanternLight == null)
            {
                return;
            }

            if (countdown == null)
            {
                // The countdown is searched for every frame until one exists and is then cached;
                // while there is none, the lantern stays at base intensity.
                countdown = Object.FindAnyObjectByType<DepartureCountdown>();
            }

            bool counting = countdown != null && countdown.IsCountingDown;
            // With the defaults 1.2, 2.0 and 0.15, the target swings between 2.04 and 2.76,
            // completing one cycle about every 0.91 seconds at speed 1.1.
            float target = counting
                ? baseIntensity * countdownMultiplier * (1.0f + pulseAmount * Mathf.Sin(Time.time * pulseSpeed * Mathf.PI * 2.0f))
                : baseIntensity;

            // Frame-rate independent exponential smoothing: at responseSpeed 6, about 45% of the
            // remaining gap closes in 0.1 seconds (1 − e^−0.6).
            current = Mathf.Lerp(
                current,
                target,
                1.0f - Mathf.Exp(-responseSpeed * Time.deltaTime));
            lanternLight.intensity = current;
        }
    }
}
