/*
 * Drives the local player's camera: look input from the bound input manager updates yaw and pitch,
 * and each LateUpdate, while simulation advances, puts the pivot at the active profile's height
 * and rotation, pulls the view back along it, and shortens that pull against obstacles. The
 * distance the camera ends up at decides whether the player's body is drawn or cast as shadow
 * only, and a bow-pose multiplier is laid over the field of view. OnEnable and OnDisable pair up
 * subscriptions to settings, input and render-pipeline camera callbacks. The begin and end
 * rendering callbacks reduce a carried corpse to shadows for the view camera's render only. Remote
 * or executed players get no view changes.
 */
using System;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

namespace CallaDex.Player
{
    // Mouse look for the local player, in first-person or third-person view.
    [DefaultExecutionOrder(40)]
    public class PlayerLook : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private InputManager inputManager;
        /// <summary>
        /// Rotated to (pitch, yaw) and raised to the profile's pivot height; the camera is placed
        /// behind it along its negative forward.
        /// </summary>
        [SerializeField] private Transform cameraPivot;
        /// <summary>
        /// Optional; when null, ViewTransform falls back to the pivot and ApplyView moves nothing
        /// besides the pivot.
        /// </summary>
        [SerializeField] private Transform cameraTransform;
        [SerializeField] private Renderer bodyRenderer;
        [SerializeField] private CameraConfig config;
        [SerializeField] private bool startInThirdPerson;
        [SerializeField] private bool lockCursor = true;
        private readonly CameraViewState viewState = new CameraViewState();
        private readonly CameraObstacleResolver obstacles = new CameraObstacleResolver();
        /// <summary>
        /// Original shadow mode of each carried-corpse renderer while it is reduced to shadows for
        /// one camera render; emptied after that render.
        /// </summary>
        private readonly Dictionary<Renderer, ShadowCastingMode> hiddenCarriedBody = new Dictionary<Renderer, ShadowCastingMode>();
        /// <summary>
        /// The manager whose OnLookInput is subscribed; null means look input is not yet bound.
        /// </summary>
        private InputManager boundInputManager;
        private InputAction viewToggleAction;
        /// <summary>
        /// Made lazily by Settings when no config is assigned, and destroyed in OnDestroy.
        /// </summary>
        private CameraConfig fallbackConfig;
        private Camera viewCamera;
        /// <summary>
        /// Camera and multiplier from the last bow zoom, kept so the next call can divide the zoom
        /// back out; 1 means no zoom is applied.
        /// </summary>
        private Camera bowFovCamera;
        private float bowFovApplied = 1f;
        private float yaw;
        private float pitch;
        /// <summary>
        /// Pivot-to-camera distance after obstacle resolution, compared with HideBodyBelow to
        /// decide body and corpse visibility.
        /// </summary>
        private float placedDistance;
        private bool initialized;
        /// <summary>
        /// Set when the body renderer's original state is captured; cleared by RestoreBody so the
        /// next change captures again.
        /// </summary>
        private bool bodyStateCaptured;
        private bool originalBodyEnabled;
        private bool originalUpdateWhenOffscreen;
        private ShadowCastingMode originalBodyShadows;

        /// <summary>
        /// Raised after each accepted look input with the pitch the view state left; ApplyView may
        /// clamp it further.
        /// </summary>
        public event Action<float> OnPitchChanged;

        private void Awake()
        {
            SceneObjects<PlayerLook>.Register(this);
        }

