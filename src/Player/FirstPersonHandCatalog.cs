/*
 * An asset that maps a species' character skinned mesh to its cut-out first-person arm mesh. It
 * also stores the hand placement, joint data and grip values for that arm. TryFind matches by mesh
 * reference in entry order and succeeds only when the matched entry has an arm mesh.
 */
using System;
using UnityEngine;

namespace CallaDex.Player
{
    [CreateAssetMenu(
        menuName = "CallaDex/Player/First Person Hand Catalog",
        fileName = "FirstPersonHandCatalog")]
    public sealed class FirstPersonHandCatalog : ScriptableObject
    {
        [SerializeField] private Entry[] entries = Array.Empty<Entry>();

        [Tooltip("1인칭 손 표면 전용 재질. 소매는 캐릭터의 기존 재질을 유지한다.")]
        public Material PawMaterial;

        public Entry[] Entries
        {
            get { return entries; }
            // Null is stored as an empty array, so TryFind can always iterate.
            set { entries = value ?? Array.Empty<Entry>(); }
        }

        public bool TryFind(Mesh characterMesh, out Entry found)
        {
            found = default;
            // A null mesh never matches, not even an entry whose CharacterMesh is also unset.
            if (characterMesh == null)
            {
                return false;
            }

            foreach (var candidate in entries)
            {
                if (candidate.CharacterMesh != characterMesh)
                {
                    continue;
                }

                // The first entry with the same mesh decides the result. If its HandMesh is
                // missing, found still holds that entry but false is returned, and later entries
                // with that mesh are never checked.
                found = candidate;
                return candidate.HandMesh != null;
            }

            return false;
        }

        [Serializable]
        public struct Entry
        {
            [Tooltip("종족 캐릭터의 스킨 메시. 이것으로 종족을 가른다.")]
            public Mesh CharacterMesh;
            [Tooltip("그 종족에서 오려낸 1인칭 팔 메시.")]
            public Mesh HandMesh;

            [Tooltip("팔 메시 안에서 손 뼈가 있는 자리. 들고 있는 것을 여기에 매단다.\n" +
                     "손으로 적지 않는다 - 종족마다 팔 길이가 달라(여우 0.31 · 쥐 0.34) " +
                     "메시를 만들 때 뼈에서 그대로 재 온다.")]
            public Vector3 HandPosition;
            [Tooltip("팔 메시 안에서 손 뼈가 보는 방향(도). 위와 같이 뼈에서 재 온다.")]
            public Vector3 HandEuler;
            [Tooltip("메시의 bindpose/boneWeight 순서와 같은 관절. "
                     + "둥근 손은 팔·손목 2개만 사용한다.")]
            public Joint[] Joints;
            [Tooltip("손목 좌표계의 도구 고정점. 둥근 손에서는 구체 중심이며 "
                     + "자루 굵기에 따라 움직이지 않는다.")]
            public Vector3 ToolGrip;
            [Tooltip("Blender에서 검증한 가는 자루·굵은 자루 반지름 범위.")]
            public Vector2 GripRadiusRange;
        }

        /// <summary>
        /// Each joint stores a rotation and an offset for each of three cases: thin grip, thick
        /// grip and carrying.
        /// </summary>
        [Serializable]
        public struct Joint
        {
            public string Name;
            public int Parent;
            public Vector3 Position;
            public Vector3 Euler;
            public Quaternion GripThinRotation;
            public Quaternion GripThickRotation;
            public Quaternion CarryRotation;
            public Vector3 GripThinOffset;
            public Vector3 GripThickOffset;
            public Vector3 CarryOffset;
        }
    }
}
