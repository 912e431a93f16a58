/*
 * Recolours clothing on a skinned body by splitting its mesh: triangles whose weights lean on the
 * torso, shoulder and upper-arm bones move into one extra submesh, and that submesh gets a tinted
 * copy of a body material. Apply puts back the source mesh and materials when the item does not
 * change clothing colour. Otherwise it builds the clothed mesh or reuses it from a static two-way
 * cache, prepares this component's cloth material once, sets its colour and appends it as the last
 * material. Because the reverse map leads Original back to the source, repeated Apply calls always
 * start from the unsplit mesh. ClothingRegions uses a union-find to group triangles that share
 * welded corners, then classifies each group by majority vote, so cloth edges follow mesh pieces
 * rather than single triangles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cosmetics
{
    /// <summary>옷 색을 "입힌다": 몸 메시에서 옷이 있는 영역을 떼어 옷 색 머티리얼을 덧입힌다.</summary>
    public sealed class CosmeticClothingColor : MonoBehaviour
    {
        /// <summary>
        /// A triangle votes cloth when the cloth-bone weights summed over its three corners reach
        /// 0.5 × 3 = 1.5.
        /// </summary>
        private const float ClothWeightThreshold = 0.5f;
        /// <summary>
        /// Bone names that mark a vertex as clothing, matched exactly against the transform names
        /// in the renderer's bones array.
        /// </summary>
        private static readonly HashSet<string> ClothBones = new()
        {
            "Spine", "Chest", "UpperChest",
            "LeftShoulder", "RightShoulder", "LeftUpperArm", "RightUpperArm",
        };

        /// <summary>
        /// Shared by all instances: each source mesh maps to its one split copy, and the reverse
        /// map traces a split copy on a renderer back to its source. Entries are never removed
        /// here; a destroyed mesh compares equal to null, which both lookups check.
        /// </summary>
        private static readonly Dictionary<Mesh, Mesh> clothedByOriginal = new();
        private static readonly Dictionary<Mesh, Mesh> originalByClothed = new();

        /// <summary>몸 메시 원본(읽기 전용 공유 에셋). 없으면 null.</summary>
        public Mesh OriginalMesh(SkinnedMeshRenderer skin)
        {
            // Goes through Original, so a renderer already showing the split mesh still yields its
            // source.
            return skin != null ? Original(skin.sharedMesh) : null;
        }

        /// <summary>몸의 머티리얼. 없으면 null.</summary>
        public Material OriginalMaterial(SkinnedMeshRenderer skin)
        {
            return skin != null ? skin.sharedMaterial : null;
        }

        /// <summary>
        /// With null, or with an item whose ChangesClothingColor is false, the source mesh and the
        /// first subMeshCount materials go back. Otherwise the split mesh gets the body materials
        /// plus the cloth material in the extra last slot. If Clothed or PrepareClothMaterial
        /// fails, the renderer keeps what it showed before.
        /// </summary>
        public void Apply(CosmeticItemDefinition item)
        {
            var body = PlayerCosmetics.FindBodySkin(this);
            if (body == null || body.sharedMesh == null)
                return;
            var original = Original(body.sharedMesh);
            // Trimming or padding to the source submesh count drops a cloth material appended by
            // an earlier Apply; for example, 3 materials on a 2-submesh source give 2.
            var originalMaterials = OriginalMaterials(body, original);
            if (item == null || !item.ChangesClothingColor)
            {
                body.sharedMesh = original;
                body.sharedMaterials = originalMaterials;
                return;
            }
            var clothed = Clothed(original, body.bones, this);
            if (clothed == null || !PrepareClothMaterial(originalMaterials, original, clothed))
                return;
            // The one cloth material is reused across calls, so a later item only recolours it.
            clothMaterial.color = item.ClothingColor;
            body.sharedMesh = clothed;
            // Its index equals the source submesh count, which matches the cloth submesh that
            // Clothed appends last.
            var materials = new Material[originalMaterials.Length + 1];
            originalMaterials.CopyTo(materials, 0);
            materials[originalMaterials.Length] = clothMaterial;
            body.sharedMaterials = materials;
        }

        /// <summary>
        /// Owned by this component: PrepareClothMaterial creates it lazily and OnDestroy frees it.
        /// </summary>
        private Material clothMaterial;

        private void OnDestroy()
        {
            if (clothMaterial == null)
                return;
            // Destroy is deferred and only works in play mode; in the editor the material has to
            // be freed immediately.
            if (Application.isPlaying) Destroy(clothMaterial);
            else DestroyImmediate(clothMaterial);
        }

        /// <summary>
        /// Returns true when a cloth material already exists or was just built. The materials array
        /// is indexed by submesh, so it needs original.subMeshCount entries, which
        /// OriginalMaterials provides.
        /// </summary>
        private bool PrepareClothMaterial(Material[] materials, Mesh original, Mesh clothed)
        {
            if (clothMaterial != null)
                return true;
            // 옷으로 옮겨진 삼각형이 가장 많은 서브메시의 머티리얼을 바탕으로 삼는다.
            var dominant = 0;
            // Starting below zero lets the first submesh with a material win even if it lost no
            // triangles. The removed count is an index difference, e.g. 900 − 600 = 300 indices,
            // or 100 triangles.
            var dominantRemoved = -1L;
            for (var i = 0; i < original.subMeshCount; i++)
            {
                var removed = (long)original.GetIndexCount(i) - clothed.GetIndexCount(i);
                if (materials[i] != null && removed > dominantRemoved)
                {
                    dominant = i;
                    dominantRemoved = removed;
                }
            }
            // When no submesh has a material, dominant stays 0 and materials[0] is null, so the
            // fallback resource is loaded.
            var source = materials.Length > 0 ? materials[dominant] : null;
            if (source == null)
                source = Resources.Load<Material>("RuntimeMaterials/Lit");
            if (source == null)
            {
                Debug.LogWarning(
                    "CosmeticClothingColor: 몸에 머티리얼이 없어 옷 색을 입히지 않는다.",
                    this);
                return false;
            }
            // A textured base switches to the tint shader resource and keeps its texture; an
            // untextured base keeps its own shader and is tinted through the colour alone.
            var shader = source.mainTexture != null
                ? Resources.Load<Shader>("Cosmetics/ClothingTint")
                : source.shader;
            // No material is made here, and clothMaterial stays null, so the next Apply tries
            // again.
            if (shader == null)
                return false;
            clothMaterial = new Material(source);
            clothMaterial.name = "CosmeticCloth";
            if (source.mainTexture != null)
            {
                clothMaterial.shader = shader;
                clothMaterial.mainTexture = source.mainTexture;
            }
            return true;
        }

        /// <summary>
        /// Copies the renderer's materials into an array sized to the source submesh count;
        /// trailing slots stay null when the renderer has fewer materials.
        /// </summary>
        private static Material[] OriginalMaterials(SkinnedMeshRenderer skin, Mesh original)
        {
            var materials = skin.sharedMaterials;
            var resized = new Material[original != null ? original.subMeshCount : materials.Length];
            Array.Copy(materials, resized, Mathf.Min(materials.Length, resized.Length));
            return resized;
        }

        /// <summary>
        /// Maps a split mesh back to its source. Any other mesh, or one whose source was destroyed,
        /// is returned unchanged.
        /// </summary>
        private static Mesh Original(Mesh mesh)
        {
            return mesh != null && originalByClothed.TryGetValue(mesh, out var original) && original != null
                ? original
                : mesh;
        }

        /// <summary>몸 메시의 옷 버전을 만들어 돌려준다(같은 원본은 캐시). </summary>
        private static Mesh Clothed(Mesh original, Transform[] bones, UnityEngine.Object context)
        {
            // A cached split mesh that has since been destroyed compares equal to null, so it is
            // rebuilt.
            if (clothedByOriginal.TryGetValue(original, out var cached) && cached != null)
                return cached;
            // Index and weight data can only be read on the CPU when the mesh asset is readable.
            if (!original.isReadable)
            {
                Debug.LogWarning(
                    $"CosmeticClothingColor: 몸 메시 '{original.name}' 를 읽을 수 없는 메시라 옷 색을 입히지 않는다. FBX 의 Read/Write 를 켤 것.",
                    context);
                return null;
            }
            // One entry per renderer bone index: true when that bone's name is in ClothBones,
            // false for null bones.
            var isCloth = new bool[bones.Length];
            for (var i = 0; i < bones.Length; i++)
                isCloth[i] = bones[i] != null && ClothBones.Contains(bones[i].name);
            var weights = original.boneWeights;
            var vertices = original.vertices;
            var subMeshCount = original.subMeshCount;
            // Skin triangles stay in their own submesh; cloth triangles from every submesh are
            // pooled into one list.
            var skin = new List<int>[subMeshCount];
            var cloth = new List<int>();
            for (var s = 0; s < subMeshCount; s++)
            {
                var triangles = original.GetTriangles(s);
                skin[s] = new List<int>(triangles.Length);
                // Flags come per triangle, so the triangle starting at index offset t uses
                // isClothRegion[t / 3].
                var isClothRegion = ClothingRegions(triangles, vertices, weights, isCloth);
                for (var t = 0; t + 2 < triangles.Length; t += 3)
                {
                    var target = isClothRegion[t / 3] ? cloth : skin[s];
                    target.Add(triangles[t]);
                    target.Add(triangles[t + 1]);
                    target.Add(triangles[t + 2]);
                }
            }
            // Nothing is split or cached, so the same check runs again on the next Apply.
            if (cloth.Count == 0)
            {
                Debug.LogWarning(
                    $"CosmeticClothingColor: 몸 메시 '{original.name}' 에 옷 본에 실린 삼각형이 없어 옷 색을 입히지 않는다.",
                    context);
                return null;
            }
            // The copy keeps vertices, weights and bind poses; only the index lists are rewritten,
            // with skin in the old slots and cloth in the new last slot. Passing false skips
            // bounds recalculation, since no vertex moves.
            var clothed = UnityEngine.Object.Instantiate(original);
            clothed.name = original.name;
            clothed.subMeshCount = subMeshCount + 1;
            for (var s = 0; s < subMeshCount; s++)
                clothed.SetTriangles(skin[s], s, false);
            clothed.SetTriangles(cloth, subMeshCount, false);
            // Both directions are recorded: Clothed reuses the split mesh, and Original undoes it.
            clothedByOriginal[original] = clothed;
            originalByClothed[clothed] = original;
            return clothed;
        }

        /// <summary>
        /// A union-find joins two triangles when any of their corners share a position rounded to
        /// 1e-5 and the same dominant bone, so corners split by seams still link up. A triangle
        /// votes cloth when its summed cloth weight is at least 1.5, and a whole group becomes
        /// cloth when at least half its triangles vote so.
        /// </summary>
        private static bool[] ClothingRegions(
            int[] triangles,
            Vector3[] vertices,
            BoneWeight[] weights,
            bool[] isCloth)
        {
            var count = triangles.Length / 3;
            var parent = new int[count];
            var size = new int[count];
            var clothWeight = new int[count];
            var members = new Dictionary<(Vector3Int, int), int>();
            for (var i = 0; i < count; i++)
                parent[i] = i;
            for (var triangle = 0; triangle < count; triangle++)
            {
                var clothWeightSum = 0f;
                for (var v = 0; v < 3; v++)
                {
                    var vertex = triangles[triangle * 3 + v];
                    clothWeightSum += ClothWeight(weights, isCloth, vertex);
                    var key = (
                        Vector3Int.RoundToInt(vertices[vertex] * 100000f),
                        DominantBone(weights, vertex));
                    // The first triangle to use a key stands for it; later triangles with the same
                    // key merge into that triangle's set.
                    if (members.TryGetValue(key, out var other))
                    {
                        var root = Root(parent, triangle);
                        var otherRoot = Root(parent, other);
                        if (root != otherRoot)
                            parent[root] = otherRoot;
                    }
                    else
                    {
                        members.Add(key, triangle);
                    }
                }
                clothWeight[triangle] = clothWeightSum >= ClothWeightThreshold * 3f ? 1 : 0;
            }
            // Counts triangles and votes on each set's root only after all unions are done, so the
            // roots are final.
            var weighted = new int[count];
            for (var triangle = 0; triangle < count; triangle++)
            {
                var root = Root(parent, triangle);
                size[root]++;
                weighted[root] += clothWeight[triangle];
            }
            var regions = new bool[count];
            for (var triangle = 0; triangle < count; triangle++)
            {
                var root = Root(parent, triangle);
                // Votes ≥ half, in integers: 2 of 4 gives 4 ≥ 4, cloth; 1 of 3 gives 2 < 3, skin.
                regions[triangle] = weighted[root] * 2 >= size[root];
            }
            return regions;
        }

        /// <summary>
        /// Path halving: each step points a node at its grandparent, which shortens later lookups.
        /// </summary>
        private static int Root(int[] parents, int value)
        {
            while (parents[value] != value)
            {
                parents[value] = parents[parents[value]];
                value = parents[value];
            }
            return value;
        }

        /// <summary>
        /// Returns the bone index with the largest of the four weights, with the earlier slot
        /// winning ties. It returns -1 when the vertex has no weight entry, so such corners only
        /// match each other.
        /// </summary>
        private static int DominantBone(BoneWeight[] weights, int vertex)
        {
            if (vertex >= weights.Length)
                return -1;
            var weight = weights[vertex];
            var bone = weight.boneIndex0;
            var boneWeight = weight.weight0;
            if (weight.weight1 > boneWeight)
            {
                bone = weight.boneIndex1;
                boneWeight = weight.weight1;
            }
            if (weight.weight2 > boneWeight)
            {
                bone = weight.boneIndex2;
                boneWeight = weight.weight2;
            }
            if (weight.weight3 > boneWeight)
                bone = weight.boneIndex3;
            return bone;
        }

        /// <summary>
        /// Sums the weights of the vertex's bone slots that point at cloth bones; a vertex with no
        /// weight entry gives 0.
        /// </summary>
        private static float ClothWeight(BoneWeight[] weights, bool[] isCloth, int vertex)
        {
            if (vertex >= weights.Length)
                return 0f;
            var weight = weights[vertex];
            return On(isCloth, weight.boneIndex0, weight.weight0)
                + On(isCloth, weight.boneIndex1, weight.weight1)
                + On(isCloth, weight.boneIndex2, weight.weight2)
                + On(isCloth, weight.boneIndex3, weight.weight3);
        }

        /// <summary>
        /// Bone indices beyond the renderer's bones array count as not cloth.
        /// </summary>
        private static float On(bool[] isCloth, int bone, float weight)
        {
            return bone < isCloth.Length && isCloth[bone] ? weight : 0f;
        }
    }
}
