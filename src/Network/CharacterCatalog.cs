using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 캐릭터 id와 그 id로 만들 네트워크 본체의 짝.
    /// 어떤 id를 주면 어떤 본체가 태어나는지가 여기 하나에 있다 — 행차 시작 코드와 테스트가 함께 쓴다.
    /// </summary>
    [CreateAssetMenu(menuName = "CallaDex/Character Catalog", fileName = "CharacterCatalog")]
    public sealed class CharacterCatalog : ScriptableObject
    {
        [Serializable]
        public struct CharacterEntry
        {
            public CharacterId id;

            [Tooltip("화면에 보여줄 한국어 이름.")]
            public string displayName;

            [Tooltip("이 캐릭터로 스폰할 네트워크 프리팹. NetworkManager 의 프리팹 목록에도 있어야 한다.")]
            public NetworkObject prefab;

            [Tooltip("행차 준비 카드의 초상. 비우면 이름 첫 글자를 원 안에 그린다 (S15P21A603-294).")]
            public UnityEngine.Sprite portrait;

            [Tooltip("행차 준비 카드에서 이 캐릭터를 가리키는 색. 팔레트 토큰만 쓴다.")]
            public Color accent;
        }

        [Tooltip("이 프로젝트의 모든 캐릭터. 순서는 CharacterId 값 순서와 맞춘다.")]
        [SerializeField] CharacterEntry[] entries = Array.Empty<CharacterEntry>();

        public int Count => entries == null ? 0 : entries.Length;

        /// <summary>
        /// Returns a read-only copy, so callers can neither change the asset's array nor see later
        /// edits made to it.
        /// </summary>
        public IReadOnlyList<CharacterEntry> Entries => Array.AsReadOnly((CharacterEntry[])(entries ?? Array.Empty<CharacterEntry>()).Clone());

        /// <summary>
        /// A linear search that returns the first entry with a matching id, so duplicate ids after
        /// it are never seen.
        /// </summary>
        public bool TryGet(CharacterId id, out CharacterEntry entry)
        {
            entry = default;
            if (entries == null)
                return false;
            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].id == id)
                {
                    entry = entries[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>목록이 비어 있으면 null. 해당 id의 프리팹이 없으면 경고하고 첫 항목으로 대신한다.</summary>
        public NetworkObject PrefabFor(CharacterId id)
        {
            // An entry that exists but has no prefab is treated the same as a missing entry.
            if (TryGet(id, out CharacterEntry entry) && entry.prefab != null)
                return entry.prefab;
            if (entries == null || entries.Length == 0)
            {
                Debug.LogWarning($"{nameof(CharacterCatalog)}: 목록이 비어 있어 {id} 의 프리팹을 찾지 못했다.", this);
                return null;
            }
            // 누락을 숨기지 않는다 — 첫 항목으로 대신하되 경고한다.
            Debug.LogWarning($"{nameof(CharacterCatalog)}: {id} 의 프리팹이 없어 첫 항목({entries[0].id})으로 대신한다.", this);
            // The first entry's prefab can itself be null, so this can still return null.
            return entries[0].prefab;
        }

        /// <summary>이름이 비어 있으면 식별자 문자열을 돌려준다.</summary>
        public string DisplayNameFor(CharacterId id)
        {
            // When the entry is missing or has an empty name, the enum name is shown instead.
            if (!TryGet(id, out CharacterEntry entry) || string.IsNullOrEmpty(entry.displayName))
                return id.ToString();
            return entry.displayName;
        }
    }
}
