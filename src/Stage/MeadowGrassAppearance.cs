using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Stage
{
    /// <summary>
    /// 평원 바닥에만 거친 풀 뭉치를 섞는다. 길만 고른 조각은 빈 경계선처럼 보였으므로
    /// 플레이어가 설 수 있는 칸마다 다른 조각을 붙여 전체 평원을 덮는다.
    /// </summary>
    public static class MeadowGrassAppearance
    {
        /// <summary>
        /// Cached patch prefabs, loaded once on first Apply; an entry can be null if its resource
        /// is missing.
        /// </summary>
        static GameObject[] patches;

        /// <summary>
        /// 도메인 리로드 없이 재생을 다시 시작해도 이전 세션의 조각 캐시를 버린다.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetCache() => patches = null;

        /// <summary>
        /// Adds one grass patch under a walkable tile root, chosen and shaped deterministically
        /// from the root's position.
        /// </summary>
        public static void Apply(Transform root)
        {
            // Calling again on the same root does nothing, so a tile never gets two patches.
            if (root.Find("MeadowPatch") != null) return;
            if (patches == null)
            {
                patches = new GameObject[3];
                for (int i = 0; i < patches.Length; i++)
                    patches[i] = Resources.Load<GameObject>($"Meadow/GrassPatch{i}");
            }
            Vector3 position = root.position;
            // Position rounded to centimetres and hashed, so the same tile always gets the same
            // patch, rotation and size across sessions and clients.
            uint hash = unchecked((uint)(Mathf.RoundToInt(position.x * 100) * 73856093 ^ Mathf.RoundToInt(position.z * 100) * 19349663));
            GameObject source = patches[hash % patches.Length];
            // A missing prefab leaves the tile unchanged, with its original renderers still on.
            if (source == null) return;
            var instance = Object.Instantiate(source, root);
            instance.name = "MeadowPatch";
            var palette = root.GetComponentInParent<SceneGrassPalette>();
            if (palette != null) palette.Apply(instance, (int)(hash % patches.Length));
            // Natural placement needs an enabled palette; otherwise fixed defaults are used.
            bool natural = palette != null && palette.enabled && palette.NaturalPlacement;
            // 조각이 칸 밖으로 넘치지 않도록 실제 메시 크기로 이동 가능 범위를 계산한다.
            MeshFilter shape = instance.GetComponent<MeshFilter>();
            // Example: hash % 47 = 20 gives a horizontal scale of 0.92.
            float extent = natural ? 0.72f + (hash % 47) * 0.01f : 1; // 0.72~1.18(평소 1.0)
            // 기존 길 조각의 소속 칸만 보존하고 모양은 각 통행 타일에 자연스럽게 맞춘다.
            Vector3 tile = RoadGrid.CellToWorld(RoadGrid.WorldToCell(position), position.y);
            // Without natural placement the patch may move at most 0.25 from the tile centre on
            // each axis.
            float range = 0.25f;
            if (natural)
            {
                Bounds bounds = shape.sharedMesh.bounds;
                Vector2 reach = new(Mathf.Abs(bounds.center.x) + bounds.extents.x, Mathf.Abs(bounds.center.z) + bounds.extents.z);
                // The farther the scaled mesh reaches from its pivot, the less it may move; a
                // reach of one tile or more pins it to the tile centre.
                range = Mathf.Max(0, 1 - reach.magnitude * extent);
            }
            instance.transform.position = new(Mathf.Clamp(position.x, tile.x - range, tile.x + range),
                position.y + 0.006f, Mathf.Clamp(position.z, tile.z - range, tile.z + range));
            instance.transform.rotation = Quaternion.Euler(0, hash % 360, 0);
            Vector3 parent = root.lossyScale;
            float height = natural ? 0.65f + ((hash / 47) % 61) * 0.01f : 0.8f + (hash % 41) * 0.01f; // 0.65~1.25(평소 0.8~1.2)
            // Divides by the parent's world scale so the patch keeps its intended world size; the
            // 0.001 floor avoids dividing by zero.
            instance.transform.localScale = new(extent / Mathf.Max(0.001f, Mathf.Abs(parent.x)),
                height / Mathf.Max(0.001f, Mathf.Abs(parent.y)),
                extent / Mathf.Max(0.001f, Mathf.Abs(parent.z)));
            // Hides every other renderer on the tile so only the new patch shows, and turns off
            // shadows on the patch itself.
            foreach (var old in root.GetComponentsInChildren<Renderer>(true))
                if (!old.transform.IsChildOf(instance.transform))
                    old.enabled = false;
                else old.shadowCastingMode = ShadowCastingMode.Off; // 그림자 끄기
        }
    }
}
