using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Resource;
using CallaDex.Stage;
using CallaDex.WaitingRoom;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 네트워크로 스폰된 플레이어가 *조작 가능*한지를 한 곳에서 정한다.
    /// 입력·도구·상호작용·배치 컴포넌트와 소유자 전용 오브젝트는 이 캐릭터를 조작하는 쪽에서만 켜고,
    /// 1인칭 몸처럼 본인에게 숨길 메시는 소유자에게서 끈다.
    ///
    /// <para>세션이 있으면 스폰 전까지 모두 꺼 두고, 스폰과 소유권 변경 때 다시 판정한다.
    /// 대기실에서는 조작을 켜지 않고 메인 카메라도 가져오지 않는다.</para>
    /// </summary>
    [DefaultExecutionOrder(50)]
    [RequireComponent(typeof(NetworkObject))]
    public sealed class LocalPlayerAuthority : NetworkBehaviour
    {
        [Header("소유자 전용")]
        [Tooltip("이 캐릭터를 조작하는 사람에게만 남길 오브젝트. 카메라 리그와 개인 HUD 를 넣는다.")]
        [SerializeField] private GameObject[] ownerOnlyObjects;

        [Tooltip("추가로 소유자에게만 남길 컴포넌트. 아래 기본 목록으로 부족할 때 채운다.")]
        [SerializeField] private Behaviour[] extraOwnerOnlyBehaviours;

        [Header("남에게만")]
        [Tooltip("1인칭이라 본인에게는 숨기고 남에게만 보일 메시. 보통 캐릭터 몸이다.")]
        [SerializeField] private Renderer[] hiddenForOwner;

        [Header("카메라")]
        [Tooltip("소유자의 카메라를 매달 자리. Player 프리팹의 CameraMount 다.")]
        [SerializeField] private Transform cameraMount;

        [Tooltip("소유자일 때 씬의 메인 카메라를 가져와 위 자리에 붙일지.")]
        [SerializeField] private bool takeOverMainCamera = true;

        /// <summary>
        /// Rebuilt from scratch before every Apply.
        /// </summary>
        private readonly List<Behaviour> gated = new List<Behaviour>();
        private Transform ownerCameraRig;
        private bool missingCameraWarned;
        private bool ownerControlsEnabled;
        private OwnerAudioListenerGuard audioListenerGuard;
        private double nextCameraSearchAt;

        /// <summary>
        /// 이 캐릭터의 입력·시점 계열 컴포넌트가 지금 동작할 수 있는지.
        ///
        /// <para>
        /// 세션이 있으면 소유권 변동 직후 아직 활성 상태가 갱신되지 않은 공백을 막기 위해 `ownerControlsEnabled`
        /// 도 함께 본다. 오프라인은 소유권만 본다.
        /// </para>
        /// </summary>
        public bool OwnerControlsEnabled =>
            PlayerOwnership.CanControl(this) && (!HasSession || ownerControlsEnabled);

        private bool WaitingRoom =>
            HasSession &&
            SceneObjects<WaitingRoomContext>.FindAny() != null;

        private static bool HasSession => NetworkAuthority.IsSessionActive;

        /// <summary>
        /// A dedicated identity's answer overrides Netcode's IsOwner. Null from TryDedicated falls
        /// back to it.
        /// </summary>
        private bool IsLocalOwner =>
            PlayerOwnership.TryDedicated(this) ?? IsOwner;

        private void Awake()
        {
            SceneObjects<LocalPlayerAuthority>.Register(this);
            CollectGatedBehaviours();

            // In a session everything starts disabled, so no input or camera runs before spawn
            // decides ownership.
            if (HasSession)
                Apply(isOwner: false);
        }

        /// <summary>
        /// 스폰되면 대기실이 아니고 로컬 소유자일 때만 조작을 켜고 메인 카메라를 가져온다.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            CollectGatedBehaviours();
            // Applies gating before claiming the camera. ClaimOwnerCamera checks CanControl
            // itself.
            Apply(!WaitingRoom && IsLocalOwner);

            if (IsLocalOwner && !WaitingRoom)
                ClaimOwnerCamera();
        }

        public override void OnGainedOwnership()
        {
            RefreshOwnership();
        }

        public override void OnLostOwnership()
        {
            RefreshOwnership();
        }

        /// <summary>
        /// 변경된 네트워크 소유자에 맞춰 조작 권한·시점 대상을 다시 판정한다.
        /// 조작할 수 없게 되면 잡고 있던 카메라 핸들을 놓는다.
        /// </summary>
        private void RefreshOwnership()
        {
            CollectGatedBehaviours();
            var ownerRoutesControls = !WaitingRoom && IsLocalOwner;
            Apply(ownerRoutesControls);

            if (ownerRoutesControls)
                ClaimOwnerCamera();
            else
                ownerCameraRig = null;
        }

        /// <summary>
        /// 전용 서버 세션에서 스폰된 플레이어에 게이트를 건다. <see cref="DedicatedPlayerIdentity"/> 가 있어야 한다.
        /// </summary>
        public void BindDedicated()
        {
            if (GetComponent<DedicatedPlayerIdentity>() == null)
            {
                Debug.LogError($"{nameof(LocalPlayerAuthority)}: DedicatedPlayerIdentity 없이 {nameof(BindDedicated)} 를 불렀다.", this);
                return;
            }

            CollectGatedBehaviours();
            var localOwner = IsLocalOwner;
            Apply(!WaitingRoom && localOwner);

            if (localOwner && !WaitingRoom)
                ClaimOwnerCamera();
        }

        public override void OnDestroy()
        {
            SceneObjects<LocalPlayerAuthority>.Unregister(this);
            ReleaseAudioListener();

            // 전용 서버 세션의 로컬 조종자였으면 카메라 핸들을 놓고 조작을 끈다.
            if (PlayerOwnership.TryDedicated(this) == true)
            {
                ownerCameraRig = null;
                Apply(false);
            }

            base.OnDestroy();
        }

        public override void OnNetworkDespawn()
        {
            ReleaseAudioListener();

            // A non-owner never had controls turned on, so there is nothing to undo.
            if (!IsOwner) return;

            ownerCameraRig = null;
            Apply(false);
        }

        private void LateUpdate()
        {
            // 조작할 수 없으면 오디오 리스너를 놓는다.
            if (!PlayerOwnership.CanControl(this))
            {
                ReleaseAudioListener();
                return;
            }

            // Created lazily, anchored at the camera mount, or at the root when no mount is set.
            // Released whenever control is lost.
            audioListenerGuard ??= new OwnerAudioListenerGuard(cameraMount != null ? cameraMount : transform);
            audioListenerGuard.Tick();

            // 일시정지 중에는 카메라 리그도 따라가지 않는다 — 게임 화면과 마찬가지로 정지한다.
            if (!SimulationTime.Advancing) return;

            // 대기실에서는 카메라를 가져오거나 따라가지 않는다.
            if (WaitingRoom)
                return;

            if (ownerCameraRig == null)
            {
                // 세션이 살아 있는 동안은 이 클라이언트가 조종하는 플레이어에서만 메인 카메라를 잡는다.
                var controlledHere = PlayerOwnership.TryDedicated(this) ?? (IsSpawned && IsOwner);
                // Offline, any controllable player may claim the camera.
                if (HasSession && !controlledHere)
                    return;

                // 카메라를 못 찾은 직후에는 잠시 기다렸다 다시 찾는다.
                if (UnityEngine.Time.unscaledTimeAsDouble < nextCameraSearchAt)
                    return;

                ClaimOwnerCamera();
                if (ownerCameraRig == null) return;
            }

            OwnerCameraRig.Follow(ownerCameraRig, cameraMount);
        }

        /// <summary>소유자 시점 카메라 핸들을 잡는 공용 경로 — LateUpdate 와 명시적 소유 갱신이 함께 쓴다.</summary>
        private void ClaimOwnerCamera()
        {
            if (!PlayerOwnership.CanControl(this) || WaitingRoom || !takeOverMainCamera || cameraMount == null)
                return;

            var sceneCamera = OwnerCameraRig.FindSceneCamera();
            if (sceneCamera == null)
            {
                // Retries after 0.25 s of unscaled time, so a pause doesn't stop the search. The
                // warning is logged once per missing stretch.
                nextCameraSearchAt = UnityEngine.Time.unscaledTimeAsDouble + 0.25;
                if (!missingCameraWarned)
                {
                    Debug.LogWarning(
                        $"{nameof(LocalPlayerAuthority)}: No scene main camera; waiting for camera arrival.",
                        this);
                    missingCameraWarned = true;
                }

                return;
            }

            // Re-arms the warning for the next time the camera goes missing.
            missingCameraWarned = false;
            nextCameraSearchAt = 0;
            ownerCameraRig = sceneCamera.transform;
            OwnerCameraRig.Follow(ownerCameraRig, cameraMount);
        }

        private void OnDisable()
        {
            ReleaseAudioListener();
        }

        /// <summary>오디오 리스너 가드를 해제한다.</summary>
        private void ReleaseAudioListener()
        {
            audioListenerGuard?.Dispose();
            audioListenerGuard = null;
        }

        private void CollectGatedBehaviours()
        {
            // Clearing drops destroyed or removed components. Children are found even when
            // inactive so they can be gated.
            gated.Clear();

            Add(GetComponent<PlayerMovement>());
            Add(GetComponent<PlayerLook>());
            Add(GetComponent<FirstPersonHands>());
            Add(GetComponent<PlayerLocomotionAnimator>());
            Add(GetComponent<PlayerDropController>());
            Add(GetComponent<PlayerRoadTileCarry>());
            Add(GetComponent<PlayerCorpseCarrier>());
            Add(GetComponent<PlayerEmote>());
            Add(GetComponent<PlayerFallRecovery>());
            Add(GetComponent<ResourceGatherer>());
            Add(GetComponent<PlayerWorkInput>());

            // 손에 든 것을 월드에 내놓는 스포너.
            Add(GetComponent<ItemSpawner>());

            // 자식에 붙은 상호작용기들 — 꺼져 있어도 수집한다.
            Add(GetComponentInChildren<InteractionDetector>(true));
            Add(GetComponentInChildren<PlayerInteractor>(true));
            Add(GetComponentInChildren<InteractionHighlighter>(true));
            Add(GetComponentInChildren<BridgeInstaller>(true));

            // 도로 설치·검증·배치 모드·입력·회수.
            Add(GetComponentInChildren<RoadInstaller>(true));
            Add(GetComponentInChildren<RoadPlacementValidator>(true));
            Add(GetComponentInChildren<RoadPlacementMode>(true));
            Add(GetComponentInChildren<RoadInputBinder>(true));
            Add(GetComponentInChildren<RoadRecoverer>(true));

            // 배치 미리보기와 회수 강조 표시.
            Add(GetComponentInChildren<RoadPlacementPreview>(true));
            Add(GetComponentInChildren<RoadRecoverHighlighter>(true));

            if (extraOwnerOnlyBehaviours == null) return;
            foreach (var behaviour in extraOwnerOnlyBehaviours) Add(behaviour);
        }

        private void Add(Behaviour behaviour)
        {
            // Dedupes, since extras may repeat entries from the default list.
            if (behaviour != null && !gated.Contains(behaviour))
                gated.Add(behaviour);
        }

        private void Apply(bool isOwner)
        {
            // Stored before the execution check, so an executed owner still counts as
            // owner-enabled while the gated components stay off.
            ownerControlsEnabled = isOwner;
            // 처형된 플레이어는 소유자라도 조작 컴포넌트를 켜지 않는다.
            var executionState = GetComponent<PlayerExecutionState>();
            var executionGone = executionState is { IsExecuted: true };

            foreach (var behaviour in gated)
                behaviour.enabled = isOwner && !executionGone;

            // Owner-only objects and hidden renderers ignore execution. They follow ownership
            // alone.
            if (ownerOnlyObjects != null)
            {
                foreach (var go in ownerOnlyObjects)
                    if (go != null) go.SetActive(isOwner);
            }

            if (hiddenForOwner == null) return;

            foreach (var renderer in hiddenForOwner)
                if (renderer != null) renderer.enabled = !isOwner;
        }

        /// <summary>외부 컴포넌트가 상태를 바꾼 직후 조종 상태를 다시 계산한다.</summary>
        public void RefreshControlState()
        {
            CollectGatedBehaviours();
            // Uses CanControl rather than IsLocalOwner, and leaves the camera alone.
            Apply(PlayerOwnership.CanControl(this) && !WaitingRoom);
        }
    }
}
