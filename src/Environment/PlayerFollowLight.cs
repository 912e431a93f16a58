/*
 * Keeps the light off until the local player is found, then holds it heightOffset above the
 * player. While no player is known, LocalPlayer.Find is polled at most every half second of
 * unscaled time. The first hit snaps the light into place and turns it on, and later frames ease
 * toward the target.
 */
using System;
using UnityEngine;
using CallaDex.Player;

namespace CallaDex.Environment
{
    /// <summary>
    /// 플레이어를 따라다니는 빛. 로컬 플레이어를 일정 간격으로 찾고, 찾으면 빛을 켜서
    /// 플레이어 위 일정 높이에 부드럽게 따라붙인다.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Light))]
    public sealed class PlayerFollowLight : MonoBehaviour
    {
        private const float SearchIntervalSeconds = 0.5f;
        private Light glow;
        private Transform player;
        private float nextSearch;

        private void Awake()
        {
            glow = GetComponent<Light>();
            glow.enabled = false;
        }

        private void LateUpdate()
        {
            if (player == null)
            {
                if (Time.unscaledTime < nextSearch)
                {
                    return;
                }

                nextSearch = Time.unscaledTime + SearchIntervalSeconds;
                player = LocalPlayer.Find();
                // If the player is later lost, searching resumes while the light stays on at its
                // last position.
                if (player == null)
                {
                    return;
                }

                transform.position = Target(player);
                glow.enabled = true;
                return;
            }

            var goal = Target(player);
            // Frame-rate-independent easing: with sharpness 12 at 1/60 s, 1 - exp(-0.2) ≈ 0.18 of
            // the gap closes per frame.
            transform.position = followSharpness > 0f
                ? Vector3.Lerp(transform.position, goal, 1f - Mathf.Exp(-followSharpness * Time.deltaTime))
                : goal;
        }

        private Vector3 Target(Transform target) => target.position + Vector3.up * heightOffset;

        [Tooltip("플레이어 발밑에서 이만큼 띄운다. 가슴~머리 높이가 얼굴과 발을 같이 살린다.")]
        [SerializeField, Min(0f)] private float heightOffset = 1.6f;

        [Tooltip("따라붙는 속도. 0 이면 즉시 붙고, 낮으면 걸을 때 빛이 뒤에서 끌려온다.")]
        [SerializeField, Min(0f)] private float followSharpness = 12f;
    }
}
