// Stand-in for UnityEngine.Rendering (SRP core): enums, the render pipeline events (raised by nothing, since nothing
// renders), Volume, lens flares and command buffers as state holders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, PlayStation4 = 13, XboxOne = 14, Metal = 16, OpenGLCore = 17, Direct3D12 = 18,
        Vulkan = 21, Switch = 22, XboxOneD3D12 = 23, GameCoreXboxOne = 24, GameCoreXboxSeries = 25, PlayStation5 = 26, PlayStation5NGGC = 27, WebGPU = 28
    }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }

    public struct ScriptableRenderContext
    {
    }

    // Nothing is drawn, but each frame after LateUpdate the active cameras "render" in depth order, raising these events.
    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera[]> beginFrameRendering;
        public static event Action<ScriptableRenderContext, Camera[]> endFrameRendering;
        public static event Action<ScriptableRenderContext, List<Camera>> beginContextRendering;
        public static event Action<ScriptableRenderContext, List<Camera>> endContextRendering;
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;

        internal static void EnsureRendering()
        {
            PlayerLoopHost.AfterLateUpdate -= RenderFrame;
            PlayerLoopHost.AfterLateUpdate += RenderFrame;
        }

        internal static void RenderFrame()
        {
            List<Camera> cameras = new List<Camera>(Camera.allCameras);
            if (cameras.Count == 0) return;
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            ScriptableRenderContext context = default;
            beginContextRendering?.Invoke(context, cameras);
            beginFrameRendering?.Invoke(context, cameras.ToArray());
            foreach (Camera camera in cameras)
            {
                if (camera == null || !camera.isActiveAndEnabled) continue;
                Camera.current = camera;
                try
                {
                    beginCameraRendering?.Invoke(context, camera);
                    endCameraRendering?.Invoke(context, camera);
                }
                catch (Exception e) { Debug.LogException(e, camera); }
                finally { Camera.current = null; }
            }
            endFrameRendering?.Invoke(context, cameras.ToArray());
            endContextRendering?.Invoke(context, cameras);
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
    }

    /// <summary>
    /// These fields only hold values. No VolumeManager exists here, so nothing registers or blends
    /// this Volume, unlike SRP, where an enabled Volume feeds the camera's settings.
    /// </summary>
    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public float priority;
        public float blendDistance;
        public float weight = 1f;
        public VolumeProfile sharedProfile;
        private VolumeProfile instance;
    }

    public sealed class LensFlareDataSRP : ScriptableObject { }

    public sealed class LensFlareComponentSRP : MonoBehaviour
    {
        public LensFlareDataSRP lensFlareData { get; set; }
        public float intensity { get; set; } = 1f;
        public bool attenuationByLightShape { get; set; } = true;
        public AnimationCurve radialScreenAttenuationCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
        public bool useOcclusion { get; set; }
        public float occlusionRadius { get; set; } = 0.1f;
        public uint sampleCount { get; set; } = 32;
        public float occlusionOffset { get; set; } = 0.05f;
        public float scale { get; set; } = 1f;
        public bool allowOffScreen { get; set; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum RenderPassEvent
    {
        BeforeRendering = 0, BeforeRenderingShadows = 50, AfterRenderingShadows = 100, BeforeRenderingPrePasses = 150, AfterRenderingPrePasses = 200,
        BeforeRenderingGbuffer = 210, AfterRenderingGbuffer = 220, BeforeRenderingDeferredLights = 230, AfterRenderingDeferredLights = 240,
        BeforeRenderingOpaques = 250, AfterRenderingOpaques = 300, BeforeRenderingSkybox = 350, AfterRenderingSkybox = 400,
        BeforeRenderingTransparents = 450, AfterRenderingTransparents = 500, BeforeRenderingPostProcessing = 550, AfterRenderingPostProcessing = 600,
        AfterRendering = 1000
    }

    public enum CameraRenderType { Base = 0, Overlay = 1 }

    public struct CameraData
    {
        public Camera camera;
        public CameraRenderType renderType;
        public bool isSceneViewCamera;
        public RenderTextureDescriptor cameraTargetDescriptor;
    }

    public struct RenderingData
    {
        public CameraData cameraData;
        public bool postProcessingEnabled;
    }

    public abstract class ScriptableRenderer
    {
        private readonly List<ScriptableRenderPass> queue = new List<ScriptableRenderPass>();
        /// <summary>
        /// Passes are only collected and never run, whereas URP executes enqueued passes each frame
        /// in renderPassEvent order.
        /// </summary>
        public void EnqueuePass(ScriptableRenderPass pass) { if (pass != null) queue.Add(pass); }
    }

    public abstract class ScriptableRenderPass
    {
        public RenderPassEvent renderPassEvent { get; set; } = RenderPassEvent.AfterRenderingOpaques;
    }

    public abstract class ScriptableRendererFeature : ScriptableObject, IDisposable
    {
        /// <summary>
        /// Nothing reads m_Active, so a disabled feature acts the same as an active one.
        /// </summary>
        [SerializeField] private bool m_Active = true;
        public abstract void Create();
        public abstract void AddRenderPasses(ScriptableRenderer renderer, ref RenderingData renderingData);
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) { }
    }
}
