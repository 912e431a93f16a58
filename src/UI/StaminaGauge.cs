/*
 * Shows the stamina arc on the same object while the local player's stamina is below full. The
 * PlayerMovement is looked up again every 0.25 s of unscaled time, and right away when none is
 * held. The arc is switched off while gameplay input is blocked, while the movement is inactive
 * and while stamina is full.
 */
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.UI
{
    [RequireComponent(typeof(StaminaArcGraphic))]
    public sealed class StaminaGauge : MonoBehaviour
    {
        StaminaArcGraphic ring; PlayerMovement movement;
        float nextRebind;

        /// <summary>원호가 지금 그려지는지.
        /// 게이지의 가시 조건은 스태미너이지 세션 유효성이 아니다.</summary>
        public bool IsVisible => ring != null && ring.enabled;

        void Awake() => ring = GetComponent<StaminaArcGraphic>();
        /// <summary>
        /// Resetting nextRebind forces a player lookup on the first refresh. The arc starts hidden,
        /// and it never takes UI raycasts.
        /// </summary>
        void OnEnable() { nextRebind = 0f; if (ring == null) ring = GetComponent<StaminaArcGraphic>(); ring.raycastTarget = false; ring.enabled = false; }
        void OnDisable() { if (ring != null) ring.enabled = false; movement = null; }
        void LateUpdate() => RefreshPresentation();

        /// <summary>표시 갱신.</summary>
        public void RefreshPresentation()
        {
            if (ring == null) ring = GetComponent<StaminaArcGraphic>();
            if (movement == null || Time.unscaledTime >= nextRebind)
            {
                nextRebind = Time.unscaledTime + .25f;
                Transform player = LocalPlayer.Find();
                movement = player != null ? player.GetComponent<PlayerMovement>() : null;
            }
            // A StaminaRatio of exactly 1 hides the arc, so the gauge only appears once stamina
            // has been spent.
            bool visible = movement != null && movement.isActiveAndEnabled && !InputManager.GameplayBlocked && movement.StaminaRatio < 1f;
            ring.enabled = visible;
            if (visible) ring.SetAmount(movement.StaminaRatio);
        }
    }
}
