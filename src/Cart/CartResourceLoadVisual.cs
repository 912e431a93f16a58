/*
 * Builds, in code, a bin under a cart that shows stone and sand loads. It holds a wooden divider,
 * two raised rail tiers, 36 stone pieces on the left half and one sand mound on the right half.
 * Four plates each carry a stone row and a sand row with an icon, a count label and a fill bar.
 * The constructor builds all of this and ends with one Apply call. After that, callers use Apply
 * to rescale and show or hide the pieces from counts and capacities, and SetVisible toggles the
 * whole bin. Every mesh and material it creates is recorded so that Dispose can destroy them
 * together with the root object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 채집 수레의 돌과 모래 적재량을 2칸 상자로 보이게 담당한다.
    /// 원본 메시와 머티리얼은 복제해서 쓰므로 공유 에셋을 수정하지 않는다.
    /// </summary>
    public sealed class CartResourceLoadVisual : System.IDisposable
    {
        private readonly GameObject root;
        private readonly Transform sand;
        private readonly Transform volume;
        private readonly Mesh cube;
        private readonly Mesh stoneMesh;
        private readonly Material timber;
        private readonly Material dark;
        private readonly Material gravel;
        private readonly Material sandMaterial;
        /// <summary>
        /// 36 stones are laid out as 3 height tiers × 4 lanes × 3 columns. Apply turns them on in
        /// index order, so the bottom tier fills first.
        /// </summary>
        private readonly Transform[] rocks = new Transform[36];
        /// <summary>
        /// Each entry is one raised rail ring. Apply shows the first N of them as the larger
        /// capacity grows.
        /// </summary>
        private readonly Transform[] extensions = new Transform[2];
        private readonly List<TextMeshPro> stoneCounts = new();
        private readonly List<TextMeshPro> sandCounts = new();
        private readonly List<Transform> stoneBars = new();
        private readonly List<Transform> sandBars = new();
        /// <summary>
        /// Owns the generated cube, stone and mound meshes, which Dispose destroys.
        /// </summary>
        private readonly List<Mesh> meshes = new();
        /// <summary>
        /// Owns the four tinted materials made by Solid, which Dispose destroys.
        /// </summary>
        private readonly List<Material> materials = new();
        /// <summary>
        /// These cached values start at -1 so that the constructor's Apply(0, 3, 0, 3) cannot hit
        /// the unchanged-input early return.
        /// </summary>
        private int lastStone = -1;
        private int lastStoneCapacity = -1;
        private int lastSand = -1;
        private int lastSandCapacity = -1;

        /// <summary>
        /// floorHeight lifts the whole bin above the cart origin. sourceStone goes through
        /// Normalize, which reads isReadable, and sourceMaterial serves as the template for every
        /// tinted material.
        /// </summary>
        public CartResourceLoadVisual(Transform cart, float floorHeight, Mesh sourceStone, Material sourceMaterial)
        {
            root = new GameObject("BulkResourceBins");
            root.transform.SetParent(cart, false);
            root.transform.localPosition = Vector3.up * floorHeight;
            cube = BuildCube();
            stoneMesh = Normalize(sourceStone);
            meshes.Add(cube);
            meshes.Add(stoneMesh);
            timber = Solid(sourceMaterial, "Bin divider wood", new Color(0.42f, 0.23f, 0.11f));
            dark = Solid(sourceMaterial, "Stock plate", new Color(0.07f, 0.09f, 0.1f));
            gravel = Solid(sourceMaterial, "Bulk grey stone", new Color(0.43f, 0.49f, 0.53f));
            sandMaterial = Solid(sourceMaterial, "Bulk warm sand", new Color(0.73f, 0.56f, 0.28f));
            volume = new GameObject("ExpandableResourceVolume").transform;
            volume.SetParent(root.transform, false);
            for (int i = 0; i < extensions.Length; i++)
            {
                Transform ext = new GameObject("BinExpansionTier" + (i + 1)).transform;
                ext.SetParent(root.transform, false);
                // Each tier sits 0.18 higher than the one below: tier 1 rails at y 0.48, tier 2 at
                // y 0.66.
                float y = 0.48f + i * 0.18f;
                // side takes only the values -1 and 1, so each pass places the left and right side
                // rails and the back and front end rails.
                for (int side = -1; side <= 1; side += 2)
                {
                    Box("Raised bin rail", ext, new Vector3(side * 0.68f, y, -0.1f), new Vector3(0.06f, 0.12f, 1.57f), timber);
                    Box("Raised end rail", ext, new Vector3(0f, y, -0.1f + side * 0.78f), new Vector3(1.42f, 0.12f, 0.06f), timber);
                }
                extensions[i] = ext;
            }
            Box("Bin divider", root.transform, new Vector3(0f, 0.23f, -0.1f), new Vector3(0.035f, 0.46f, 1.4f), timber);
            for (int i = 0; i < rocks.Length; i++)
            {
                // Index decomposition example: i = 17 gives tier 17/12 = 1, lane (17%12)/3 = 1,
                // column 17%3 = 2. The sin/cos offsets jitter positions by about a centimetre, and
                // they come out the same on every build.
                int tier = i / 12;
                int lane = (i % 12) / 3;
                int x = i % 3;
                Transform rock = Rendered("Bulk stone", volume, stoneMesh, gravel);
                rock.localPosition = new Vector3(-0.29f + (x - 1) * 0.17f + Mathf.Sin(i * 5.1f) * 0.012f,
                    0.1f + tier * 0.145f + Mathf.Sin(i * 2.3f) * 0.013f,
                    -0.61f + lane * 0.33f + Mathf.Cos(i * 4.7f) * 0.018f);
                rock.localRotation = Quaternion.Euler(0f, (i % 2) * 180 + Mathf.Sin(i) * 10f, 0f);
                // Apply rebuilds this same base scale when it shrinks partly filled stones, so the
                // two expressions must be changed together.
                rock.localScale = new Vector3(0.215f, 0.205f + (i % 3) * 0.012f, 0.35f);
                rocks[i] = rock;
            }
            Mesh mound = BuildSandMound();
            meshes.Add(mound);
            sand = Rendered("Sand bulk fill", volume, mound, sandMaterial);
            // One plate is placed on each outer face, and every plate adds one label and one bar
            // to each resource list. As a result, Apply updates four labels and four bars per
            // resource.
            Plate(new Vector3(-0.79f, 0.24f, -0.1f), Vector3.left);
            Plate(new Vector3(0.79f, 0.24f, -0.1f), Vector3.right);
            Plate(new Vector3(0f, 0.24f, 0.84f), Vector3.forward);
            Plate(new Vector3(0f, 0.24f, -1.05f), Vector3.back);
            // Starts empty at capacity 3: all stones, the sand and all bars are hidden, and the
            // labels read "0 / 3".
            Apply(0, 3, 0, 3);
        }

        public void SetVisible(bool visible) => root.SetActive(visible);

        /// <summary>
        /// Returns at once when all four inputs equal the previous call, so calling this every
        /// frame only costs the comparison.
        /// </summary>
        public void Apply(int stoneCount, int stoneCapacity, int sandCount, int sandCapacity)
        {
            if (lastStone == stoneCount && lastStoneCapacity == stoneCapacity &&
                lastSand == sandCount && lastSandCapacity == sandCapacity)
            {
                return;
            }
            lastStone = stoneCount;
            lastStoneCapacity = stoneCapacity;
            lastSand = sandCount;
            lastSandCapacity = sandCapacity;
            // Extra tiers follow the larger capacity with integer division: 3 or 4 gives 0, 5 or 6
            // gives 1, 7 or more gives 2. Capacities below 3 give a negative value that clamps to
            // 0. At 2 tiers the volume scales to 1.12 × 1.6 × 1.07.
            int extraTiers = Mathf.Clamp((Mathf.Max(stoneCapacity, sandCapacity) - 3) / 2, 0, 2);
            volume.localScale = new Vector3(1f + extraTiers * 0.06f, 1f + extraTiers * 0.3f, 1f + extraTiers * 0.035f);
            for (int i = 0; i < extensions.Length; i++)
            {
                extensions[i].gameObject.SetActive(i < extraTiers);
            }
            float stoneFraction = Fraction(stoneCount, stoneCapacity);
            float sandFraction = Fraction(sandCount, sandCapacity);
            // fill = clamp01(fraction × 36 − i). For 1 stone of 7, fraction × 36 ≈ 5.14, so rocks
            // 0 to 4 are full, rock 5 gets fill 0.14, and the rest are hidden. The cube root makes
            // the volume proportional to fill, so rock 5 is drawn at about 0.52 of its size.
            for (int i = 0; i < rocks.Length; i++)
            {
                // 부피 합을 적재량에 맞춰 36개 돌을 순서대로 켠다.
                float fill = Mathf.Clamp01(stoneFraction * rocks.Length - i);
                rocks[i].gameObject.SetActive(fill > 0f);
                rocks[i].localScale = new Vector3(0.215f, 0.205f + (i % 3) * 0.012f, 0.35f) * Mathf.Pow(fill, 1f / 3f);
            }
            // The mound's base lies at y = 0, so scaling only y by the fraction lowers its surface
            // toward the floor. The mound is hidden only at zero, even if the fraction is tiny.
            sand.gameObject.SetActive(sandCount > 0);
            sand.localScale = new Vector3(1f, sandFraction, 1f);
            foreach (TextMeshPro label in stoneCounts)
            {
                label.SetText("{0} / {1}", stoneCount, stoneCapacity);
            }
            foreach (TextMeshPro label in sandCounts)
            {
                label.SetText("{0} / {1}", sandCount, sandCapacity);
            }
            foreach (Transform bar in stoneBars)
            {
                FillBar(bar, stoneFraction);
            }
            foreach (Transform bar in sandBars)
            {
                FillBar(bar, sandFraction);
            }
        }

        /// <summary>
        /// A capacity of 0 or less yields 0 instead of dividing by zero. Counts above capacity
        /// clamp to 1 and negative counts clamp to 0.
        /// </summary>
        private static float Fraction(int count, int capacity)
        {
            return capacity <= 0 ? 0f : Mathf.Clamp01(count / (float)capacity);
        }

        /// <summary>
        /// The width is 0.36 × fill and the centre is −0.08 + 0.18 × fill, so the left edge stays
        /// at x = −0.08. At fill 1 the centre is 0.1, which matches the position Row sets. The y
        /// value set by Row is kept.
        /// </summary>
        private static void FillBar(Transform bar, float fill)
        {
            bar.gameObject.SetActive(fill > 0f);
            bar.localScale = new Vector3(0.36f * fill, 0.018f, 0.008f);
            bar.localPosition = new Vector3(-0.08f + 0.18f * fill, bar.localPosition.y, -0.049f);
        }

        private void Plate(Vector3 position, Vector3 outward)
        {
            Transform plate = new GameObject("Resource stock plate").transform;
            plate.SetParent(root.transform, false);
            plate.localPosition = position;
            // LookRotation(-outward) points the plate's local +z into the cart, so the face parts
            // placed at negative z end up on the outside.
            plate.localRotation = Quaternion.LookRotation(-outward, Vector3.up);
            Box("Wood frame", plate, Vector3.zero, new Vector3(0.72f, 0.36f, 0.055f), timber);
            Box("Dark face", plate, new Vector3(0f, 0f, -0.03f), new Vector3(0.67f, 0.31f, 0.012f), dark);
            Row(plate, 0.078f, gravel, stoneCounts, stoneBars);
            Row(plate, -0.078f, sandMaterial, sandCounts, sandBars);
        }

        private void Row(Transform plate, float y, Material material, List<TextMeshPro> labels, List<Transform> bars)
        {
            // Both rows reuse the stone mesh as their icon, and the row material tints it grey for
            // stone or warm for sand.
            Transform icon = Rendered("Resource icon", plate, stoneMesh, material);
            icon.localPosition = new Vector3(-0.22f, y, -0.078f);
            icon.localScale = new Vector3(0.1f, 0.1f, 0.065f);
            GameObject labelObject = new GameObject("Stock count");
            labelObject.transform.SetParent(plate, false);
            labelObject.transform.localPosition = new Vector3(0.1f, y + 0.012f, -0.041f);
            TextMeshPro label = labelObject.AddComponent<TextMeshPro>();
            label.font = TMP_Settings.defaultFontAsset;
            label.fontSize = 1.25f;
            label.color = Color.white;
            label.alignment = TextAlignmentOptions.Center;
            label.rectTransform.sizeDelta = new Vector2(0.39f, 0.12f);
            label.textWrappingMode = TextWrappingModes.NoWrap;
            labels.Add(label);
            Transform bar = Box("Fill gauge", plate, new Vector3(0.1f, y - 0.05f, -0.028f), new Vector3(0.36f, 0.018f, 0.008f), material);
            bar.localPosition = new Vector3(0.1f, y - 0.05f, -0.049f);
            bars.Add(bar);
        }

        /// <summary>
        /// Copies the template, then replaces its base texture with plain white so that _BaseColor
        /// alone sets the visible colour. Each copy is recorded for Dispose.
        /// </summary>
        private Material Solid(Material template, string name, Color color)
        {
            Material material = new(template) { name = name };
            material.SetTexture("_BaseMap", Texture2D.whiteTexture);
            material.SetColor("_BaseColor", color);
            material.SetFloat("_Smoothness", 0.1f);
            materials.Add(material);
            return material;
        }

        private Transform Box(string name, Transform parent, Vector3 position, Vector3 size, Material material)
        {
            Transform box = Rendered(name, parent, cube, material);
            box.localPosition = position;
            box.localScale = size;
            return box;
        }

        /// <summary>
        /// Assigns sharedMesh and sharedMaterial, so all 36 stones use the one stoneMesh and the
        /// gravel material rather than per-object copies.
        /// </summary>
        private static Transform Rendered(string name, Transform parent, Mesh mesh, Material material)
        {
            GameObject gameObject = new(name);
            gameObject.transform.SetParent(parent, false);
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
            return gameObject.transform;
        }

        /// <summary>
        /// A mesh that is not CPU-readable cannot supply vertices, so a generated boulder replaces
        /// it. Otherwise a copy is recentred and divided by its bounds size to fit a 1×1×1 box, so
        /// the localScale values become real sizes. For example, a 2×1×4 source becomes 1×1×1. The
        /// 0.001 floor avoids dividing by zero on a flat axis.
        /// </summary>
        private static Mesh Normalize(Mesh source)
        {
            if (!source.isReadable)
            {
                return BuildBoulder();
            }
            Mesh mesh = Object.Instantiate(source);
            mesh.name = "Bulk stone shape";
            Vector3 size = source.bounds.size;
            Vector3 center = source.bounds.center;
            Vector3[] vertices = mesh.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 p = vertices[i] - center;
                vertices[i] = new Vector3(p.x / Mathf.Max(0.001f, size.x), p.y / Mathf.Max(0.001f, size.y), p.z / Mathf.Max(0.001f, size.z));
            }
            mesh.vertices = vertices;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// Three rings of eight points at heights about −0.41, 0 and 0.41 form the boulder. The
        /// middle ring is wider (radius 0.5 against 0.35) and the top ring is turned by 8°. Apex
        /// points at ±0.47 close the ends, and each triangle gets its own three vertices, so the
        /// normals stay flat per facet.
        /// </summary>
        private static Mesh BuildBoulder()
        {
            Vector3[] outline = new Vector3[24];
            for (int ring = 0; ring < 3; ring++)
                for (int i = 0; i < 8; i++)
                {
                    float angle = (i * 45f + (ring == 2 ? 8f : 0f)) * Mathf.Deg2Rad;
                    float radius = (ring == 1 ? 0.5f : 0.35f) * (1f + Mathf.Sin(i * 4.1f) * 0.07f);
                    outline[ring * 8 + i] = new Vector3(Mathf.Cos(angle) * radius, (ring - 1) * 0.41f + Mathf.Sin(i * 2.4f) * 0.025f, Mathf.Sin(angle) * radius);
                }
            List<Vector3> vertices = new();
            List<int> triangles = new();
            void Face(Vector3 a, Vector3 b, Vector3 c)
            {
                int start = vertices.Count;
                vertices.Add(a);
                vertices.Add(b);
                vertices.Add(c);
                triangles.Add(start);
                triangles.Add(start + 1);
                triangles.Add(start + 2);
            }
            for (int i = 0; i < 8; i++)
            {
                int next = (i + 1) % 8;
                Face(new Vector3(0, -0.47f, 0), outline[i], outline[next]);
                // The top cap lists its ring points in the reverse order of the bottom cap, so the
                // two caps wind in opposite directions.
                Face(new Vector3(0, 0.47f, 0), outline[16 + next], outline[16 + i]);
                for (int side = 0; side < 2; side++)
                {
                    // side 0 joins ring 0 to ring 1, and side 1 joins ring 1 to ring 2, each with
                    // two triangles per segment.
                    int a = side * 8, b = a + 8;
                    Face(outline[a + i], outline[b + i], outline[a + next]);
                    Face(outline[a + next], outline[b + i], outline[b + next]);
                }
            }
            Mesh mesh = new Mesh { name = "Faceted bulk stone", vertices = vertices.ToArray(), triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        private static Mesh BuildCube()
        {
            Vector3[] corners =
            {
                new(-.5f,-.5f,-.5f), new(.5f,-.5f,-.5f), new(.5f,.5f,-.5f), new(-.5f,.5f,-.5f),
                new(-.5f,-.5f,.5f), new(.5f,-.5f,.5f), new(.5f,.5f,.5f), new(-.5f,.5f,.5f)
            };
            // The index list is written against the eight corners, then the loop below gives every
            // index its own vertex.
            int[] tris = { 0,2,1,0,3,2, 4,5,6,4,6,7, 0,4,7,0,7,3, 1,2,6,1,6,5, 0,1,5,0,5,4, 3,7,6,3,6,2 };
            Vector3[] vertices = new Vector3[tris.Length];
            for (int i = 0; i < tris.Length; i++)
            {
                // 공유되는 코너의 자동 법선이 6개 판을 둥글게 보이게 하지 않도록 면마다 직각 법선을 둔다.
                vertices[i] = corners[tris[i]];
                tris[i] = i;
            }
            Mesh mesh = new Mesh { name = "Bin box", vertices = vertices, triangles = tris };
            mesh.RecalculateNormals();
            return mesh;
        }

        /// <summary>
        /// Uses a 5×9 grid of points covering x from 0.025 to 0.57 and z from −0.79 to 0.60. Height
        /// is 0.37 along the edges, rises to 0.50 at the centre, and carries a small ripple. Skirt
        /// walls drop every border edge to y = 0, so the mound reads as a solid block however far
        /// Apply squashes it.
        /// </summary>
        private static Mesh BuildSandMound()
        {
            Vector3 Point(int x, int z)
            {
                float nx = x / 4f;
                float nz = z / 8f;
                float hill = .37f + .13f * Mathf.Sin(nx * Mathf.PI) * Mathf.Sin(nz * Mathf.PI) +
                    Mathf.Sin(x * 3.1f + z * 4.2f) * .018f;
                return new Vector3(.025f + nx * .545f, hill, -.79f + nz * 1.39f);
            }
            List<Vector3> vertices = new();
            List<int> indices = new();
            void Triangle(Vector3 a, Vector3 b, Vector3 c)
            {
                int first = vertices.Count;
                vertices.Add(a);
                vertices.Add(b);
                vertices.Add(c);
                indices.Add(first);
                indices.Add(first + 1);
                indices.Add(first + 2);
            }
            // Makes one vertical quad, as two triangles, from the top edge a–b straight down to
            // the floor.
            void Edge(Vector3 a, Vector3 b)
            {
                Vector3 floorA = new Vector3(a.x, 0f, a.z);
                Vector3 floorB = new Vector3(b.x, 0f, b.z);
                Triangle(a, b, floorA);
                Triangle(b, floorB, floorA);
            }
            for (int z = 0; z < 8; z++)
            {
                for (int x = 0; x < 4; x++)
                {
                    Triangle(Point(x, z), Point(x, z + 1), Point(x + 1, z));
                    Triangle(Point(x + 1, z), Point(x, z + 1), Point(x + 1, z + 1));
                }
            }
            for (int x = 0; x < 4; x++)
            {
                Edge(Point(x, 0), Point(x + 1, 0));
                // The far edges pass their points in reverse order compared with the near edges,
                // so the two skirts wind opposite ways.
                Edge(Point(x + 1, 8), Point(x, 8));
            }
            for (int z = 0; z < 8; z++)
            {
                Edge(Point(0, z + 1), Point(0, z));
                Edge(Point(4, z), Point(4, z + 1));
            }
            Mesh mesh = new Mesh { name = "Faceted sand load", vertices = vertices.ToArray(), triangles = indices.ToArray() };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// Destroying root also removes every child renderer, plate and label. The meshes and
        /// materials are separate objects, so they need their own destroy calls.
        /// </summary>
        public void Dispose()
        {
            Destroy(root);
            foreach (Mesh mesh in meshes) Destroy(mesh);
            foreach (Material material in materials) Destroy(material);
        }

        /// <summary>
        /// The null check uses Unity's overloaded equality, so objects that were already destroyed
        /// are skipped. Deferred Destroy is used in play mode and DestroyImmediate outside it.
        /// </summary>
        private static void Destroy(Object value)
        {
            if (value == null)
            {
                return;
            }
            if (Application.isPlaying)
            {
                Object.Destroy(value);
            }
            else
            {
                Object.DestroyImmediate(value);
            }
        }
    }
}
