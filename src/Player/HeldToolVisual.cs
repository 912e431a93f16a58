/*
 * Shows only the child visual that matches the gatherer's held tool, and poses it so the tool's
 * grip point sits on this object's origin. OnEnable snapshots each visual's authored local pose
 * into originalPoses, which is indexed in step with visuals. It then subscribes Apply to
 * OnHeldToolChanged, and Apply switches visuals on or off and raises OnShownChanged. Each
 * LateUpdate while simulation advances, ApplyPose first lets SetFirstPersonPose rebuild local
 * poses when the view mode or hand scale changes, then re-poses a held bow in world space.
 * OnDisable restores the snapshot and unsubscribes.
 */
using System;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 손에 든 도구를 실제로 보이게 한다. <see cref="ResourceGatherer"/> 가 들고 있는 도구에 맞는 표시물만 켜고,
    /// 나머지는 끈다.
    ///
    /// <para>1인칭은 <see cref="FirstPersonHands"/> 가 손을 보이는 동안이고, 그때는 1인칭 크기와 롤을 쓴다.
    /// 그 밖에는 3인칭 롤을 쓴다. 두 시점 모두 그립 포인트가 이 객체의 원점에 오도록 표시물을 옮긴다.</para>
    ///
    /// <para>활은 매 프레임 시점 회전과 당김 정도에 맞춰 따로 자세를 잡는다.
    /// 꺼지면 원본 배치와 회전, 크기를 복원한다.</para>
    /// </summary>
    [DefaultExecutionOrder(115)]
    public sealed class HeldToolVisual : MonoBehaviour
    {
        /// <summary>
        /// Third-person carry pitch in degrees, applied about the X axis on top of the gatherer's
        /// rotation.
        /// </summary>
        public const float BowCarryTilt = 40f;
        /// <summary>
        /// Applied on top of firstPersonScale only for bow entries in the first-person local pose.
        /// </summary>
        public const float BowFirstPersonScale = 1.6f;
        public const float BowFirstPersonRoll = 20f;

        /// <summary>
        /// Mutable at runtime; the Z roll the third-person bow reaches when the aim weight is 1.
        /// </summary>
        public static float BowThirdPersonCant = 0f;
        /// <summary>
        /// Clamped to 0.8–1 and blended in by pull; for example, 0.9 at pull 0.5 gives a scale
        /// factor of 0.95.
        /// </summary>
        public static float BowThirdPersonDrawScale = 1f;

        [Tooltip("도구별 표시물. 여기 없는 도구는 아무것도 켜지 않는다.")]
        [SerializeField] private ToolVisual[] visuals = Array.Empty<ToolVisual>();

        [Tooltip("비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private ResourceGatherer gatherer;

        [Tooltip("1인칭에서만 적용할 표시 크기. 실제 자루 중심은 크기에 관계없이 손 안에 고정한다.")]
        [SerializeField, Min(0.1f)] private float firstPersonScale = 0.7f;

        ResourceGatherer bound;
        FirstPersonHands hands;
        BowPosePresenter bowPresentation;
        LocalPose[] originalPoses;
        float presentationScale = 1f;
        bool firstPersonPose;
        bool poseApplied;

        /// <summary>현재 켜진 도구.</summary>
        public ToolType Shown { get; private set; } = ToolType.None;

        /// <summary>현재 켜진 도구의 쥐는 부분 반지름. 원본 크기와 1인칭 크기를 반영한다.</summary>
        public float GripRadius
        {
            get
            {
                // Takes the first entry for the shown tool, even if its Visual is null; before
                // OnEnable, originalPoses is null, so the fallback is returned.
                for (int i = 0; i < visuals.Length; i++)
                {
                    if (visuals[i].Tool != Shown || originalPoses == null)
                        continue;

                    Vector3 scale = originalPoses[i].Scale;
                    // The largest axis of the snapshot scale is used, and firstPersonScale is
                    // applied in both views; for example, 0.02 × 2 × 0.7 = 0.028.
                    return visuals[i].GripRadius * Mathf.Max(scale.x, scale.y, scale.z) * firstPersonScale;
                }

                // Used when nothing is shown, no entry matches, or no snapshot exists yet.
                return 0.027f;
            }
        }

        /// <summary>켜진 도구가 바뀔 때 알린다.</summary>
        public event Action<ToolType> OnShownChanged;

        /// <summary>
        /// Creates a presentation-only prop without attaching a world pickup and without changing the palm gizmo.
        /// </summary>
        public GameObject CreateDetachedVisual(ToolType tool, Transform parent)
        {
            // Only the first entry with a visual is copied; the copy always uses the third-person
            // roll, and this object's visuals and Shown are left untouched.
            foreach (ToolVisual candidate in visuals)
            {
                if (candidate.Tool != tool || candidate.Visual == null)
                    continue;

                GameObject copy = Instantiate(candidate.Visual, parent, false);
                // A handle axis shorter than 0.1 counts as unset, so the copy keeps its prefab
                // pose.
                if (candidate.HandleAxis.sqrMagnitude >= 0.01f)
                {
                    Quaternion rotation =
                        Quaternion.AngleAxis(90f + candidate.ThirdPersonRoll, Vector3.up) *
                        Quaternion.FromToRotation(candidate.HandleAxis.normalized, Vector3.up);
                    // The grip point is scaled by the copy's own local scale, rotated, and negated
                    // so the grip lands on the parent's origin.
                    copy.transform.SetLocalPositionAndRotation(
                        -(rotation * Vector3.Scale(candidate.GripPoint, copy.transform.localScale)), rotation);
                }

                // The copy is activated explicitly because the source child may be switched off.
                copy.SetActive(true);
                return copy;
            }

            return null;
        }

        /// <summary>
        /// Resolves lazily from this object or its parents and caches the result, so an empty
        /// serialized field still works.
        /// </summary>
        ResourceGatherer Gatherer
        {
            get
            {
                if (gatherer == null)
                    gatherer = GetComponentInParent<ResourceGatherer>();

                return gatherer;
            }
        }

        void OnEnable()
        {
            hands = GetComponentInParent<FirstPersonHands>();
            if (Gatherer != null && Application.isPlaying)
            {
                // Outside play mode the presenter is not created; ApplyPose retries with
                // GetComponent later.
                bowPresentation = BowPosePresenter.Ensure(Gatherer.gameObject);
            }
            // Rebuilt on every enable; because OnDisable restores the poses first, this captures
            // the authored pose rather than a presented one.
            originalPoses = new LocalPose[visuals.Length];
            for (int i = 0; i < visuals.Length; i++)
            {
                if (visuals[i].Visual == null)
                    continue;

                Transform transform = visuals[i].Visual.transform;
                originalPoses[i] = new LocalPose
                {
                    Position = transform.localPosition,
                    Rotation = transform.localRotation,
                    Scale = transform.localScale,
                };
            }
            firstPersonPose = false;
            // Forces the next SetFirstPersonPose call to rebuild even if the mode looks unchanged.
            poseApplied = false;

            bound = Gatherer;
            if (bound == null)
            {
                // 조용히 둘 일이 아니다. 채집이 멈추는데도 손은 비어 보여서 원인이 가려진다.
                Debug.LogWarning(nameof(HeldToolVisual) + ": ResourceGatherer 를 찾지 못해 손에 든 도구를 표시할 수 없다.", this);
                // HideAll changes Shown without raising OnShownChanged.
                HideAll();
                return;
            }

            bound.OnHeldToolChanged += Apply;
            // Called right after subscribing, so the current tool shows without waiting for a
            // change.
            Apply(bound.HeldTool);
        }

        void OnDisable()
        {
            // Runs before unsubscribing, so the hierarchy returns to its authored state.
            RestoreOriginalPoses();
            if (bound != null)
                bound.OnHeldToolChanged -= Apply;

            bound = null;
        }

        void LateUpdate()
        {
            // Poses freeze while simulation is paused; ApplyPose is public and can also be driven
            // directly.
            if (SimulationTime.Advancing)
                ApplyPose();
        }

        /// <summary>
        /// 시점에 맞는 자세를 적용한다. 활을 들었으면 그립 포인트를 이 객체의 위치에 맞추고
        /// 시점과 당김 정도에 따라 회전시킨다.
        /// </summary>
        public void ApplyPose()
        {
            // First-person mode means the hands exist and are visible.
            bool firstPerson = hands != null && hands.IsVisible;
            SetFirstPersonPose(firstPerson);
            if (Shown != ToolType.Bow)
                return;

            // First person uses the view rotation rolled by -BowFirstPersonRoll; third person
            // pitches the gatherer's rotation by BowCarryTilt.
            Quaternion rotation = firstPerson
                ? hands.ViewRotation * Quaternion.Euler(0f, 0f, -BowFirstPersonRoll)
                : Gatherer.transform.rotation * Quaternion.Euler(BowCarryTilt, 0f, 0f);
            if (bowPresentation == null && Gatherer != null)
            {
                bowPresentation = Gatherer.GetComponent<BowPosePresenter>();
            }
            if (bowPresentation != null)
            {
                if (firstPerson)
                {
                    // Tilts about the view's forward axis in proportion to pull; for example, pull
                    // 0.5 gives 5 degrees.
                    rotation = Quaternion.AngleAxis(
                        10f * bowPresentation.Pose.Pull(bowPresentation.Now),
                        hands.ViewRotation * Vector3.forward) * rotation;
                }
                else
                {
                    // At aim weight 0 the bow stays at its carry tilt; at 1 it matches the
                    // gatherer's rotation with the cant roll.
                    rotation = Quaternion.Slerp(
                        rotation,
                        Gatherer.transform.rotation * Quaternion.Euler(0f, 0f, -BowThirdPersonCant),
                        bowPresentation.Pose.AimWeight(bowPresentation.Now));
                }
            }
            for (int i = 0; i < visuals.Length; i++)
            {
                ToolVisual shown = visuals[i];
                if (shown.Tool != ToolType.Bow || shown.Visual == null)
                    continue;

                Transform visualTransform = shown.Visual.transform;
                // Only third person rescales here; the first-person scale was already set by
                // SetFirstPersonPose.
                if (!firstPerson && originalPoses != null)
                {
                    float pull = bowPresentation != null
                        ? bowPresentation.Pose.Pull(bowPresentation.Now)
                        : 0f;
                    visualTransform.localScale =
                        originalPoses[i].Scale * Mathf.Lerp(1f, Mathf.Clamp(BowThirdPersonDrawScale, 0.8f, 1f), pull);
                }
                // Uses lossyScale because this is a world-space placement; it overrides the local
                // pose built earlier in this frame.
                visualTransform.SetPositionAndRotation(
                    transform.position - rotation * Vector3.Scale(shown.GripPoint, visualTransform.lossyScale),
                    rotation);
                if (bowPresentation != null)
                {
                    // Runs after the base pose is set, so the presenter adjusts a bow that is
                    // already placed.
                    bowPresentation.ApplyHeldBow(visualTransform, !firstPerson);
                }
            }
        }

        void SetFirstPersonPose(bool firstPerson)
        {
            float scale = firstPerson && hands != null ? hands.PresentationScale : 1f;
            // Rebuilds only when the mode or hand scale changes, or after a restore; Approximately
            // avoids rebuilding on float noise.
            if (originalPoses == null || (poseApplied && firstPersonPose == firstPerson &&
                Mathf.Approximately(presentationScale, scale)))
                return;

            presentationScale = scale;
            firstPersonPose = firstPerson;
            poseApplied = true;
            for (int i = 0; i < visuals.Length; i++)
            {
                ToolVisual shown = visuals[i];
                if (shown.Visual == null)
                    continue;

                Transform visualTransform = shown.Visual.transform;
                // Without a handle axis, the authored pose is restored and scaled by
                // presentationScale, which is 1 in third person, giving an exact restore.
                if (shown.HandleAxis.sqrMagnitude < 0.01f)
                {
                    visualTransform.SetLocalPositionAndRotation(
                        originalPoses[i].Position,
                        originalPoses[i].Rotation);
                    visualTransform.localPosition *= presentationScale;
                    visualTransform.localScale = originalPoses[i].Scale * presentationScale;
                    continue;
                }

                // 자루 축을 위로 세우고 시점별 롤만큼 돌린 뒤, 그립 포인트가 이 객체의 원점에 오도록 옮긴다.
                float roll = firstPerson ? shown.FirstPersonRoll : shown.ThirdPersonRoll;
                // Turns the handle axis to local up, then spins about up by 90 degrees plus the
                // view's roll.
                Quaternion rotation =
                    Quaternion.AngleAxis(90f + roll, Vector3.up) *
                    Quaternion.FromToRotation(shown.HandleAxis.normalized, Vector3.up);

                // 1인칭 전용 크기다. 시각 크기만 바꾸고 실제 자루 중심은 손잡이에 고정해 둔다.
                float firstPersonBowScale = shown.Tool == ToolType.Bow ? BowFirstPersonScale : 1f;
                // For example, original scale 1, firstPersonScale 0.7, hand scale 1 and a bow give
                // 0.7 × 1.6 = 1.12; third person keeps the original scale.
                visualTransform.localScale = originalPoses[i].Scale *
                    (firstPerson ? firstPersonScale * presentationScale * firstPersonBowScale
                    : 1f);
                // The grip is scaled by local scale, rotated, and negated, so the grip center
                // stays on the origin whatever the scale.
                Vector3 grip = Vector3.Scale(shown.GripPoint, visualTransform.localScale);
                Vector3 localPosition = -(rotation * grip);
                visualTransform.SetLocalPositionAndRotation(localPosition, rotation);
            }
        }

        void RestoreOriginalPoses()
        {
            if (originalPoses == null)
                return;

            for (int i = 0; i < visuals.Length; i++)
            {
                if (visuals[i].Visual == null)
                    continue;

                Transform transform = visuals[i].Visual.transform;
                transform.SetLocalPositionAndRotation(
                    originalPoses[i].Position,
                    originalPoses[i].Rotation);
                transform.localScale = originalPoses[i].Scale;
            }
            // Cleared so the next SetFirstPersonPose call rebuilds from the snapshot.
            poseApplied = false;
        }

        void Apply(ToolType tool)
        {
            // 같은 도구의 표시물이 에디터에서 여럿 켜져 있는 실수를 대비해 전부 맞춘다.
            bool hasAny = false;
            foreach (ToolVisual shown in visuals)
            {
                if (shown.Visual == null)
                    continue;

                // None matches no entry, so every visual is switched off.
                bool match = shown.Tool == tool && tool != ToolType.None;
                shown.Visual.SetActive(match);
                hasAny |= match;
            }

            // Warns on every call while the tool lacks a visual, not just once.
            if (tool != ToolType.None && !hasAny)
            {
                // 들었는데 표시물이 없으면 손이 비어 보인다. 들고 있지 않다고 착각하지 않도록 알린다.
                Debug.LogWarning($"{nameof(HeldToolVisual)}: {tool} 의 표시물이 없어 손이 비어 보인다.", this);
            }

            // Visuals are toggled on every call, but the event fires only when the shown tool
            // actually changes.
            if (Shown == tool)
                return;

            Shown = tool;
            OnShownChanged?.Invoke(tool);
        }

        void HideAll()
        {
            foreach (ToolVisual shown in visuals)
            {
                if (shown.Visual != null)
                    shown.Visual.SetActive(false);
            }

            Shown = ToolType.None;
        }

        [Serializable]
        private struct LocalPose
        {
            /// <summary>
            /// A snapshot of the authored local transform, restored on disable and used as the base
            /// for each presentation.
            /// </summary>
            public Vector3 Position;
            public Quaternion Rotation;
            public Vector3 Scale;
        }

        [Serializable]
        private struct ToolVisual
        {
            [Tooltip("어떤 도구의 표시물인지.")]
            public ToolType Tool;

            [Tooltip("그 도구를 들었을 때 켤 오브젝트. 미리 배치해 둔 자식을 연결한다.")]
            public GameObject Visual;

            /// <summary>
            /// In mesh-local units before scaling; both the view poses and the detached copy scale
            /// it before use.
            /// </summary>
            [Tooltip("원본 메시 좌표에서 실제로 쥘 자루 중심. 두 시점 모두 손 중심에 맞춘다.")]
            public Vector3 GripPoint;

            [Tooltip("그립에서 도구 머리로 향하는 실제 자루 축. 메시의 Y축과 다를 수 있다.")]
            public Vector3 HandleAxis;

            [Tooltip("1인칭 자루 축 주위의 추가 회전(도). 도끼날·곡괭이 촉·삽의 오목한 면을 채집 궤적에 맞춘다.")]
            public float FirstPersonRoll;

            [Tooltip("3인칭 자루 축 주위 회전(도). 손목 기준으로 도끼날·곡괭이 촉·삽날을 맞춘다.")]
            public float ThirdPersonRoll;

            [Tooltip("쥐는 부분의 메시 반지름. 손가락이 자루 두께에 맞춰 감기도록 쓴다.")]
            public float GripRadius;
        }
    }
}
