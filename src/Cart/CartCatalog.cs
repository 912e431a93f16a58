/*
 * Keeps a ScriptableObject list of cart kinds, each with a prefab, a base-formation flag and a
 * display name, and the array order is the default connection order. Lookups scan the array
 * linearly, skip null entries and return the first entry whose kind matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    // 열차에 연결할 수레 종류와 프리팹을 한곳에 모은 목록이다.
    //
    // 목록 순서가 곧 기본 편성이다. 기본 편성은 기획서 6-1장 그대로 순서가 정해져
    // 있으므로 (조합 - 제작 - 소생·전리품), 실제 틀을 짜는 KingTrain 프리팹 안의
    // 자식 배치를 이 목록과 같은 순서로 유지해야 한다.

    [CreateAssetMenu(menuName = "CallaDex/Cart Catalog", fileName = "CartCatalog")]
    public class CartCatalog : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            [Tooltip("명부가 이 수레를 가리킬 때 쓰는 값.")]
            [SerializeField] private CartKind kind;

            [Tooltip("이 수레를 열차에 붙일 때 만들 프리팹. 기본 편성은 KingTrain 프리팹이 이미\n"
                + "들고 있어 비워 둬도 되지만, 채워 두면 열차를 코드로 새로 짤 때 쓸 수 있다.")]
            [SerializeField] private GameObject prefab;

            [Tooltip("무료 기본 시설인지. 참이면 런을 시작할 때부터 보유하고 상점에서 팔지 않으며\n"
                + "환불로 뺄 수도 없다 (기획서 4장).")]
            [SerializeField] private bool baseFormation;

            [Tooltip("화면에 보여 줄 이름. 비우면 kind 값을 그대로 쓴다.")]
            [SerializeField] private string displayName;

            public CartKind Kind => kind;

            public GameObject Prefab => prefab;

            public bool IsBaseFormation => baseFormation;

            /// <summary>
            /// A blank or whitespace-only name falls back to the enum name.
            /// </summary>
            public string DisplayName =>
                !string.IsNullOrWhiteSpace(displayName)
                    ? displayName
                    : kind.ToString();
        }

        [Tooltip("열차에 연결하는 순서 그대로 넣는다. 기본 편성은 기획서 6-1장 순서\n"
            + "(조합 - 제작 - 소생·전리품)를 따른다.")]
        [SerializeField] private Entry[] carts = Array.Empty<Entry>();

        public IReadOnlyList<Entry> Carts => carts;

        /// <summary>
        /// A null array counts as empty, so every loop below is safe to run.
        /// </summary>
        public int Count => carts?.Length ?? 0;

        /// <summary>
        /// When a kind appears more than once, the earliest entry wins.
        /// </summary>
        public bool TryGet(CartKind kind, out Entry entry)
        {
            for (var i = 0; i < Count; i++)
            {
                var candidate = carts[i];
                if (candidate != null && candidate.Kind == kind)
                {
                    entry = candidate;
                    return true;
                }
            }

            entry = null;
            return false;
        }

        /// <summary>
        /// A kind that is missing from the catalog is not base formation.
        /// </summary>
        public bool IsBaseFormation(CartKind kind) =>
            TryGet(kind, out var entry) && entry.IsBaseFormation;

        /// <summary>
        /// Clears the target first, keeps catalog order, adds each base kind once and ignores a
        /// null list.
        /// </summary>
        public void CollectBaseFormation(List<CartKind> into)
        {
            if (into == null) return;
            into.Clear();
            for (var i = 0; i < Count; i++)
            {
                var entry = carts[i];
                if (entry != null && entry.IsBaseFormation && !into.Contains(entry.Kind))
                    into.Add(entry.Kind);
            }
        }
    }
}
