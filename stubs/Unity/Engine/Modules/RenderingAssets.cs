// Stand-in for Unity's rendering assets: Mesh, Material, Shader, Texture(2D), RenderTexture, Sprite, Font-free state
// holders with plain answers (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63, RG16 = 62 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum SpritePackingMode { Tight = 0, Rectangle = 1 }
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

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
        public Vector2[] uv2 { get => GetUV2(1); set => SetUV2(1, value); }
        public Vector2[] uv3 { get => GetUV2(2); set => SetUV2(2, value); }
        public Vector2[] uv4 { get => GetUV2(3); set => SetUV2(3, value); }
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
        public void MarkModified() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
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
        public void RecalculateTangents()
        {
            m_Tangents = new Vector4[m_Vertices.Length];
            for (int i = 0; i < m_Tangents.Length; i++) m_Tangents[i] = new Vector4(1f, 0f, 0f, 1f);
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void SetVertices(List<Vector3> inVertices, int start, int length) => vertices = inVertices.GetRange(start, length).ToArray();
        public void SetVertices(Vector3[] inVertices, int start, int length) { Vector3[] v = new Vector3[length]; Array.Copy(inVertices, start, v, 0, length); vertices = v; }
        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals?.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void GetNormals(List<Vector3> normals) { normals.Clear(); normals.AddRange(m_Normals); }
        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents?.ToArray();
        public void SetTangents(Vector4[] inTangents) => tangents = inTangents;
        public void GetTangents(List<Vector4> tangents) { tangents.Clear(); tangents.AddRange(m_Tangents); }
        public void SetColors(List<Color> inColors) => colors = inColors?.ToArray();
        public void SetColors(Color[] inColors) => colors = inColors;
        public void SetColors(List<Color32> inColors) => colors32 = inColors?.ToArray();
        public void SetColors(Color32[] inColors) => colors32 = inColors;
        public void GetColors(List<Color> colors) { colors.Clear(); colors.AddRange(m_Colors); }
        public void SetUVs(int channel, List<Vector2> uvs) => SetUV2(channel, uvs?.ToArray());
        public void SetUVs(int channel, Vector2[] uvs) => SetUV2(channel, uvs);
        public void SetUVs(int channel, List<Vector3> uvs) { List<Vector4> l = new List<Vector4>(); if (uvs != null) foreach (Vector3 v in uvs) l.Add(v); m_UVs[channel] = l; }
        public void SetUVs(int channel, Vector3[] uvs) => SetUVs(channel, uvs != null ? new List<Vector3>(uvs) : null);
        public void SetUVs(int channel, List<Vector4> uvs) => m_UVs[channel] = uvs != null ? new List<Vector4>(uvs) : new List<Vector4>();
        public void SetUVs(int channel, Vector4[] uvs) => m_UVs[channel] = uvs != null ? new List<Vector4>(uvs) : new List<Vector4>();
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); if (m_UVs.TryGetValue(channel, out var l)) foreach (Vector4 v in l) uvs.Add(v); }
        public void GetUVs(int channel, List<Vector3> uvs) { uvs.Clear(); if (m_UVs.TryGetValue(channel, out var l)) foreach (Vector4 v in l) uvs.Add(v); }
        public void GetUVs(int channel, List<Vector4> uvs) { uvs.Clear(); if (m_UVs.TryGetValue(channel, out var l)) uvs.AddRange(l); }

        public void SetTriangles(int[] triangles, int submesh) => SetTriangles(triangles, submesh, true, 0);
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
        public void SetTriangles(List<int> triangles, int trianglesStart, int trianglesLength, int submesh, bool calculateBounds = true, int baseVertex = 0)
            => SetTriangles(triangles?.ToArray(), trianglesStart, trianglesLength, submesh, calculateBounds, baseVertex);
        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles?.ToArray(), submesh, true, 0);
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds, int baseVertex = 0) => SetTriangles(triangles?.ToArray(), submesh, calculateBounds, baseVertex);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            SetTriangles(indices, submesh, calculateBounds, baseVertex);
            m_Topologies[submesh] = topology;
        }
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
            => SetIndices(indices?.ToArray(), topology, submesh, calculateBounds, baseVertex);
        public int[] GetTriangles(int submesh) => submesh >= 0 && submesh < m_SubMeshes.Count ? (int[])m_SubMeshes[submesh].Clone() : Array.Empty<int>();
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public int[] GetIndices(int submesh) => GetTriangles(submesh);
        public void GetIndices(List<int> indices, int submesh) => GetTriangles(indices, submesh);
        public MeshTopology GetTopology(int submesh) => submesh >= 0 && submesh < m_Topologies.Count ? m_Topologies[submesh] : MeshTopology.Triangles;
        public uint GetIndexCount(int submesh) => (uint)GetTriangles(submesh).Length;

        public void SetBoneWeights(Unity.Collections.NativeArray<byte> bonesPerVertex, Unity.Collections.NativeArray<BoneWeight1> weights)
        {
            BoneWeight[] result = new BoneWeight[bonesPerVertex.Length];
            int k = 0;
            for (int v = 0; v < result.Length; v++)
            {
                int n = bonesPerVertex[v];
                for (int j = 0; j < n; j++, k++)
                {
                    if (k >= weights.Length || j >= 4) continue;
                    BoneWeight1 w = weights[k];
                    switch (j)
                    {
                        case 0: result[v].boneIndex0 = w.boneIndex; result[v].weight0 = w.weight; break;
                        case 1: result[v].boneIndex1 = w.boneIndex; result[v].weight1 = w.weight; break;
                        case 2: result[v].boneIndex2 = w.boneIndex; result[v].weight2 = w.weight; break;
                        default: result[v].boneIndex3 = w.boneIndex; result[v].weight3 = w.weight; break;
                    }
                }
            }
            m_BoneWeights = result;
        }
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
        public string GetBlendShapeName(int shapeIndex) => m_BlendShapes[shapeIndex].name;
        public int GetBlendShapeFrameCount(int shapeIndex) => m_BlendShapes[shapeIndex].frames.Count;
        public float GetBlendShapeFrameWeight(int shapeIndex, int frameIndex) => m_BlendShapes[shapeIndex].frames[frameIndex].weight;
        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            var f = m_BlendShapes[shapeIndex].frames[frameIndex];
            if (deltaVertices != null && f.dv != null) Array.Copy(f.dv, deltaVertices, Math.Min(f.dv.Length, deltaVertices.Length));
            if (deltaNormals != null && f.dn != null) Array.Copy(f.dn, deltaNormals, Math.Min(f.dn.Length, deltaNormals.Length));
            if (deltaTangents != null && f.dt != null) Array.Copy(f.dt, deltaTangents, Math.Min(f.dt.Length, deltaTangents.Length));
        }
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            int i = GetBlendShapeIndex(shapeName);
            if (i < 0)
            {
                m_BlendShapes.Add((shapeName, new List<(float, Vector3[], Vector3[], Vector3[])>()));
                i = m_BlendShapes.Count - 1;
            }
            m_BlendShapes[i].frames.Add((frameWeight, deltaVertices, deltaNormals, deltaTangents));
        }
        public void ClearBlendShapes() => m_BlendShapes.Clear();

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int baseIndex = v.Count;
                foreach (Vector3 p in ci.mesh.m_Vertices) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (int i in ci.mesh.GetTriangles(ci.subMeshIndex)) t.Add(i + baseIndex);
            }
            Clear();
            vertices = v.ToArray();
            triangles = t.ToArray();
        }

        public static MeshDataArray AcquireReadOnlyMeshData(Mesh mesh) => new MeshDataArray(new[] { mesh });
        public static MeshDataArray AcquireReadOnlyMeshData(Mesh[] meshes) => new MeshDataArray(meshes);
        public static MeshDataArray AcquireReadOnlyMeshData(List<Mesh> meshes) => new MeshDataArray(meshes.ToArray());

        public struct MeshData
        {
            internal Mesh mesh;
            public int vertexCount => mesh != null ? mesh.vertexCount : 0;
            public int subMeshCount => mesh != null ? mesh.subMeshCount : 0;
            public IndexFormat indexFormat => mesh != null ? mesh.indexFormat : IndexFormat.UInt16;
            public void GetVertices(Unity.Collections.NativeArray<Vector3> outVertices)
            {
                Vector3[] v = mesh.m_Vertices;
                for (int i = 0; i < v.Length && i < outVertices.Length; i++) outVertices[i] = v[i];
            }
            public void GetNormals(Unity.Collections.NativeArray<Vector3> outNormals)
            {
                Vector3[] v = mesh.m_Normals;
                for (int i = 0; i < v.Length && i < outNormals.Length; i++) outNormals[i] = v[i];
            }
            public void GetIndices(Unity.Collections.NativeArray<int> outIndices, int submesh, bool applyBaseVertex = true)
            {
                int[] t = mesh.GetTriangles(submesh);
                for (int i = 0; i < t.Length && i < outIndices.Length; i++) outIndices[i] = t[i];
            }
            public SubMeshDescriptor GetSubMesh(int index)
            {
                int start = 0;
                for (int i = 0; i < index; i++) start += mesh.GetTriangles(i).Length;
                return new SubMeshDescriptor(start, mesh.GetTriangles(index).Length, mesh.GetTopology(index));
            }
        }

        public struct MeshDataArray : IDisposable
        {
            private readonly Mesh[] meshes;
            internal MeshDataArray(Mesh[] meshes) { this.meshes = meshes; }
            public int Length => meshes?.Length ?? 0;
            public MeshData this[int index] => new MeshData { mesh = meshes[index] };
            public void Dispose() { }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Known = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> GlobalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Color> GlobalColors = new Dictionary<int, Color>();
        private static readonly Dictionary<int, Vector4> GlobalVectors = new Dictionary<int, Vector4>();
        private static readonly Dictionary<int, Texture> GlobalTextures = new Dictionary<int, Texture>();

        public int maximumLOD { get; set; }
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

        public static void SetGlobalFloat(string name, float value) => GlobalFloats[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => GlobalFloats[nameID] = value;
        public static float GetGlobalFloat(string name) => GlobalFloats.TryGetValue(PropertyToID(name), out float v) ? v : 0f;
        public static float GetGlobalFloat(int nameID) => GlobalFloats.TryGetValue(nameID, out float v) ? v : 0f;
        public static void SetGlobalColor(string name, Color value) => GlobalColors[PropertyToID(name)] = value;
        public static void SetGlobalColor(int nameID, Color value) => GlobalColors[nameID] = value;
        public static Color GetGlobalColor(string name) => GlobalColors.TryGetValue(PropertyToID(name), out Color v) ? v : default;
        public static Color GetGlobalColor(int nameID) => GlobalColors.TryGetValue(nameID, out Color v) ? v : default;
        public static void SetGlobalVector(string name, Vector4 value) => GlobalVectors[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => GlobalVectors[nameID] = value;
        public static Vector4 GetGlobalVector(int nameID) => GlobalVectors.TryGetValue(nameID, out Vector4 v) ? v : default;
        public static void SetGlobalTexture(string name, Texture value) => GlobalTextures[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => GlobalTextures[nameID] = value;
        public static void SetGlobalInt(string name, int value) => SetGlobalFloat(name, value);
        public static void SetGlobalInt(int nameID, int value) => SetGlobalFloat(nameID, value);
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static bool IsKeywordEnabled(string keyword) => false;
        public static void WarmupAllShaders() { }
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

        public bool Has(int id)
            => Floats.ContainsKey(id) || Ints.ContainsKey(id) || Colors.ContainsKey(id) || Vectors.ContainsKey(id) || Textures.ContainsKey(id)
            || Matrices.ContainsKey(id) || FloatArrays.ContainsKey(id) || VectorArrays.ContainsKey(id);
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
        public Material(string contents) : this(Shader.Find("Hidden/InternalErrorShader")) { }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }
        public int passCount => 1;
        public string[] shaderKeywords { get { string[] k = new string[keywords.Count]; keywords.CopyTo(k); return k; } set { keywords.Clear(); if (value != null) foreach (string s in value) keywords.Add(s); } }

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
        public bool HasProperty(int nameID) => true;
        public bool HasFloat(string name) => props.Floats.ContainsKey(Shader.PropertyToID(name));
        public bool HasFloat(int nameID) => props.Floats.ContainsKey(nameID);
        public bool HasColor(string name) => props.Colors.ContainsKey(Shader.PropertyToID(name));
        public bool HasColor(int nameID) => props.Colors.ContainsKey(nameID);
        public bool HasTexture(string name) => props.Textures.ContainsKey(Shader.PropertyToID(name));
        public bool HasTexture(int nameID) => props.Textures.ContainsKey(nameID);
        public bool HasVector(string name) => props.Vectors.ContainsKey(Shader.PropertyToID(name));
        public bool HasVector(int nameID) => props.Vectors.ContainsKey(nameID);
        public bool HasInt(string name) => props.Ints.ContainsKey(Shader.PropertyToID(name));
        public bool HasInt(int nameID) => props.Ints.ContainsKey(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => props.Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => props.Floats.TryGetValue(nameID, out float v) ? v : props.Ints.TryGetValue(nameID, out int i) ? i : 0f;
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) { props.Ints[nameID] = value; props.Floats[nameID] = value; }
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => props.Ints.TryGetValue(nameID, out int v) ? v : (int)GetFloat(nameID);
        public void SetInteger(string name, int value) => SetInt(name, value);
        public void SetInteger(int nameID, int value) => SetInt(nameID, value);
        public int GetInteger(string name) => GetInt(name);
        public int GetInteger(int nameID) => GetInt(nameID);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => props.Colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => props.Colors.TryGetValue(nameID, out Color c) ? c : props.Vectors.TryGetValue(nameID, out Vector4 v) ? (Color)v : Color.white;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => props.Vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => props.Vectors.TryGetValue(nameID, out Vector4 v) ? v : props.Colors.TryGetValue(nameID, out Color c) ? (Vector4)c : Vector4.zero;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => props.Textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => props.Textures.TryGetValue(nameID, out Texture t) ? t : null;
        public void SetTextureOffset(string name, Vector2 value) => props.TexOffsets[Shader.PropertyToID(name)] = value;
        public void SetTextureOffset(int nameID, Vector2 value) => props.TexOffsets[nameID] = value;
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => props.TexOffsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => props.TexScales[Shader.PropertyToID(name)] = value;
        public void SetTextureScale(int nameID, Vector2 value) => props.TexScales[nameID] = value;
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID) => props.TexScales.TryGetValue(nameID, out Vector2 v) ? v : Vector2.one;
        public void SetMatrix(string name, Matrix4x4 value) => props.Matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => props.Matrices[nameID] = value;
        public Matrix4x4 GetMatrix(string name) => GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => props.Matrices.TryGetValue(nameID, out Matrix4x4 m) ? m : Matrix4x4.identity;
        public void SetFloatArray(string name, float[] values) => props.FloatArrays[Shader.PropertyToID(name)] = values;
        public void SetFloatArray(int nameID, float[] values) => props.FloatArrays[nameID] = values;
        public void SetFloatArray(int nameID, List<float> values) => props.FloatArrays[nameID] = values?.ToArray();
        public void SetVectorArray(string name, Vector4[] values) => props.VectorArrays[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(int nameID, Vector4[] values) => props.VectorArrays[nameID] = values;
        public void SetVectorArray(int nameID, List<Vector4> values) => props.VectorArrays[nameID] = values?.ToArray();
        public void SetBuffer(string name, ComputeBuffer value) { }
        public void SetBuffer(int nameID, ComputeBuffer value) { }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetKeyword(LocalKeyword keyword, bool value) { if (value) keywords.Add(keyword.name); else keywords.Remove(keyword.name); }
        public void SetOverrideTag(string tag, string val) => tags[tag] = val;
        public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") => tags.TryGetValue(tag, out string v) ? v : defaultValue;
        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, string.Empty);
        public void SetShaderPassEnabled(string passName, bool enabled) => passes[passName] = enabled;
        public bool GetShaderPassEnabled(string passName) => !passes.TryGetValue(passName, out bool v) || v;
        public int FindPass(string passName) => 0;
        public bool SetPass(int pass) => true;
        public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) props.CopyFrom(mat.props); }
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var kv in start.props.Colors) if (end.props.Colors.TryGetValue(kv.Key, out Color e)) props.Colors[kv.Key] = Color.Lerp(kv.Value, e, t);
            foreach (var kv in start.props.Floats) if (end.props.Floats.TryGetValue(kv.Key, out float e)) props.Floats[kv.Key] = Mathf.Lerp(kv.Value, e, t);
        }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public class MaterialPropertyBlock
    {
        internal readonly PropertyStore props = new PropertyStore();

        public bool isEmpty => props.IsEmpty;
        public void Clear() => props.Clear();
        public bool HasProperty(string name) => props.Has(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => props.Has(nameID);
        public bool HasFloat(int nameID) => props.Floats.ContainsKey(nameID);
        public bool HasColor(int nameID) => props.Colors.ContainsKey(nameID);
        public bool HasVector(int nameID) => props.Vectors.ContainsKey(nameID);
        public bool HasTexture(int nameID) => props.Textures.ContainsKey(nameID);

        public void SetFloat(string name, float value) => props.Floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => props.Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => props.Floats.TryGetValue(nameID, out float v) ? v : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInteger(int nameID, int value) => SetFloat(nameID, value);
        public void SetColor(string name, Color value) => props.Colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => props.Colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => props.Colors.TryGetValue(nameID, out Color c) ? c : default;
        public void SetVector(string name, Vector4 value) => props.Vectors[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => props.Vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => props.Vectors.TryGetValue(nameID, out Vector4 v) ? v : Vector4.zero;
        public void SetTexture(string name, Texture value) => props.Textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => props.Textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => props.Textures.TryGetValue(nameID, out Texture t) ? t : null;
        public void SetMatrix(string name, Matrix4x4 value) => props.Matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => props.Matrices[nameID] = value;
        public Matrix4x4 GetMatrix(int nameID) => props.Matrices.TryGetValue(nameID, out Matrix4x4 m) ? m : Matrix4x4.identity;
        public void SetFloatArray(int nameID, float[] values) => props.FloatArrays[nameID] = values;
        public void SetFloatArray(string name, float[] values) => props.FloatArrays[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(int nameID, Vector4[] values) => props.VectorArrays[nameID] = values;
        public void SetVectorArray(string name, Vector4[] values) => props.VectorArrays[Shader.PropertyToID(name)] = values;
    }

    public class ComputeBuffer : IDisposable
    {
        public ComputeBuffer(int count, int stride) { this.count = count; this.stride = stride; }
        public int count { get; }
        public int stride { get; }
        public bool IsValid() => true;
        public void SetData(Array data) { }
        public void Release() { }
        public void Dispose() { }
    }
}
