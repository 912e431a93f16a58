/*
 * Holds designer-editable camera settings as a ScriptableObject asset: one look profile per
 * perspective plus options for keeping the third-person camera out of obstacles. Each getter
 * validates or clamps the stored value when it is read. NaN, infinite or out-of-range inspector
 * values therefore fall back to defaults or limits before any caller sees them.
 */
using UnityEngine;

namespace CallaDex.Player
{
    [CreateAssetMenu(menuName = "CallaDex/Player/Camera Config", fileName = "CameraConfig")]
    public sealed class CameraConfig : ScriptableObject
    {
        [Header("감도: 마우스 delta당 각도 / FOV·상하각: 도 / 피벗 높이: 부모 로컬 Y")]
        [SerializeField] private CameraViewProfile firstPerson = CameraViewProfile.Default(false);
        [SerializeField] private CameraViewProfile thirdPerson = CameraViewProfile.Default(true);

        [SerializeField] private bool overrideFieldOfView = true;

        [Header("3인칭 장애물 보정 (선택한 시점/설정 거리에는 반영하지 않음)")]
        [SerializeField] private bool avoidClipping = true;
        [SerializeField] private LayerMask blockers = ~0;
        [SerializeField, Min(0.01f)] private float probeRadius = 0.15f;
        [SerializeField, Min(0f)] private float padding = 0.05f;
        [SerializeField, Min(0f)] private float hideBodyBelow = 0.5f;

        /// <summary>
        /// Validated runs on every call, so callers get a clamped copy and the serialized field
        /// stays untouched. For example, a first-person profile always comes back with distance 0.
        /// </summary>
        public CameraViewProfile View(bool isThirdPerson) =>
            (isThirdPerson ? thirdPerson : firstPerson).Validated(isThirdPerson);
        public float ThirdPersonDistance => View(true).Distance;
        public bool OverrideFieldOfView => overrideFieldOfView;
        public bool AvoidClipping => avoidClipping;
        public LayerMask Blockers => blockers;
        public float ProbeRadius => Mathf.Clamp(CameraViewProfile.Finite(probeRadius, 0.15f), 0.01f, 1f);
        public float Padding => Mathf.Clamp(CameraViewProfile.Finite(padding, 0.05f), 0f, 1f);
        public float HideBodyBelow => Mathf.Max(0f, CameraViewProfile.Finite(hideBodyBelow, 0.5f));

        public static CameraConfig CreateDefault()
        {
            var config = CreateInstance<CameraConfig>();
            // HideAndDontSave keeps this runtime-created fallback out of the hierarchy and out of
            // saved scenes.
            config.hideFlags = HideFlags.HideAndDontSave;
            return config;
        }
    }
}
