// Stand-in for Unity's rendering assets: Mesh, Material, Shader, Texture(2D), RenderTexture, Sprite, Font-free state
// holders with plain answers (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63, RG16 = 62 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public struct BoneWeight1
    {
        public float weight;
        public int boneIndex;
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = Array.Empty<Vector3>();
        private Vector3[] m_Normals = Array.Empty<Vector3>();
        private Vector4[] m_Tangents = Array.Empty<Vector4>();
        private Color[] m_Colors = Array.Empty<Color>();
        private Dictionary<int, List<Vector4>> m_UVs = new Dictionary<int, List<Vector4>>();
        private List<int[]> m_SubMeshes = new List<int[]> { Array.Empty<int>() };
        private List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
        private BoneWeight[] m_BoneWeights = Array.Empty<BoneWeight>();
        private Matrix4x4[] m_Bindposes = Array.Empty<Matrix4x4>();
        private Bounds m_Bounds;
        private List<(string name, List<(float weight, Vector3[] dv, Vector3[] dn, Vector3[] dt)> frames)> m_BlendShapes
            = new List<(string, List<(float, Vector3[], Vector3[], Vector3[])>)>();

        public Mesh() { }

        // Instantiate gives the copy its own geometry.
        internal override void OnEngineCloned(Object original)
        {
            base.OnEngineCloned(original);
            Mesh source = (Mesh)original;
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m_Normals = (Vector3[])source.m_Normals.Clone();
            m_Tangents = (Vector4[])source.m_Tangents.Clone();
            m_Colors = (Color[])source.m_Colors.Clone();
            m_UVs = new Dictionary<int, List<Vector4>>();
            foreach (var kv in source.m_UVs) m_UVs[kv.Key] = new List<Vector4>(kv.Value);
            m_SubMeshes = new List<int[]>();
            foreach (int[] t in source.m_SubMeshes) m_SubMeshes.Add((int[])t.Clone());
            m_Topologies = new List<MeshTopology>(source.m_Topologies);
            m_BoneWeights = (BoneWeight[])source.m_BoneWeights.Clone();
            m_Bindposes = (Matrix4x4[])source.m_Bindposes.Clone();
            m_BlendShapes = new List<(string, List<(float, Vector3[], Vector3[], Vector3[])>)>();
            foreach (var b in source.m_BlendShapes) m_BlendShapes.Add((b.name, new List<(float, Vector3[], Vector3[], Vector3[])>(b.frames)));
        }

        /// <summary>
        /// In this stub, every mesh reports as readable, unlike Unity, where a mesh without
        /// read/write access, or one uploaded with markNoLongerReadable, returns false.
        /// </summary>
        public bool isReadable => true;
        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count < value) { m_SubMeshes.Add(Array.Empty<int>()); m_Topologies.Add(MeshTopology.Triangles); }
                while (m_SubMeshes.Count > value && m_SubMeshes.Count > 0) { m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1); m_Topologies.RemoveAt(m_Topologies.Count - 1); }
            }
        }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : Array.Empty<Vector3>(); RecalculateBounds(); }
        }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = value != null ? (Vector3[])value.Clone() : Array.Empty<Vector3>(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = value != null ? (Vector4[])value.Clone() : Array.Empty<Vector4>(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = value != null ? (Color[])value.Clone() : Array.Empty<Color>(); }
        public Color32[] colors32
        {
            get { Color32[] r = new Color32[m_Colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i]; return r; }
            set { m_Colors = new Color[value?.Length ?? 0]; for (int i = 0; i < m_Colors.Length; i++) m_Colors[i] = value[i]; }
        }
        public Vector2[] uv { get => GetUV2(0); set => SetUV2(0, value); }
        /// <summary>
        /// In this stub, the setter replaces all submeshes with a single triangle list and checks
        /// no index against the vertex count, unlike Unity, which rejects indices that point past
        /// the vertices.
        /// </summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                m_SubMeshes.Clear();
                m_Topologies.Clear();
                m_SubMeshes.Add(value != null ? (int[])value.Clone() : Array.Empty<int>());
                m_Topologies.Add(MeshTopology.Triangles);
            }
        }
        public BoneWeight[] boneWeights { get => (BoneWeight[])m_BoneWeights.Clone(); set => m_BoneWeights = value != null ? (BoneWeight[])value.Clone() : Array.Empty<BoneWeight>(); }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])m_Bindposes.Clone(); set => m_Bindposes = value != null ? (Matrix4x4[])value.Clone() : Array.Empty<Matrix4x4>(); }
        public int blendShapeCount => m_BlendShapes.Count;

        private Vector2[] GetUV2(int channel)
        {
            if (!m_UVs.TryGetValue(channel, out var list)) return Array.Empty<Vector2>();
            Vector2[] r = new Vector2[list.Count];
            for (int i = 0; i < r.Length; i++) r[i] = list[i];
            return r;
        }
        private void SetUV2(int channel, Vector2[] value)
        {
            List<Vector4> list = new List<Vector4>();
            if (value != null) foreach (Vector2 v in value) list.Add(v);
            m_UVs[channel] = list;
        }

        public void Clear() => Clear(true);
        /// <summary>
        /// In this stub, keepVertexLayout is ignored. Bind poses and blend shapes survive a Clear,
        /// while vertices, the other vertex attributes, bone weights, bounds and indices are reset
        /// to one empty triangle submesh.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = Array.Empty<Vector3>();
            m_Normals = Array.Empty<Vector3>();
            m_Tangents = Array.Empty<Vector4>();
            m_Colors = Array.Empty<Color>();
            m_UVs.Clear();
            m_SubMeshes.Clear();
            m_Topologies.Clear();
            m_SubMeshes.Add(Array.Empty<int>());
            m_Topologies.Add(MeshTopology.Triangles);
            m_BoneWeights = Array.Empty<BoneWeight>();
            m_Bounds = new Bounds();
        }
        public void MarkDynamic() { }
        /// <summary>
        /// In this stub, UploadMeshData has an empty body, so a mesh stays readable even with
        /// markNoLongerReadable true, unlike Unity, which frees the readable copy.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            m_Bounds = b;
        }
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshes.Count; s++)
            {
                if (m_Topologies[s] != MeshTopology.Triangles) continue;
                int[] t = m_SubMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], c = t[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 fn = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += fn; n[b] += fn; n[c] += fn;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();
        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals?.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) => SetUV2(channel, uvs?.ToArray());
        public void SetUVs(int channel, List<Vector4> uvs) => m_UVs[channel] = uvs != null ? new List<Vector4>(uvs) : new List<Vector4>();
        public void SetUVs(int channel, Vector4[] uvs) => m_UVs[channel] = uvs != null ? new List<Vector4>(uvs) : new List<Vector4>();
        public void GetUVs(int channel, List<Vector4> uvs) { uvs.Clear(); if (m_UVs.TryGetValue(channel, out var l)) uvs.AddRange(l); }

        public void SetTriangles(int[] triangles, int submesh) => SetTriangles(triangles, submesh, true, 0);
        /// <summary>
        /// In this stub, a submesh index at or past subMeshCount grows the mesh with empty triangle
        /// submeshes up to that index, unlike Unity, which reports an out-of-bounds submesh. For
        /// example, submesh 3 on a one-submesh mesh yields four submeshes, with 1 and 2 empty.
        /// baseVertex is added to every stored index.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds, int baseVertex = 0)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            int[] t = triangles != null ? (int[])triangles.Clone() : Array.Empty<int>();
            if (baseVertex != 0) for (int i = 0; i < t.Length; i++) t[i] += baseVertex;
            m_SubMeshes[submesh] = t;
            m_Topologies[submesh] = MeshTopology.Triangles;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(int[] triangles, int trianglesStart, int trianglesLength, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            int[] part = new int[Math.Max(0, trianglesLength)];
            if (triangles != null) Array.Copy(triangles, trianglesStart, part, 0, part.Length);
            SetTriangles(part, submesh, calculateBounds, baseVertex);
        }
        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles?.ToArray(), submesh, true, 0);
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds, int baseVertex = 0) => SetTriangles(triangles?.ToArray(), submesh, calculateBounds, baseVertex);
        public int[] GetTriangles(int submesh) => submesh >= 0 && submesh < m_SubMeshes.Count ? (int[])m_SubMeshes[submesh].Clone() : Array.Empty<int>();
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public MeshTopology GetTopology(int submesh) => submesh >= 0 && submesh < m_Topologies.Count ? m_Topologies[submesh] : MeshTopology.Triangles;
        public uint GetIndexCount(int submesh) => (uint)GetTriangles(submesh).Length;

        public Unity.Collections.NativeArray<byte> GetBonesPerVertex()
        {
            byte[] r = new byte[m_BoneWeights.Length];
            for (int i = 0; i < r.Length; i++)
            {
                BoneWeight w = m_BoneWeights[i];
                r[i] = (byte)((w.weight0 > 0f ? 1 : 0) + (w.weight1 > 0f ? 1 : 0) + (w.weight2 > 0f ? 1 : 0) + (w.weight3 > 0f ? 1 : 0));
            }
            return new Unity.Collections.NativeArray<byte>(r, Unity.Collections.Allocator.Temp);
        }
        public Unity.Collections.NativeArray<BoneWeight1> GetAllBoneWeights()
        {
            List<BoneWeight1> r = new List<BoneWeight1>();
            foreach (BoneWeight w in m_BoneWeights)
            {
                if (w.weight0 > 0f) r.Add(new BoneWeight1 { boneIndex = w.boneIndex0, weight = w.weight0 });
                if (w.weight1 > 0f) r.Add(new BoneWeight1 { boneIndex = w.boneIndex1, weight = w.weight1 });
                if (w.weight2 > 0f) r.Add(new BoneWeight1 { boneIndex = w.boneIndex2, weight = w.weight2 });
                if (w.weight3 > 0f) r.Add(new BoneWeight1 { boneIndex = w.boneIndex3, weight = w.weight3 });
            }
            return new Unity.Collections.NativeArray<BoneWeight1>(r.ToArray(), Unity.Collections.Allocator.Temp);
        }

        public int GetBlendShapeIndex(string blendShapeName) => m_BlendShapes.FindIndex(b => b.name == blendShapeName);
        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            var f = m_BlendShapes[shapeIndex].frames[frameIndex];
            if (deltaVertices != null && f.dv != null) Array.Copy(f.dv, deltaVertices, Math.Min(f.dv.Length, deltaVertices.Length));
            if (deltaNormals != null && f.dn != null) Array.Copy(f.dn, deltaNormals, Math.Min(f.dn.Length, deltaNormals.Length));
            if (deltaTangents != null && f.dt != null) Array.Copy(f.dt, deltaTangents, Math.Min(f.dt.Length, deltaTangents.Length));
        }

        public static MeshDataArray AcquireReadOnlyMeshData(Mesh mesh) => new MeshDataArray(new[] { mesh });

        public struct MeshData
        {
            internal Mesh mesh;
            public void GetVertices(Unity.Collections.NativeArray<Vector3> outVertices)
            {
                Vector3[] v = mesh.m_Vertices;
                for (int i = 0; i < v.Length && i < outVertices.Length; i++) outVertices[i] = v[i];
            }
        }

        public struct MeshDataArray : IDisposable
        {
            private readonly Mesh[] meshes;
            internal MeshDataArray(Mesh[] meshes) { this.meshes = meshes; }
            public MeshData this[int index] => new MeshData { mesh = meshes[index] };
            public void Dispose() { }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Known = new Dictionary<string, Shader>();

        /// <summary>
        /// In this stub, every shader reports as supported, unlike Unity, which returns false when
        /// the shader cannot run on the current hardware.
        /// </summary>
        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;

        // Any shader name is found: its state lives on the Material.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (Known)
            {
                if (!Known.TryGetValue(name, out Shader s) || s == null)
                {
                    s = new Shader { name = name };
                    Known[name] = s;
                }
                return s;
            }
        }

        /// <summary>
        /// In this stub, ids are handed out from 1 upward in order of first request, with null
        /// treated as the empty string. The numbers therefore depend on call order, including the
        /// four names Material registers when its type is first used, and they differ from Unity's
        /// values.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name ?? string.Empty, out int id))
                {
                    id = Ids.Count + 1;
                    Ids[name ?? string.Empty] = id;
                }
                return id;
            }
        }
    }

    // Property values by id, shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyStore
    {
        public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
        public readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        public readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();
        public readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        public readonly Dictionary<int, Vector2> TexOffsets = new Dictionary<int, Vector2>();
        public readonly Dictionary<int, Vector2> TexScales = new Dictionary<int, Vector2>();
        public readonly Dictionary<int, Matrix4x4> Matrices = new Dictionary<int, Matrix4x4>();
        public readonly Dictionary<int, float[]> FloatArrays = new Dictionary<int, float[]>();
        public readonly Dictionary<int, Vector4[]> VectorArrays = new Dictionary<int, Vector4[]>();

        public bool IsEmpty => !(Floats.Count > 0 || Ints.Count > 0 || Colors.Count > 0 || Vectors.Count > 0 || Textures.Count > 0 || Matrices.Count > 0 || FloatArrays.Count > 0 || VectorArrays.Count > 0);

        public void Clear()
        {
            Floats.Clear(); Ints.Clear(); Colors.Clear(); Vectors.Clear(); Textures.Clear(); TexOffsets.Clear(); TexScales.Clear();
            Matrices.Clear(); FloatArrays.Clear(); VectorArrays.Clear();
        }

        public void CopyFrom(PropertyStore o)
        {
            Clear();
            foreach (var kv in o.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in o.Ints) Ints[kv.Key] = kv.Value;
            foreach (var kv in o.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in o.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in o.Textures) Textures[kv.Key] = kv.Value;
            foreach (var kv in o.TexOffsets) TexOffsets[kv.Key] = kv.Value;
            foreach (var kv in o.TexScales) TexScales[kv.Key] = kv.Value;
            foreach (var kv in o.Matrices) Matrices[kv.Key] = kv.Value;
            foreach (var kv in o.FloatArrays) FloatArrays[kv.Key] = kv.Value;
            foreach (var kv in o.VectorArrays) VectorArrays[kv.Key] = kv.Value;
        }
    }

    public class Material : Object
    {
        internal PropertyStore props = new PropertyStore();
        private HashSet<string> keywords = new HashSet<string>();
        private Dictionary<string, string> tags = new Dictionary<string, string>();
        private Dictionary<string, bool> passes = new Dictionary<string, bool>();
        private Shader m_Shader;
        private int m_RenderQueue = -1;

        private static readonly int MainColor = Shader.PropertyToID("_Color");
        private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        private static readonly int BaseMap = Shader.PropertyToID("_BaseMap");

        private Material() { }
        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : string.Empty; }

        // Instantiate gives the copy its own property values.
        internal override void OnEngineCloned(Object original)
        {
            base.OnEngineCloned(original);
            Material source = (Material)original;
            props = new PropertyStore();
            props.CopyFrom(source.props);
            keywords = new HashSet<string>(source.keywords);
            tags = new Dictionary<string, string>(source.tags);
            passes = new Dictionary<string, bool>(source.passes);
        }
        public Material(Material source)
        {
            if (source == null) return;
            m_Shader = source.m_Shader;
            name = source.name;
            props.CopyFrom(source.props);
            foreach (string k in source.keywords) keywords.Add(k);
            foreach (var kv in source.tags) tags[kv.Key] = kv.Value;
            m_RenderQueue = source.m_RenderQueue;
            enableInstancing = source.enableInstancing;
            globalIlluminationFlags = source.globalIlluminationFlags;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        public Color color
        {
            get => HasProperty(BaseColor) && !HasProperty(MainColor) ? GetColor(BaseColor) : GetColor(MainColor);
            set { SetColor(MainColor, value); SetColor(BaseColor, value); }
        }
        public Texture mainTexture
        {
            get => GetTexture(MainTex) ?? GetTexture(BaseMap);
            set { SetTexture(MainTex, value); SetTexture(BaseMap, value); }
        }
        public Vector2 mainTextureOffset { get => GetTextureOffset(MainTex); set => SetTextureOffset(MainTex, value); }
        public Vector2 mainTextureScale { get => GetTextureScale(MainTex); set => SetTextureScale(MainTex, value); }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// In this stub, every property is reported present, unlike Unity, which checks the shader.
        /// As a result, the color getter's test for _BaseColor without _Color is never true, so
        /// color always reads _Color.
        /// </summary>
        public bool HasProperty(int nameID) => true;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => props.Floats[nameID] = value;
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) { props.Ints[nameID] = value; props.Floats[nameID] = value; }
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => props.Colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => props.Colors.TryGetValue(nameID, out Color c) ? c : props.Vectors.TryGetValue(nameID, out Vector4 v) ? (Color)v : Color.white;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => props.Vectors[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => props.Textures[nameID] = value;
        public Texture GetTexture(int nameID) => props.Textures.TryGetValue(nameID, out Texture t) ? t : null;
        public void SetTextureOffset(int nameID, Vector2 value) => props.TexOffsets[nameID] = value;
        public Vector2 GetTextureOffset(int nameID) => props.TexOffsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(int nameID, Vector2 value) => props.TexScales[nameID] = value;
        public Vector2 GetTextureScale(int nameID) => props.TexScales.TryGetValue(nameID, out Vector2 v) ? v : Vector2.one;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public void SetOverrideTag(string tag, string val) => tags[tag] = val;
        public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) props.CopyFrom(mat.props); }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public class MaterialPropertyBlock
    {
        internal readonly PropertyStore props = new PropertyStore();

        public bool isEmpty => props.IsEmpty;
        public void Clear() => props.Clear();
        public bool HasColor(int nameID) => props.Colors.ContainsKey(nameID);

        public void SetFloat(string name, float value) => props.Floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => props.Floats[nameID] = value;
        public void SetColor(string name, Color value) => props.Colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => props.Colors[nameID] = value;
        public Color GetColor(int nameID) => props.Colors.TryGetValue(nameID, out Color c) ? c : default;
    }
}
