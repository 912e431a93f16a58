/*
 * Finds the two eyes on a head mesh as clusters of dark, forward-facing vertices. TryFind colours
 * each candidate vertex by its submesh material's base colour times its main texture at the vertex
 * UV. It keeps vertices whose brightest channel is below 0.22 inside a front, off-centre,
 * mid-height part of the head, and buckets them into grid cells 4.5% of the head width. Neighbours
 * within one cell size are flood-filled into clusters, clusters that pass size and facing checks
 * become Eyes, and the best-scoring pair across the centre line is returned. Textures are read
 * back through a temporary render texture into a static cache.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Cosmetics
{
    /// <summary>머리 메시에서 어둡게 그려진 눈 영역을 좌우 한 쌍으로 찾는다.</summary>
    internal static class CosmeticEyeLandmarks
    {
        /// <summary>
        /// One detected eye in mesh space. Center blends the vertex mean with the box centre,
        /// Normal is the mean vertex normal, and Height is the cluster's vertical extent. Surface
        /// is the cluster's farthest reach from Center along Normal, and Count is its number of
        /// vertices.
        /// </summary>
        internal sealed class Eye
        {
            public Vector3 Center;
            public Vector3 Normal;
            public float Height;
            public float Surface;
            public int Count;
        }

        /// <summary>
        /// Holds successful readbacks for the session; ResetCache empties it when Unity registers
        /// its subsystems at startup.
        /// </summary>
        private static readonly Dictionary<Texture, Pixels> images = new();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetCache() { images.Clear(); }

        /// <summary>
        /// points, normals and head are per-vertex arrays for this mesh. +z is treated as the
        /// face's front, and vertices at or above scalp are excluded. Both eyes are null when it
        /// returns false.
        /// </summary>
        internal static bool TryFind(Mesh mesh, Material[] materials, Vector3[] points,
            Vector3[] normals, bool[] head, Bounds bounds, float scalp,
            out Eye left, out Eye right)
        {
            left = right = null;
            var uvs = mesh.uv;
            if (uvs.Length != points.Length || normals.Length != points.Length)
                return false;
            // Stores, for each vertex, the last submesh that uses it, which picks its material; a
            // vertex in no triangle stays at 0.
            var subManned = new int[points.Length];
            for (var i = 0; i < mesh.subMeshCount; i++)
                foreach (var vertex in mesh.GetTriangles(i))
                    subManned[vertex] = i;
            var pixels = new Pixels[materials.Length];
            var colors = new Color[materials.Length];
            var scales = new Vector2[materials.Length];
            var offsets = new Vector2[materials.Length];
            for (var i = 0; i < materials.Length; i++)
            {
                var material = materials[i];
                // A material without _BaseColor counts as white, so only its texture decides how
                // dark it is.
                colors[i] = material != null && material.HasProperty("_BaseColor")
                    ? material.GetColor("_BaseColor") : Color.white;
                scales[i] = material != null ? material.mainTextureScale : Vector2.one;
                offsets[i] = material != null ? material.mainTextureOffset : Vector2.zero;
                pixels[i] = material != null ? Read(material.mainTexture) : null;
            }
            var width = bounds.size.x;
            var cell = width * 0.045f;
            // A flat or empty bounds would give a zero cell size, and the grid division would
            // fail.
            if (cell <= 1e-6f)
                return false;
            var grid = new Dictionary<Vector3Int, List<int>>();
            var visited = new HashSet<int>();
            for (var i = 0; i < points.Length; i++)
            {
                var p = points[i];
                // Skips vertices that are outside the head mask or not facing forward. It also
                // skips those within 10% of width of the centre line, at or above scalp, in the
                // lowest 8% of the height below scalp, or in the back 35% of depth.
                if (!head[i] || normals[i].z <= 0.05f || Mathf.Abs(p.x - bounds.center.x) <= width * 0.1f
                    || p.y >= scalp || p.y <= bounds.min.y + (scalp - bounds.min.y) * 0.08f || p.z <= bounds.min.z + bounds.size.z * 0.35f)
                    continue;
                var sub = subManned[i];
                if (sub >= materials.Length || materials[sub] == null)
                    continue;
                var tint = colors[sub];
                var picture = pixels[sub];
                // A material whose texture could not be read drops the vertex instead of judging
                // it by tint alone; untextured materials use tint only.
                if (picture != null)
                {
                    var uv = Vector2.Scale(uvs[i], scales[sub]) + offsets[sub];
                    // Tiled UVs wrap into 0..1 before mapping to a pixel, and Min keeps the index
                    // inside the image; u = 1.25 on 512 pixels gives column 128.
                    var x = Mathf.Min((int)(Mathf.Repeat(uv.x, 1f) * picture.Width), picture.Width - 1);
                    var y = Mathf.Min((int)(Mathf.Repeat(uv.y, 1f) * picture.Height), picture.Height - 1);
                    tint *= (Color)picture.Colors[y * picture.Width + x];
                }
                else if (materials[sub].mainTexture != null)
                    continue;
                // 어둡게 칠해진 정점만 눈 후보로 남긴다.
                if (Mathf.Max(tint.r, Mathf.Max(tint.g, tint.b)) >= 0.22f)
                    continue;
                var c = Cell(p, cell);
                if (!grid.TryGetValue(c, out var list))
                    grid[c] = list = new List<int>();
                list.Add(i);
                visited.Add(i);
            }
            var eyes = new List<Eye>();
            // visited holds candidates not yet put in any cluster. Each round takes one of them
            // and flood-fills through the 27 surrounding cells, taking vertices within one cell
            // size.
            while (visited.Count > 0)
            {
                int first = -1;
                foreach (var vertex in visited)
                {
                    first = vertex;
                    break;
                }
                visited.Remove(first);
                var stack = new Stack<int>();
                stack.Push(first);
                var component = new List<int>();
                while (stack.Count > 0)
                {
                    var vertex = stack.Pop();
                    component.Add(vertex);
                    var c = Cell(points[vertex], cell);
                    for (var x = -1; x <= 1; x++)
                        for (var y = -1; y <= 1; y++)
                            for (var z = -1; z <= 1; z++)
                            {
                                if (!grid.TryGetValue(c + new Vector3Int(x, y, z), out var neighbors))
                                    continue;
                                foreach (var other in neighbors)
                                    if (visited.Contains(other) && (points[other] - points[vertex]).sqrMagnitude <= cell * cell)
                                    {
                                        visited.Remove(other);
                                        stack.Push(other);
                                    }
                            }
                }
                // Clusters of fewer than three vertices are dropped.
                if (component.Count < 3)
                    continue;
                var box = new Bounds(points[component[0]], Vector3.zero);
                var center = Vector3.zero;
                var normal = Vector3.zero;
                foreach (var i in component)
                {
                    box.Encapsulate(points[i]);
                    center += points[i];
                    normal += normals[i];
                }
                // Rejects clusters narrower than 0.5% of width in x or y, taller than half the
                // height below scalp, or wider than 30% of width.
                if (box.size.y <= width * 0.005f || box.size.y > (scalp - bounds.min.y) * 0.5f
                    || box.size.x <= width * 0.005f || box.size.x > width * 0.3f)
                    continue;
                // Halfway between the vertex mean and the box centre, so densely meshed parts pull
                // the centre less than the mean alone would.
                center = Vector3.Lerp(center / component.Count, box.center, 0.5f);
                normal.Normalize();
                // An eye has to face forward: its mean normal needs z above 0.2.
                if (normal.z <= 0.2f)
                    continue;
                var surface = 0f;
                foreach (var i in component)
                    surface = Mathf.Max(surface, Vector3.Dot(points[i] - center, normal));
                eyes.Add(new Eye { Center = center, Normal = normal, Height = box.size.y, Surface = surface, Count = component.Count });
            }
            // Pairs need a on the lower-x side and b on the higher-x side, at least 20% of width
            // apart in x. They must also be within 20% of height in y and 20% of width in z, and
            // the smaller count must be at least 15% of the larger. The score is the geometric
            // mean of the counts over 1 + 4 × (y + z offset) / width; counts 40 and 90 with no
            // offset score 60.
            var best = 0f;
            foreach (var a in eyes)
                foreach (var b in eyes)
                {
                    if (a.Center.x >= bounds.center.x || b.Center.x <= bounds.center.x || b.Center.x - a.Center.x < width * 0.2f
                        || Mathf.Abs(a.Center.y - b.Center.y) > bounds.size.y * 0.2f
                        || Mathf.Abs(a.Center.z - b.Center.z) > width * 0.2f
                        || Mathf.Min(a.Count, b.Count) < Mathf.Max(a.Count, b.Count) * 0.15f)
                        continue;
                    var separation = Mathf.Abs(a.Center.y - b.Center.y) + Mathf.Abs(a.Center.z - b.Center.z);
                    var score = Mathf.Sqrt(a.Count * (float)b.Count) / (1f + separation / width * 4f);
                    if (score > best) { best = score; left = a; right = b; }
                }
            return left != null && right != null;
        }

        /// <summary>
        /// Floors each axis, so negative coordinates fall in their own cells instead of merging
        /// with cell 0.
        /// </summary>
        private static Vector3Int Cell(Vector3 p, float size) =>
            new(Mathf.FloorToInt(p.x / size), Mathf.FloorToInt(p.y / size), Mathf.FloorToInt(p.z / size));

        private sealed class Pixels
        {
            public Color32[] Colors;
            public int Width, Height;
        }

        // 텍스처를 512² 임시 RT로 Blit 해 픽셀을 읽는다. 성공한 결과만 텍스처별로 캐시한다.
        private static Pixels Read(Texture texture)
        {
            // With no graphics device there is nothing to blit or read back, so nothing is
            // sampled.
            if (texture == null || SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
                return null;
            if (images.TryGetValue(texture, out var image))
                return image;
            var active = RenderTexture.active;
            RenderTexture temp = null;
            Texture2D readback = null;
            try
            {
                // Blit stretches any source size onto 512 × 512, so the UV lookup in TryFind works
                // for any texture size.
                temp = RenderTexture.GetTemporary(512, 512, 0,
                    RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                Graphics.Blit(texture, temp);
                RenderTexture.active = temp;
                readback = new Texture2D(512, 512, TextureFormat.RGBA32, false, false);
                readback.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
                readback.Apply();
                var result = new Pixels { Colors = readback.GetPixels32(), Width = 512, Height = 512 };
                images[texture] = result;
                return result;
            }
            catch (UnityException) { return null; }
            finally
            {
                // Restores the render texture that was active before and frees both temporaries,
                // on success or failure.
                RenderTexture.active = active;
                if (temp != null) RenderTexture.ReleaseTemporary(temp);
                if (readback != null) { if (Application.isPlaying) Object.Destroy(readback); else Object.DestroyImmediate(readback); }
            }
        }
    }
}
