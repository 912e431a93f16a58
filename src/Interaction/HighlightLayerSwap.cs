using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 대상 오브젝트(와 선택적으로 모든 자식 그래픽)의 오브젝트 레이어를 강조 레이어로 잠시 교체하고,
    /// 풀 때 원래 레이어로 되돌린다.
    /// </summary>
    public sealed class HighlightLayerSwap
    {
        private readonly int layer;

        // GO당 하나의 소유 기록. 원본 레이어는 한 번만 기록하고, 마지막 소유자가 풀 때 되돌린다.
        private static readonly Dictionary<GameObject, Claim> Claims = new Dictionary<GameObject, Claim>();
        // 지금 강조 레이어에 있는 그래픽과 그 적용 수.
        private static readonly Dictionary<Renderer, int> Renderers = new Dictionary<Renderer, int>();

        /// <summary>강조 레이어에 있는 모든 그래픽.</summary>
        public static IEnumerable<Renderer> ActiveRenderers => Renderers.Keys;

        /// <summary>렌더러가 켜져 있고 계층에서 활성이면 그려지는 것으로 본다.</summary>
        public static bool IsDrawn(Renderer renderer)
        {
            if (renderer == null || !renderer.enabled || renderer.forceRenderingOff)
                return false;
            GameObject go = renderer.gameObject;
            return go.activeInHierarchy;
        }

        /// <summary>TMP 글씨 렌더러인지 본다 — 글씨는 강조 레이어로 옮기지 않는다.</summary>
        public static bool IsText(Renderer renderer)
        {
            return renderer.TryGetComponent<TMP_Text>(out _) || renderer.TryGetComponent<TMP_SubMesh>(out _);
        }

        /// <summary>
        /// <paramref name="obj"/>가 현재 스왑으로 잡힌 GameObject라면 그 원본 레이어, 아니면 현재 레이어.
        /// </summary>
        public static int OriginalLayer(GameObject obj)
        {
            // Callers can read the real layer of a highlighted object instead of the highlight
            // layer.
            return Claims.TryGetValue(obj, out Claim claim) ? claim.Original : obj.layer;
        }

        /// <summary>
        /// <paramref name="mask"/>에 원본 레이어가 든, 스왑으로 잡힌 GO의 현재 레이어 비트를 더한다.</summary>
        public static int IncludeHighlightLayers(int mask)
        {
            foreach (KeyValuePair<GameObject, Claim> entry in Claims)
            {
                if (entry.Key == null)
                    continue;
                // Example: an object originally on layer 3 and now on highlight layer 8 adds bit 8
                // to any mask that contains bit 3, so queries for layer 3 still see it.
                if ((mask & (1 << entry.Value.Original)) != 0)
                    mask |= 1 << entry.Key.layer;
            }
            return mask;
        }

        // 이 스왑이 레이어를 바꾼 렌더러와 그 GameObject.
        private readonly Dictionary<Renderer, GameObject> owned = new Dictionary<Renderer, GameObject>();
        private GameObject root;
        private bool children;

        /// <param name="highlightLayer">강조 오브젝트 레이어 인덱스 0..31</param>
        public HighlightLayerSwap(int highlightLayer)
        {
            layer = highlightLayer;
        }

        /// <summary>
        /// <paramref name="target"/>과 모든 자식 그래픽에 강조 레이어를 붙인다.</summary>
        public void Apply(GameObject target)
        {
            Apply(target, true);
        }

        /// <summary>
        /// <paramref name="target"/>에 강조 레이어를 붙인다 — 새로 찾은 그래픽만 더하고, 없어진 그래픽은 뗀다.
        /// 대상이 바뀌거나 <c>includeChildren</c>이 이전 값과 다르면 먼저 모두 풀고 다시 적용한다.</summary>
        public void Apply(GameObject target, bool includeChildren)
        {
            // A different target or child setting undoes every earlier swap first, so no renderer
            // from the old target stays on the highlight layer.
            if (target != root || children != includeChildren)
            {
                Clear();
                root = target;
                children = includeChildren;
            }
            // Layer indices outside 0..31 cannot be set on a GameObject or shifted into a 32-bit
            // mask, so nothing is applied.
            if (target == null || layer < 0 || layer > 31)
            {
                Clear();
                return;
            }

            var found = new HashSet<Renderer>();
            foreach (Renderer renderer in includeChildren
                         ? target.GetComponentsInChildren<Renderer>()
                         : target.GetComponents<Renderer>())
            {
                // 그려지지 않는 렌더러와 글씨는 건너뛴다.
                if (!IsDrawn(renderer) || IsText(renderer))
                    continue;
                if (renderer.GetComponentInParent<IgnoreInteractionHighlight>() != null)
                    continue;   // 강조에서 빼기로 표시된 부속 그래픽 — 그대로 둔다
                found.Add(renderer);
                // Renderers already owned by this swap are kept as they are; counting them again
                // would leave the layer swapped after release.
                if (owned.ContainsKey(renderer))
                    continue;
                // 원본 레이어는 GO당 한 번 기록하고 마지막 소유자가 되돌린다.
                GameObject go = renderer.gameObject;
                owned.Add(renderer, go);
                if (!Claims.TryGetValue(go, out Claim claim))
                    Claims.Add(go, claim = new Claim { Original = go.layer });
                claim.Count++;
                go.layer = layer;
                // A missing entry gives n = 0, so the first application stores 1.
                Renderers.TryGetValue(renderer, out int n);
                Renderers[renderer] = n + 1;
            }
            // 없어진 그래픽은 뗀다.
            List<Renderer> lost = null;
            // Renderers that were destroyed or no longer qualify are collected first and removed
            // afterwards, since the dictionary cannot change while it is being iterated.
            foreach (Renderer known in owned.Keys)
            {
                if (known == null || !found.Contains(known))
                    (lost ??= new List<Renderer>()).Add(known);
            }
            if (lost != null)
                foreach (Renderer known in lost)
                {
                    Release(known, owned[known]);
                    owned.Remove(known);
                }
        }

        // 렌더러의 적용 수를 줄이고, GO의 마지막 소유자면 원본 레이어로 되돌린다.
        private static void Release(Renderer renderer, GameObject obj)
        {
            if (Renderers.TryGetValue(renderer, out int n))
            {
                // A count of 1 or less removes the renderer entirely, so ActiveRenderers lists
                // only renderers still held by some swap.
                if (n <= 1)
                    Renderers.Remove(renderer);
                else
                    Renderers[renderer] = n - 1;
            }

            // A destroyed GameObject compares equal to null, so its claim can no longer be found
            // by key and is swept out instead.
            if (obj == null)
            {
                PruneDestroyed();   // 파괴된 GO의 Claim을 치운다
                return;
            }
            // The layer goes back only when the last claimant releases; with two swaps on one
            // object, the first release leaves it highlighted.
            if (Claims.TryGetValue(obj, out Claim claim) && --claim.Count <= 0)
            {
                obj.layer = claim.Original;
                Claims.Remove(obj);
            }
        }

        // 파괴된 GameObject의 Claim을 지운다.
        private static void PruneDestroyed()
        {
            var stale = new List<GameObject>();
            foreach (KeyValuePair<GameObject, Claim> entry in Claims)
            {
                if (entry.Key == null)
                    stale.Add(entry.Key);
            }
            foreach (GameObject key in stale)       // 순회가 끝난 뒤에 지운다
                Claims.Remove(key);
        }

        public void Clear()
        {
            foreach (KeyValuePair<Renderer, GameObject> known in owned)
                Release(known.Key, known.Value);
            owned.Clear();
            // Only the root is reset; the children flag stays and is compared on the next Apply.
            root = null;
        }

        // 한 GO를 강조 레이어로 잡은 스왑 수와 원본 레이어.
        private sealed class Claim
        {
            public int Original;
            /// <summary>
            /// The number of swaps currently holding this GameObject; the original layer is
            /// restored when it reaches zero.
            /// </summary>
            public int Count;
        }
    }
}
