// Stand-in for Unity's Camera: view state with real projection math (screen, viewport and world conversions).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    [Flags]
    public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }

        internal static readonly List<Camera> Live = new List<Camera>();

        /// <summary>
        /// Nothing clears these overrides once a setter fills them; this stub lacks Unity's
        /// ResetAspect, ResetProjectionMatrix and ResetWorldToCameraMatrix, so a set value stays
        /// fixed.
        /// </summary>
        private float? m_Aspect;
        private Matrix4x4? m_Projection;
        private Matrix4x4? m_WorldToCamera;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public CameraType cameraType { get; set; } = CameraType.Game;

        public static Camera current { get; internal set; }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Live)
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> r = new List<Camera>();
                foreach (Camera c in Live) if (c != null && c.isActiveAndEnabled) r.Add(c);
                return r.ToArray();
            }
        }

        internal override void OnEngineAttached()
        {
            base.OnEngineAttached();
            if (!Live.Contains(this)) Live.Add(this);
            RenderPipelineManager.EnsureRendering();
        }
        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            if (!Live.Contains(this)) Live.Add(this);
            RenderPipelineManager.EnsureRendering();
        }
        internal override void OnEngineDestroyed()
        {
            base.OnEngineDestroyed();
            Live.Remove(this);
        }

        public int pixelWidth => Math.Max(1, (int)Math.Round(TargetWidth * rect.width));
        public int pixelHeight => Math.Max(1, (int)Math.Round(TargetHeight * rect.height));
        private float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect
        {
            get => new Rect(rect.x * TargetWidth, rect.y * TargetHeight, pixelWidth, pixelHeight);
            set => rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
        }
        public float aspect
        {
            get => m_Aspect ?? pixelWidth / (float)pixelHeight;
            set => m_Aspect = value;
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_WorldToCamera.HasValue) return m_WorldToCamera.Value;
                Matrix4x4 camToWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * camToWorld.inverse;
            }
            set => m_WorldToCamera = value;
        }
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }
        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            // Lengyel's oblique near-plane clipping, in camera space.
            Matrix4x4 p = projectionMatrix;
            Vector4 q = p.inverse * new Vector4(Math.Sign(clipPlane.x), Math.Sign(clipPlane.y), 1f, 1f);
            Vector4 c = clipPlane * (2f / Vector4.Dot(clipPlane, q));
            p.m20 = c.x - p.m30;
            p.m21 = c.y - p.m31;
            p.m22 = c.z - p.m32;
            p.m23 = c.w - p.m33;
            return p;
        }

        // ---- conversions ----
        public Vector3 WorldToViewportPoint(Vector3 position) => WorldToViewportPoint(position, MonoOrStereoscopicEye.Mono);
        /// <summary>
        /// The eye argument is ignored here and in the other eye overloads, so every eye gives the
        /// Mono result; in Unity it picks that stereo eye's view and projection matrices.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
            float w = clip.w;
            if (Math.Abs(w) < 1e-12f) w = 1e-12f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => WorldToScreenPoint(position, MonoOrStereoscopicEye.Mono);
        public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) => ViewportToWorldPoint(position, MonoOrStereoscopicEye.Mono);
        public Vector3 ViewportToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye)
        {
            // Camera-space point at distance z in front of the camera.
            Matrix4x4 invProj = projectionMatrix.inverse;
            float ndcX = position.x * 2f - 1f, ndcY = position.y * 2f - 1f;
            Vector4 nearH = invProj * new Vector4(ndcX, ndcY, -1f, 1f);
            Vector3 nearP = new Vector3(nearH.x / nearH.w, nearH.y / nearH.w, nearH.z / nearH.w);
            Vector4 farH = invProj * new Vector4(ndcX, ndcY, 1f, 1f);
            Vector3 farP = new Vector3(farH.x / farH.w, farH.y / farH.w, farH.z / farH.w);
            Vector3 camPoint;
            float dz = farP.z - nearP.z;
            if (Math.Abs(dz) < 1e-12f) camPoint = nearP;
            else
            {
                float t = (-position.z - nearP.z) / dz;
                camPoint = nearP + (farP - nearP) * t;
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(camPoint);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 pos) => ViewportPointToRay(pos, MonoOrStereoscopicEye.Mono);
        public Ray ViewportPointToRay(Vector3 pos, MonoOrStereoscopicEye eye)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));
    }
}