        public CameraConfig Settings
        {
            get
            {
                if (config != null) return config;
                return fallbackConfig != null ? fallbackConfig : fallbackConfig = CameraConfig.CreateDefault();
            }
        }
        /// <summary>
        /// Before initialization this answers from startInThirdPerson, so queries made before
        /// OnEnable match the starting view.
        /// </summary>
        public bool IsFirstPerson => initialized ? !viewState.ThirdPerson : !startInThirdPerson;
        public float Pitch => pitch;
        public float Yaw => yaw;
        public float SensitivityMultiplier => viewState.SensitivityMultiplier;
        public bool InvertY => viewState.InvertY;
        public Renderer BodyRenderer => bodyRenderer;
        public Transform ViewTransform => cameraTransform != null ? cameraTransform : cameraPivot;
        public Vector3 LookForward => cameraPivot != null ? cameraPivot.forward : transform.forward;
        /// <summary>
        /// Ignores pitch: with yaw 90 this is world +X whatever the camera's tilt, unlike
        /// LookForward.
        /// </summary>
        public Vector3 PlanarForward => Quaternion.Euler(0f, yaw, 0f) * Vector3.forward;
        public Vector3 PlanarRight => Quaternion.Euler(0f, yaw, 0f) * Vector3.right;
        /// <summary>
        /// Looked up on every access; a missing component counts as not executed in the checks
        /// below.
        /// </summary>
        private PlayerExecutionState Execution => GetComponent<PlayerExecutionState>();
        private bool ControlsLocalView => PlayerOwnership.CanControl(this);
        private bool CanChangeView => ControlsLocalView && (Execution == null || !Execution.IsExecuted);
        public bool WantsCursorLock => isActiveAndEnabled && CanChangeView && lockCursor;

