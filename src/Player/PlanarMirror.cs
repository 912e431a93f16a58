/*
 * Renders a planar reflection: a hidden camera, mirrored across this object's plane, draws into a
 * square HDR RenderTexture that is set as _ReflectionTex on the mirror's shared material.
 * LateUpdate re-poses that camera from Camera.main on each advancing frame. The render pipeline's
 * begin and end callbacks then act only for the reflection camera: they invert culling, hide every
 * renderer under this object's root and reveal hidden bodies, and restore all of it once the
 * reflection camera has finished. OnDisable also restores, so nothing stays hidden when rendering
 * stops.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Player
{
    /// <summary>
    /// 거울을 RenderTexture에 한 번 더 그린 뒤, 거울 면에 투영해 표시한다.
    /// 프로젝터 두 대를 곱하는 방식은 반사의 반사를 그려 상이 안쪽으로 겹쳐 보였다.
    /// </summary>
        [RequireComponent(typeof(Renderer))]
    public class PlanarMirror : MonoBehaviour
    {
        private static readonly int ReflectionTexId = Shader.PropertyToID("_ReflectionTex");

        [Header("Quality")]
        [Tooltip("반사 텍스처 한 변의 크기(픽셀).")]
        [SerializeField] private int textureSize = 1024;
        [Tooltip("거울 면보다 살짝 앞에서 잘라낸다. 0이면 면과 같은 높이의 물체가 깜빡인다.")]
        [SerializeField] private float clipPlaneOffset = 0.02f;
        [Tooltip("반사에 담을 레이어.")]
        [SerializeField] private LayerMask reflectionLayers = ~0;
        [Tooltip("1인칭에서 숨겨진 본인 몸을 거울에는 보이게 한다.")]
        [SerializeField] private bool revealHiddenBodies = true;

        [Header("Behaviour")]
        [Tooltip("거울 면의 법선이 반대라면 켠다. Quad 프리미티브는 메시에 따라 방향이 다르다.")]
        [SerializeField] private bool flipNormal;

        /// <summary>
        /// Helper that temporarily shows bodies hidden in first person; TrackedBodyCount exposes
        /// how many it tracks.
        /// </summary>
        private readonly FirstPersonBodyReveal bodyReveal = new FirstPersonBodyReveal();

        private Renderer mirrorRenderer;
        private Camera reflectionCamera;
        private RenderTexture reflectionTexture;
        /// <summary>
        /// Collected once in Awake from the whole root hierarchy, inactive objects included; the
        /// mirror's own renderer is part of it, so the mirror is not drawn into its own reflection.
        /// </summary>
        private Renderer[] ownRenderers = Array.Empty<Renderer>();
        /// <summary>
        /// Parallel to ownRenderers, index for index, holding each renderer's enabled state from
        /// just before it was hidden.
        /// </summary>
        private bool[] ownRendererWasEnabled = Array.Empty<bool>();
        /// <summary>
        /// Set only while renderers are hidden, so a restore without a prior hide cannot overwrite
        /// enabled states with stale saved values.
        /// </summary>
        private bool ownRenderersHidden;

        public int TrackedBodyCount => bodyReveal.TrackedCount;

        private Vector3 MirrorNormal => flipNormal ? -transform.forward : transform.forward;
        public Camera ReflectionCamera => reflectionCamera;
        public RenderTexture ReflectionTexture => reflectionTexture;

        private void Awake()
        {
            mirrorRenderer = GetComponent<Renderer>();
            ownRenderers = transform.root.GetComponentsInChildren<Renderer>(true);
            ownRendererWasEnabled = new bool[ownRenderers.Length];
            EnsureReflectionCamera();

            if (revealHiddenBodies)
                bodyReveal.CollectAllPlayers();
        }

        private void OnEnable()
        {
            RenderPipelineManager.beginCameraRendering += HandleBeginCameraRendering;
            RenderPipelineManager.endCameraRendering += HandleEndCameraRendering;
            if (reflectionCamera != null) reflectionCamera.enabled = true;
        }

        private void OnDisable()
        {
            RenderPipelineManager.beginCameraRendering -= HandleBeginCameraRendering;
            RenderPipelineManager.endCameraRendering -= HandleEndCameraRendering;
            if (reflectionCamera != null) reflectionCamera.enabled = false;
            bodyReveal.Restore();
            RestoreMirrorRenderer();
        }

        private void OnDestroy()
        {
            if (reflectionTexture != null)
            {
                reflectionTexture.Release();
                DestroyImmediate(reflectionTexture);
                reflectionTexture = null;
            }
            if (reflectionCamera != null)
            {
                // The camera object is hidden and not saved with the scene, so it has to be
                // destroyed explicitly here.
                DestroyImmediate(reflectionCamera.gameObject);
                reflectionCamera = null;
            }
        }

        private void EnsureReflectionCamera()
        {
            // The texture is rebuilt only when it is missing or its size no longer matches
            // textureSize.
            if (reflectionTexture == null || reflectionTexture.width != textureSize
                || reflectionTexture.height != textureSize)
            {
                if (reflectionTexture != null)
                {
                    reflectionTexture.Release();
                    DestroyImmediate(reflectionTexture);
                }

                // 24-bit depth buffer and HDR colour, without MSAA.
                reflectionTexture = new RenderTexture(textureSize, textureSize, 24,
                    RenderTextureFormat.DefaultHDR)
                {
                    name = name + "_Reflection",
                    antiAliasing = 1
                };
                reflectionTexture.Create();
            }

            if (reflectionCamera == null)
            {
                GameObject camObject = new GameObject(name + "_ReflectionCamera")
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                reflectionCamera = camObject.AddComponent<Camera>();
                reflectionCamera.cameraType = CameraType.Game;
            }

            reflectionCamera.targetTexture = reflectionTexture;
            reflectionCamera.cullingMask = reflectionLayers.value;
            // The camera's enabled state follows this component's, as OnEnable and OnDisable also
            // keep it.
            reflectionCamera.enabled = enabled;

            // 예전 방식은 거울 머티리얼 프로퍼티 블록에 텍스처를 패치했다.
            // 이제 ShaderGraph Sample Texture 2D가 _ReflectionTex를 직접 읽으므로
            // 프로퍼티 블록을 비워 ShaderGraph material -> SharedSettings -> 공용 기본값
            // 또는 명시적으로 할당된 Texture2D 폴백 계약을 그대로 따른다.
            mirrorRenderer.SetPropertyBlock(null);
            // Setting the texture on sharedMaterial affects every renderer that uses the same
            // material asset.
            mirrorRenderer.sharedMaterial.SetTexture(ReflectionTexId, reflectionTexture);
        }

        private void LateUpdate()
        {
            // While SimulationTime.Advancing is false, the reflection camera keeps its last pose.
            if (!Core.SimulationTime.Advancing)
                return;
            SyncToCamera(Camera.main);
        }

        /// <summary>플레이어 카메라 하나를 근거로 반사 카메라를 맞춘 뒤 그 자리에서 찍는다.</summary>
        public void SyncToCamera(Camera source)
        {
            if (source == null || reflectionCamera == null)
                return;

            // A depth 100 below the source makes the reflection render first, so the texture is
            // ready before the player camera draws the mirror.
            reflectionCamera.depth = source.depth - 100f;

            Vector3 planePoint = transform.position;
            Vector3 planeNormal = MirrorNormal;
            // Plane n·p + d = 0, pushed along the normal by the offset; e.g. normal (0,0,1),
            // mirror at z=2, offset 0.02 gives d = -2.02, mirroring about z = 2.02.
            float d = -Vector3.Dot(planeNormal, planePoint) - clipPlaneOffset;
            Matrix4x4 reflection = CalculateReflectionMatrix(
                new Vector4(planeNormal.x, planeNormal.y, planeNormal.z, d));

            // The rotation is copied unreflected because the view matrix set next is what actually
            // defines the reflected view.
            reflectionCamera.transform.SetPositionAndRotation(
                reflection.MultiplyPoint(source.transform.position), source.transform.rotation);
            // World points are mirrored first and then seen through the source camera's view.
            reflectionCamera.worldToCameraMatrix = source.worldToCameraMatrix * reflection;

            Vector4 clipPlane = CameraSpacePlane(reflectionCamera, planePoint, planeNormal);
            // An oblique projection turns the mirror plane into the near plane, so objects behind
            // the mirror are not drawn into the reflection.
            reflectionCamera.projectionMatrix = source.CalculateObliqueMatrix(clipPlane);

            reflectionCamera.fieldOfView = source.fieldOfView;
            reflectionCamera.nearClipPlane = source.nearClipPlane;
            reflectionCamera.farClipPlane = source.farClipPlane;
            reflectionCamera.orthographic = false;
            // The aspect matches the square reflection texture.
            reflectionCamera.aspect = 1f;
        }

        // 반사 카메라가 그릴 때만 끈다.
        // 오브젝트를 끄면 그 오브젝트가 거울에서도 사라졌다.
        private void HandleBeginCameraRendering(ScriptableRenderContext context, Camera rendering)
        {
            // These callbacks fire for every camera, so anything other than the reflection camera
            // is ignored.
            if (rendering != reflectionCamera)
                return;

            // 반사 행렬은 수학적으로 우손 좌표를 뒤집는다.
            // 컬링을 뒤집지 않으면 반사 카메라가 불투명체의 뒷면만 골라 거울에 남긴다.
            GL.invertCulling = true;
            for (int i = 0; i < ownRenderers.Length; i++)
            {
                Renderer renderer = ownRenderers[i];
                if (renderer == null) continue;
                // The state before hiding is recorded, so the end callback restores exactly what
                // was enabled before.
                ownRendererWasEnabled[i] = renderer.enabled;
                renderer.enabled = false;
            }
            ownRenderersHidden = true;
            if (revealHiddenBodies)
                bodyReveal.Reveal();
        }

        private void HandleEndCameraRendering(ScriptableRenderContext context, Camera rendering)
        {
            if (rendering != reflectionCamera)
                return;

            // Culling is reset here so cameras rendered after the reflection are unaffected.
            GL.invertCulling = false;

            RestoreMirrorRenderer();
            bodyReveal.Restore();
        }

        private void RestoreMirrorRenderer()
        {
            if (!ownRenderersHidden) return;
            ownRenderersHidden = false;
            for (int i = 0; i < ownRenderers.Length; i++)
            {
                Renderer renderer = ownRenderers[i];
                if (renderer != null) renderer.enabled = ownRendererWasEnabled[i];
            }
        }

        /// <summary>평면 (a,b,c,d)에 대한 거울 행렬.</summary>
        private static Matrix4x4 CalculateReflectionMatrix(Vector4 plane)
        {
            // Implements p' = p - 2(n·p + d)n for a unit normal. Example: the plane y = 1 is
            // (0,1,0,-1), giving m11 = -1 and m13 = 2, so the point y = 3 maps to -3 + 2 = -1. The
            // bottom row stays identity.
            Matrix4x4 m = Matrix4x4.identity;
            m.m00 = 1f - 2f * plane.x * plane.x;
            m.m01 = -2f * plane.x * plane.y;
            m.m02 = -2f * plane.x * plane.z;
            m.m03 = -2f * plane.x * plane.w;

            m.m10 = -2f * plane.y * plane.x;
            m.m11 = 1f - 2f * plane.y * plane.y;
            m.m12 = -2f * plane.y * plane.z;
            m.m13 = -2f * plane.y * plane.w;

            m.m20 = -2f * plane.z * plane.x;
            m.m21 = -2f * plane.z * plane.y;
            m.m22 = 1f - 2f * plane.z * plane.z;
            m.m23 = -2f * plane.z * plane.w;
            return m;
        }

        private Vector4 CameraSpacePlane(Camera cam, Vector3 pos, Vector3 normal)
        {
            // The point is shifted by the same offset as the reflection plane.
            Vector3 offsetPos = pos + normal * clipPlaneOffset;
            Matrix4x4 m = cam.worldToCameraMatrix;
            Vector3 cpos = m.MultiplyPoint(offsetPos);
            Vector3 cnormal = m.MultiplyVector(normal).normalized;
            // The w component makes the camera-space plane pass through the shifted point.
            return new Vector4(cnormal.x, cnormal.y, cnormal.z,
                -Vector3.Dot(cpos, cnormal));
        }

        private void OnValidate()
        {
            // Rounds to the nearest power of two within 128..4096; e.g. 1000 becomes 1024, 5000
            // becomes 4096, and 50 becomes 64 and then 128.
            textureSize = Mathf.Clamp(Mathf.ClosestPowerOfTwo(textureSize), 128, 4096);
        }
    }
}
