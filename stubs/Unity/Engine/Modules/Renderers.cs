// Stand-in for Unity's renderers, MeshFilter, Light, LineRenderer, TrailRenderer, SpriteRenderer, Gizmos and Graphics:
// state holders; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bones2 = 2, Bones4 = 4 }
    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[1];
        private readonly Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();
        private bool instanced;

        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            instanced = false;
            foreach (var kv in ((Renderer)original).blocks) SetPropertyBlock(kv.Value, kv.Key);
        }
        private Bounds? m_LocalBounds;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool forceRenderingOff { get; set; }
        public int sortingOrder { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }

        internal virtual Bounds MeshLocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
        public Bounds localBounds { get => m_LocalBounds ?? MeshLocalBounds(); set => m_LocalBounds = value; }
        public Bounds bounds
        {
            get
            {
                Bounds lb = localBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = m.MultiplyPoint3x4(lb.center);
                Vector3 e = lb.extents;
                Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0f, 0f)), ay = m.MultiplyVector(new Vector3(0f, e.y, 0f)), az = m.MultiplyVector(new Vector3(0f, 0f, e.z));
                Vector3 we = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(c, we * 2f);
            }
            // In this stub, a world box is stored as local bounds: its center is moved into local
            // space but its size is kept as given, so a rotated or scaled transform changes what
            // the getter later returns. Unity instead keeps the assigned world bounds as an
            // override.
            set => m_LocalBounds = new Bounds(transform.InverseTransformPoint(value.center), value.size);
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : Array.Empty<Material>();
        }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_Materials); }
        public void SetSharedMaterials(List<Material> materials) => sharedMaterials = materials?.ToArray();

        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (properties == null) { blocks.Remove(materialIndex); return; }
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            copy.props.CopyFrom(properties.props);
            blocks[materialIndex] = copy;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest) => GetPropertyBlock(dest, -1);
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
        {
            if (dest == null) return;
            if (blocks.TryGetValue(materialIndex, out MaterialPropertyBlock b)) dest.props.CopyFrom(b.props);
            else dest.Clear();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private Transform[] m_Bones = Array.Empty<Transform>();
        [SerializeField] private Transform m_RootBone;
        private readonly Dictionary<int, float> weights = new Dictionary<int, float>();

        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            foreach (var kv in ((SkinnedMeshRenderer)original).weights) weights[kv.Key] = kv.Value;
        }

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Transform[] bones { get => m_Bones; set => m_Bones = value ?? Array.Empty<Transform>(); }
        public Transform rootBone { get => m_RootBone; set => m_RootBone = value; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public bool forceMatrixRecalculationPerRender { get; set; }
        internal override Bounds MeshLocalBounds() => m_Mesh != null ? m_Mesh.bounds : new Bounds();

        public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out float w) ? w : 0f;
        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;

        public void BakeMesh(Mesh mesh) => BakeMesh(mesh, false);
        /// <summary>
        /// In this stub, the shared mesh's vertices, normals, first UV channel and triangles are
        /// copied unchanged: bones and blend-shape weights are not applied and useScale is ignored,
        /// unlike Unity, which bakes the current skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            if (mesh == null) return;
            mesh.Clear();
            if (m_Mesh == null) return;
            mesh.vertices = m_Mesh.vertices;
            mesh.normals = m_Mesh.normals;
            mesh.uv = m_Mesh.uv;
            mesh.subMeshCount = m_Mesh.subMeshCount;
            for (int i = 0; i < m_Mesh.subMeshCount; i++) mesh.SetTriangles(m_Mesh.GetTriangles(i), i);
            mesh.RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool instanced;

        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            instanced = false;
        }

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override Bounds MeshLocalBounds() => sprite != null ? sprite.bounds : new Bounds();
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = Array.Empty<Vector3>();

        public int positionCount
        {
            get => m_Positions.Length;
            set
            {
                Vector3[] p = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, p, Math.Min(p.Length, m_Positions.Length));
                m_Positions = p;
            }
        }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int numCapVertices { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
        }
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i];
        }
        internal override Bounds MeshLocalBounds()
        {
            if (m_Positions.Length == 0) return new Bounds();
            Bounds b = new Bounds(m_Positions[0], Vector3.zero);
            foreach (Vector3 p in m_Positions) b.Encapsulate(p);
            return b;
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// In this stub, every Gizmos call has an empty body and draws nothing, unlike Unity, which
        /// draws in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// In this stub, Blit has an empty body and leaves dest unchanged, unlike Unity, which
        /// copies source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