        /// <summary>
        /// Runs once; yaw is seeded from the body's current heading so the camera starts facing
        /// where the player faces. Called from several entry points because SetThirdPerson or input
        /// can arrive before OnEnable.
        /// </summary>
        private void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            yaw = transform.eulerAngles.y;
            viewState.SetThirdPerson(startInThirdPerson);
        }

        private void OnEnable()
        {
            EnsureInitialized();
            ApplySettings();
            GameSettings.Changed += ApplySettings;
            // Render callbacks are subscribed for every instance; the handlers themselves filter
            // to the local view camera.
            RenderPipelineManager.beginCameraRendering += HideCarriedBodyForView;
            RenderPipelineManager.endCameraRendering += RestoreCarriedBodyAfterView;
            // Remote players stop here with no input binding and no cursor update.
            if (!ControlsLocalView) return;
            BindInput();
            if (CanChangeView) ApplyView();
            CursorPolicy.Refresh();
        }

        /// <summary>
        /// Safe to call repeatedly; LateUpdate calls it each frame so a manager or toggle action
        /// that appears later still gets bound.
        /// </summary>
        private void BindInput()
        {
            if (boundInputManager == null)
            {
                // A toggle action left from an earlier manager is dropped before binding a new
                // one.
                ReleaseToggleAction();
                boundInputManager = InputManager.Resolve(inputManager);
                if (boundInputManager == null) return;
                boundInputManager.OnLookInput += HandleLookInput;
            }
            // The toggle action is bound independently and retried on later calls if it was not
            // found yet.
            if (viewToggleAction != null) return;
            InputAction action = boundInputManager.FindPresentationAction("Player/ViewToggle");
            if (action == null) return;
            viewToggleAction = action;
            viewToggleAction.performed += HandleViewToggle;
        }

        private void ReleaseToggleAction()
        {
            if (viewToggleAction == null) return;
            viewToggleAction.performed -= HandleViewToggle;
            viewToggleAction = null;
        }

        private void OnDisable()
        {
            // Divides out the bow zoom so the camera returns to its own FOV, e.g. 48 with a 0.8
            // multiplier goes back to 60.
            if (bowFovCamera != null) bowFovCamera.fieldOfView /= bowFovApplied;
            bowFovCamera = null;
            bowFovApplied = 1f;
            GameSettings.Changed -= ApplySettings;
            RenderPipelineManager.beginCameraRendering -= HideCarriedBodyForView;
            RenderPipelineManager.endCameraRendering -= RestoreCarriedBodyAfterView;
            RestoreCarriedBody();
            if (boundInputManager != null) boundInputManager.OnLookInput -= HandleLookInput;
            boundInputManager = null;
            ReleaseToggleAction();
            RestoreBody();
            if (ControlsLocalView) CursorPolicy.Refresh();
        }

        private void OnDestroy()
        {
            SceneObjects<PlayerLook>.Unregister(this);
            obstacles.Dispose();
            // The fallback config exists only if Settings was read without an assigned config.
            if (fallbackConfig == null) return;
            if (Application.isPlaying) Destroy(fallbackConfig);
            else DestroyImmediate(fallbackConfig);
        }

        public void ApplyLookPreferences(float sensitivityMultiplier, bool invertY)
        {
            viewState.SetPreferences(sensitivityMultiplier, invertY);
        }

        private void ApplySettings()
        {
            GameSettings.Values values = GameSettings.Current;
            ApplyLookPreferences(values.sensitivityMultiplier, values.invertY);
        }

        public void SetThirdPerson(bool value)
        {
            EnsureInitialized();
            // When the view can't change, the request is dropped rather than stored.
            if (!CanChangeView) return;
            viewState.SetThirdPerson(value);
            ApplyView();
        }

        public void ToggleView()
        {
            if (InputManager.GameplayBlocked || TeamSignal.WheelOpen) return;
            // Passing the current first-person flag flips the view: first person asks for third,
            // and the reverse.
            SetThirdPerson(IsFirstPerson);
        }

        private void HandleViewToggle(InputAction.CallbackContext context)
        {
            ToggleView();
        }

        private void HandleLookInput(Vector2 delta)
        {
            // Look input is discarded while gameplay is blocked, the team wheel is open, or the
            // player is executed or remote.
            if (!CanChangeView || InputManager.GameplayBlocked || TeamSignal.WheelOpen) return;
            EnsureInitialized();
            // The current view's profile supplies the look parameters; yaw and pitch are updated
            // in place.
            viewState.ApplyLook(Settings.View(viewState.ThirdPerson), delta.x, delta.y, ref yaw, ref pitch);
            OnPitchChanged?.Invoke(pitch);
        }

        private void LateUpdate()
        {
            // While simulation time is not advancing the camera stays where it was.
            if (!SimulationTime.Advancing) return;
            if (!ControlsLocalView) return;
            EnsureInitialized();
            BindInput();
            if (Execution != null && Execution.IsExecuted) return;
            ApplyView();
        }

        private void ApplyView()
        {
            if (cameraPivot == null || !ControlsLocalView) return;
            CameraViewProfile profile = Settings.View(viewState.ThirdPerson);
            // Clamped here too, so switching to a profile with tighter limits pulls pitch into its
            // range.
            pitch = Mathf.Clamp(pitch, profile.minPitch, profile.maxPitch);
            Vector3 local = cameraPivot.localPosition;
            // Only the height changes; the pivot's local x and z are kept.
            local.y = profile.PivotHeight;
            cameraPivot.localPosition = local;
            cameraPivot.rotation = Quaternion.Euler(pitch, yaw, 0f);
            Camera lens = ResolveCamera();
            // Example: pivot at (0, 1.6, 0) facing +Z with Distance 3 gives desired (0, 1.6, -3)
            // before obstacles shorten it.
            Vector3 desired = cameraPivot.position - cameraPivot.forward * profile.Distance;
            Vector3 position = ResolveCameraPosition(cameraPivot.position, desired, lens, profile.Fov, CarriedTransform());
            placedDistance = Vector3.Distance(cameraPivot.position, position);
            Transform viewTransform = ViewTransform;
            // When the view transform is the pivot itself it is not repositioned, since moving it
            // would also move the pivot.
            if (viewTransform != null && viewTransform != cameraPivot) viewTransform.SetPositionAndRotation(position, cameraPivot.rotation);
            // The body draws normally only in third person with the camera at least HideBodyBelow
            // away; a wall pushing the camera in switches it to shadows only.
            ApplyBodyVisibility(!IsFirstPerson && placedDistance >= Settings.HideBodyBelow);
            ApplyBowFov(lens, profile.Fov);
        }

        // Applies the bow pose zoom on top of the camera's own field of view. The
        // multiplier applied last time is divided out first, so the zoom never
        // compounds from frame to frame.
        private void ApplyBowFov(Camera camera, float profileFov)
        {
            if (camera == null) return;
            // With the override the profile FOV is the base; otherwise the camera's current FOV is
            // un-zoomed, but only if the last multiplier went to this same camera, e.g. 45 after
            // 0.75 gives 60.
            float authored = Settings.OverrideFieldOfView ? profileFov
                : camera.fieldOfView / (bowFovCamera == camera ? bowFovApplied : 1f);
            bowFovCamera = camera;
            BowPosePresenter pose = GetComponent<BowPosePresenter>();
            // No BowPosePresenter means a multiplier of 1, which leaves the base FOV unchanged.
            bowFovApplied = pose != null ? pose.FovMultiplier : 1f;
            camera.fieldOfView = authored * bowFovApplied;
        }

        private float ClearDistance(CameraConfig settings, float requested)
        {
            if (cameraPivot == null || !settings.AvoidClipping) return requested;
            return ClearDistanceFrom(cameraPivot.position, -cameraPivot.forward, requested, settings, CarriedTransform());
        }

        private Vector3 ResolveCameraPosition(Vector3 origin, Vector3 desired, Camera camera, float fov, Transform ignored)
        {
            // With clipping avoidance off, the desired point is used as is, even inside walls.
            if (!Settings.AvoidClipping) return desired;
            // The probe uses the profile FOV when overriding or when no camera exists, otherwise
            // the camera's current FOV.
            float lensFov = Settings.OverrideFieldOfView || camera == null ? fov : camera.fieldOfView;
            float radius = CameraObstacleResolver.Radius(camera, Settings.ProbeRadius, lensFov);
            return obstacles.Resolve(
                origin,
                desired,
                radius,
                Settings.Padding,
                (int)Settings.Blockers,
                transform,
                ignored);
        }

        /// <summary>
        /// Sphere-casts from origin and keeps the nearest hit not on this player or the ignored
        /// object, minus padding and floored at zero; e.g. requested 3, hit at 2, padding 0.2 gives
        /// 1.8.
        /// </summary>
        private float ClearDistanceFrom(Vector3 origin, Vector3 direction, float requested, CameraConfig settings, Transform ignored)
        {
            RaycastHit[] hits = Physics.SphereCastAll(
                origin,
                settings.ProbeRadius,
                direction,
                requested,
                (int)settings.Blockers,
                QueryTriggerInteraction.Ignore);
            float distance = requested;
            foreach (RaycastHit hit in hits)
            {
                Transform hitTransform = hit.collider.transform;
                if (hitTransform.IsChildOf(transform)) continue;
                if (ignored != null && hitTransform.IsChildOf(ignored)) continue;
                distance = Mathf.Min(distance, Mathf.Max(0f, hit.distance - settings.Padding));
            }
            return distance;
        }

        /// <summary>
        /// A null carrier gives a null ignored transform.
        /// </summary>
        public Vector3 GetDownedThirdPersonPosition(Vector3 focus, Quaternion rotation, PlayerCorpseCarrier carrier)
        {
            return GetDownedThirdPersonPosition(focus, rotation, carrier != null ? carrier.transform : null);
        }

        /// <summary>
        /// Places the camera ThirdPersonDistance behind focus along rotation and resolves
        /// obstacles, always with the third-person profile's FOV.
        /// </summary>
        public Vector3 GetDownedThirdPersonPosition(Vector3 focus, Quaternion rotation, Transform ignored)
        {
            Vector3 backward = rotation * Vector3.back;
            Vector3 desired = focus + backward * Settings.ThirdPersonDistance;
            return ResolveCameraPosition(
                focus,
                desired,
                ResolveCamera(),
                Settings.View(true).Fov,
                ignored);
        }

        // Applies the downed player's own camera to the local client.
        public void ApplyDownedView(Vector3 position, Quaternion rotation, bool thirdPerson = false)
        {
            // Remote players' views are left alone.
            if (!ControlsLocalView) return;
            Transform viewTransform = ViewTransform;
            if (viewTransform != null)
                viewTransform.SetPositionAndRotation(position, rotation);
            // Body visibility follows the thirdPerson flag alone here, with no distance check.
            ApplyBodyVisibility(thirdPerson);
            Camera camera = ResolveCamera();
            ApplyBowFov(camera, Settings.View(thirdPerson).Fov);
        }

        // The camera on the view transform, or the scene camera when it has none.
        private Camera ResolveCamera()
        {
            // Cached until that camera becomes inactive or disabled, then looked up again; remote
            // players get none.
            if (!ControlsLocalView) return null;
            if (viewCamera != null && viewCamera.isActiveAndEnabled) return viewCamera;
            viewCamera = ViewTransform != null ? ViewTransform.GetComponent<Camera>() : null;
            if (viewCamera == null) viewCamera = OwnerCameraRig.FindSceneCamera();
            return viewCamera;
        }

        /// <summary>
        /// The renderer stays enabled even when hidden so its shadows still cast; originals are
        /// captured on the first call only.
        /// </summary>
        private void ApplyBodyVisibility(bool show)
        {
            if (bodyRenderer == null) return;
            if (!bodyStateCaptured)
            {
                originalBodyEnabled = bodyRenderer.enabled;
                originalBodyShadows = bodyRenderer.shadowCastingMode;
                originalUpdateWhenOffscreen = bodyRenderer is SkinnedMeshRenderer skinned && skinned.updateWhenOffscreen;
                bodyStateCaptured = true;
            }
            bodyRenderer.enabled = true;
            bodyRenderer.shadowCastingMode = show ? originalBodyShadows : ShadowCastingMode.ShadowsOnly;
            if (bodyRenderer is SkinnedMeshRenderer skinnedRenderer)
                skinnedRenderer.updateWhenOffscreen = !show || originalUpdateWhenOffscreen;
        }

        /// <summary>
        /// Puts back the captured state and clears the flag, so a later change captures fresh
        /// originals.
        /// </summary>
        private void RestoreBody()
        {
            if (!bodyStateCaptured || bodyRenderer == null) return;
            bodyRenderer.enabled = originalBodyEnabled;
            bodyRenderer.shadowCastingMode = originalBodyShadows;
            if (bodyRenderer is SkinnedMeshRenderer skinnedRenderer)
                skinnedRenderer.updateWhenOffscreen = originalUpdateWhenOffscreen;
            bodyStateCaptured = false;
        }

        // The carried corpse is a separate renderer tree, so only that tree is
        // reduced to shadows for this camera while the view is close.
        private void HideCarriedBodyForView(ScriptableRenderContext context, Camera camera)
        {
            // Acts only for the local view camera of a player who is not executed.
            if (!ControlsLocalView || Execution != null && Execution.IsExecuted || camera != ResolveCamera()) return;
            // In third person at a normal distance the carried corpse stays fully visible.
            if (!IsFirstPerson && placedDistance >= Settings.HideBodyBelow) return;
            PlayerCorpseCarrier carrier = GetComponent<PlayerCorpseCarrier>();
            PlayerCorpse carried = carrier != null ? carrier.CarriedCorpse : null;
            if (carried == null) return;
            // Only skinned mesh renderers of the corpse are reduced; the first recorded mode is
            // kept if one repeats.
            foreach (SkinnedMeshRenderer renderer in carried.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if (!hiddenCarriedBody.ContainsKey(renderer))
                    hiddenCarriedBody.Add(renderer, renderer.shadowCastingMode);
                renderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
            }
        }

        private Transform CarriedTransform()
        {
            PlayerCorpseCarrier carrier = GetComponent<PlayerCorpseCarrier>();
            PlayerCorpse carried = carrier != null ? carrier.CarriedCorpse : null;
            return carried != null ? carried.transform : null;
        }

        private void RestoreCarriedBodyAfterView(ScriptableRenderContext context, Camera camera)
        {
            // Pairs with the hide step, which only runs for this same view camera.
            if (camera == viewCamera) RestoreCarriedBody();
        }

        /// <summary>
        /// Destroyed renderers are skipped; clearing lets the next render record fresh originals.
        /// </summary>
        private void RestoreCarriedBody()
        {
            foreach (KeyValuePair<Renderer, ShadowCastingMode> pair in hiddenCarriedBody)
                if (pair.Key != null) pair.Key.shadowCastingMode = pair.Value;
            hiddenCarriedBody.Clear();
        }

        public void RestoreGameplayCursor()
        {
            CursorPolicy.Refresh();
        }
    }
}
