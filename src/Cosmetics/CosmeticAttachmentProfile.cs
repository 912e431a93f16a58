/*
 * Holds per-slot adjustments for one cosmetic: a fitting flag, fit offsets and scales that TryFit
 * layers on its measured placement, and separate manual offsets plus a face-only scale. Each
 * accessor maps a CosmeticSlot to its field and falls back to a zero offset or a scale of 1 for
 * any other slot. CopyTo duplicates every field onto another object's profile, adding the
 * component there when it is absent.
 */
using UnityEngine;

namespace CallaDex.Cosmetics
{
    // 첨부 에셋의 제작 비율을 바로잡은 뒤 적용되는 보정 정보. 위치 값만으로는 수정할 수 없던
    // 크기를 데이터로 더한다.
    public sealed class CosmeticAttachmentProfile : MonoBehaviour
    {
        // 자동 맞춤 결과 위에 다시 더하는 수동 보정.
        [SerializeField] private bool automaticFitting = true;
        [Tooltip("자동 측정한 자리에서 추가로 옮길 모델 단위 값. 기존 수동 배치 값과 구분한다.")]
        [SerializeField] private Vector3 headFitOffset;
        [SerializeField] private Vector3 faceFitOffset;
        [SerializeField] private Vector3 backFitOffset;
        [SerializeField, Min(0.1f)] private float headFitScale = 1f;
        [SerializeField, Min(0.1f)] private float faceFitScale = 1f;
        [SerializeField, Min(0.1f)] private float backFitScale = 1f;

        // 기존 수동 배치 값.
        [SerializeField] private Vector3 headOffset;
        [SerializeField] private Vector3 faceOffset;
        [SerializeField] private Vector3 backOffset;
        [SerializeField] private float faceScale = 1f;

        public bool AutomaticFitting => automaticFitting;

        /// <summary>
        /// Values are in model units; TryFit multiplies them by the model units per axis before
        /// adding.
        /// </summary>
        public Vector3 FitOffset(CosmeticSlot slot) => slot switch
        {
            CosmeticSlot.Head => headFitOffset,
            CosmeticSlot.Face => faceFitOffset,
            CosmeticSlot.Back => backFitOffset,
            _ => Vector3.zero
        };

        /// <summary>
        /// The Min attribute only limits Inspector input, so this check is what turns other values
        /// into a usable factor.
        /// </summary>
        public float FitScale(CosmeticSlot slot)
        {
            var scale = slot switch
            {
                CosmeticSlot.Head => headFitScale,
                CosmeticSlot.Face => faceFitScale,
                CosmeticSlot.Back => backFitScale,
                _ => 1f
            };
            // Zero, negative, NaN or infinite values become 1, e.g. a headFitScale of 0 yields 1.
            return float.IsFinite(scale) && scale > 0f ? scale : 1f;
        }

        /// <summary>
        /// Only the face slot has a manual scale; every other slot reports 1.
        /// </summary>
        public float Scale(CosmeticSlot slot) => slot == CosmeticSlot.Face ? faceScale : 1f;

        public Vector3 Offset(CosmeticSlot slot) => slot switch
        {
            CosmeticSlot.Head => headOffset,
            CosmeticSlot.Face => faceOffset,
            CosmeticSlot.Back => backOffset,
            _ => Vector3.zero
        };

        // 대상 오브젝트에 프로필을 붙이거나 찾아 모든 보정 값을 복사한다.
        public void CopyTo(GameObject target)
        {
            if (target == null)
            {
                return;
            }
            // Reuses an existing profile on the target instead of adding a second one.
            var profile = target.GetComponent<CosmeticAttachmentProfile>();
            if (profile == null)
            {
                profile = target.AddComponent<CosmeticAttachmentProfile>();
            }
            // Private fields of another instance are writable here because the code is inside the
            // same class.
            profile.automaticFitting = automaticFitting;
            profile.headFitOffset = headFitOffset;
            profile.faceFitOffset = faceFitOffset;
            profile.backFitOffset = backFitOffset;
            profile.headFitScale = headFitScale;
            profile.faceFitScale = faceFitScale;
            profile.backFitScale = backFitScale;
            profile.headOffset = headOffset;
            profile.faceOffset = faceOffset;
            profile.backOffset = backOffset;
            profile.faceScale = faceScale;
        }
    }
}
