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
    [Flags]
    public enum MeshUpdateFlags { Default = 0, DontValidateIndices = 1, DontResetBoneBounds = 2, DontNotifyMeshUsers = 4, DontRecalculateBounds = 8 }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum BlendOp { Add = 0, Subtract = 1, ReverseSubtract = 2, Min = 3, Max = 4 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
    [Flags]
    public enum ColorWriteMask { Alpha = 1, Blue = 2, Green = 4, Red = 8, All = 15 }
    public enum StencilOp { Keep = 0, Zero = 1, Replace = 2, IncrementSaturate = 3, DecrementSaturate = 4, Invert = 5, IncrementWrap = 6, DecrementWrap = 7 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }
    public enum VertexAttribute { Position = 0, Normal = 1, Tangent = 2, Color = 3, TexCoord0 = 4, TexCoord1 = 5, TexCoord2 = 6, TexCoord3 = 7, BlendWeight = 12, BlendIndices = 13 }
    public enum VertexAttributeFormat { Float32 = 0, Float16 = 1, UNorm8 = 2, SNorm8 = 3, UNorm16 = 4, SNorm16 = 5, UInt8 = 6, SInt8 = 7, UInt16 = 8, SInt16 = 9, UInt32 = 10, SInt32 = 11 }

    public struct VertexAttributeDescriptor
    {
        public VertexAttributeDescriptor(VertexAttribute attribute = VertexAttribute.Position, VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0)
        {
            this.attribute = attribute; this.format = format; this.dimension = dimension; this.stream = stream;
        }
        public VertexAttribute attribute { get; set; }
        public VertexAttributeFormat format { get; set; }
        public int dimension { get; set; }
        public int stream { get; set; }
    }

    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
        {
            this.indexStart = indexStart; this.indexCount = indexCount; this.topology = topology;
            baseVertex = 0; firstVertex = 0; vertexCount = 0; bounds = default;
        }
        public Bounds bounds { get; set; }
        public MeshTopology topology { get; set; }
        public int indexStart { get; set; }
        public int indexCount { get; set; }
        public int baseVertex { get; set; }
        public int firstVertex { get; set; }
        public int vertexCount { get; set; }
    }

    public readonly struct LocalKeyword
    {
        public LocalKeyword(Shader shader, string name) { this.name = name; }
        public string name { get; }
        public bool isValid => !string.IsNullOrEmpty(name);
    }

    public struct ScriptableRenderContext
    {
        public void Submit() { }
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) { }
        public void SetupCameraProperties(Camera camera, bool stereoSetup = false) { }
        public void DrawSkybox(Camera camera) { }
    }

    public struct ScriptableCullingParameters
    {
        public int cullingMask { get; set; }
        public float shadowDistance { get; set; }
    }

    public abstract class RenderPipelineAsset : ScriptableObject
    {
        public virtual Material defaultMaterial => null;
        public virtual Shader defaultShader => null;
        public virtual string renderPipelineShaderTag => string.Empty;
    }

    public abstract class RenderPipeline
    {
        public bool disposed { get; private set; }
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
        public static event Action activeRenderPipelineTypeChanged;

        public static RenderPipeline currentPipeline => null;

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

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset defaultRenderPipeline { get; set; }
        public static RenderPipelineAsset renderPipelineAsset { get => defaultRenderPipeline; set => defaultRenderPipeline = value; }
        public static RenderPipelineAsset currentRenderPipeline => QualitySettings.renderPipeline != null ? QualitySettings.renderPipeline : defaultRenderPipeline;
        public static bool useScriptableRenderPipelineBatching { get; set; } = true;
        public static bool lightsUseLinearIntensity { get; set; } = true;
        public static bool lightsUseColorTemperature { get; set; } = true;
        public static uint defaultRenderingLayerMask => 1;
    }

    public class CommandBuffer : IDisposable
    {
        public string name { get; set; } = string.Empty;
        public int sizeInBytes => 0;
        public void Clear() { }
        public void Release() { }
        public void Dispose() { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void Blit(Texture source, RenderTargetIdentifier dest) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass = -1) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) { }
        public void SetGlobalFloat(int nameID, float value) => Shader.SetGlobalFloat(nameID, value);
        public void SetGlobalFloat(string name, float value) => Shader.SetGlobalFloat(name, value);
        public void SetGlobalColor(int nameID, Color value) => Shader.SetGlobalColor(nameID, value);
        public void SetGlobalVector(int nameID, Vector4 value) => Shader.SetGlobalVector(nameID, value);
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default) { }
        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc, FilterMode filter = FilterMode.Point) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void BeginSample(string name) { }
        public void EndSample(string name) { }
    }

    public struct RenderTargetIdentifier
    {
        private readonly int id;
        private readonly Texture texture;
        public RenderTargetIdentifier(int nameID) { id = nameID; texture = null; }
        public RenderTargetIdentifier(string name) { id = Shader.PropertyToID(name); texture = null; }
        public RenderTargetIdentifier(Texture tex) { id = 0; texture = tex; }
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(string name) => new RenderTargetIdentifier(name);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active { get; set; } = true;
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool isDirty { get; set; }

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            T c = CreateInstance<T>();
            components.Add(c);
            isDirty = true;
            return c;
        }
        public VolumeComponent Add(Type type, bool overrides = false)
        {
            VolumeComponent c = (VolumeComponent)CreateInstance(type);
            components.Add(c);
            isDirty = true;
            return c;
        }
        public void Remove<T>() where T : VolumeComponent => components.RemoveAll(c => c is T);
        public bool Has<T>() where T : VolumeComponent => components.Exists(c => c is T);
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
                if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public float priority;
        public float blendDistance;
        public float weight = 1f;
        public VolumeProfile sharedProfile;
        private VolumeProfile instance;

        public VolumeProfile profile
        {
            get
            {
                if (instance == null)
                {
                    instance = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null) instance.components.AddRange(sharedProfile.components);
                }
                return instance;
            }
            set => instance = value;
        }
        public bool HasInstantiatedProfile() => instance != null;
    }

    public sealed class LensFlareDataSRP : ScriptableObject { }

    public enum SRPLensFlareBlendMode { Additive = 0, Screen = 1, Premultiply = 2, Lerp = 3 }

    public sealed class LensFlareComponentSRP : MonoBehaviour
    {
        public LensFlareDataSRP lensFlareData { get; set; }
        public float intensity { get; set; } = 1f;
        public float maxAttenuationDistance { get; set; } = 100f;
        public float maxAttenuationScale { get; set; } = 100f;
        public AnimationCurve distanceAttenuationCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        public AnimationCurve scaleByDistanceCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        public bool attenuationByLightShape { get; set; } = true;
        public AnimationCurve radialScreenAttenuationCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
        public bool useOcclusion { get; set; }
        public float occlusionRadius { get; set; } = 0.1f;
        public bool useBackgroundCloudOcclusion { get; set; }
        public uint sampleCount { get; set; } = 32;
        public float occlusionOffset { get; set; } = 0.05f;
        public float scale { get; set; } = 1f;
        public bool allowOffScreen { get; set; }
        public bool volumetricCloudOcclusion { get; set; }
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
        public void EnqueuePass(ScriptableRenderPass pass) { if (pass != null) queue.Add(pass); }
        internal IReadOnlyList<ScriptableRenderPass> Queued => queue;
    }

    public abstract class ScriptableRenderPass
    {
        public RenderPassEvent renderPassEvent { get; set; } = RenderPassEvent.AfterRenderingOpaques;
        public bool requiresIntermediateTexture { get; set; }
        protected string passName { get; set; }
        public void ConfigureInput(ScriptableRenderPassInput passInput) { }
        public virtual void Configure(CommandBuffer cmd, RenderTextureDescriptor cameraTextureDescriptor) { }
        public virtual void OnCameraSetup(CommandBuffer cmd, ref RenderingData renderingData) { }
        public virtual void Execute(ScriptableRenderContext context, ref RenderingData renderingData) { }
        public virtual void OnCameraCleanup(CommandBuffer cmd) { }
        public virtual void FrameCleanup(CommandBuffer cmd) { }
    }

    [Flags]
    public enum ScriptableRenderPassInput { None = 0, Depth = 1, Normal = 2, Color = 4, Motion = 8 }

    public abstract class ScriptableRendererFeature : ScriptableObject, IDisposable
    {
        [SerializeField] private bool m_Active = true;
        public bool isActive => m_Active;
        public void SetActive(bool active) => m_Active = active;
        public abstract void Create();
        public abstract void AddRenderPasses(ScriptableRenderer renderer, ref RenderingData renderingData);
        public virtual void SetupRenderPasses(ScriptableRenderer renderer, in RenderingData renderingData) { }
        public virtual void OnCameraPreCull(ScriptableRenderer renderer, in CameraData cameraData) { }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) { }
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType { get; set; }
        public bool renderPostProcessing { get; set; }
        public bool renderShadows { get; set; } = true;
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }
}
