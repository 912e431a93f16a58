using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>플레이 중 생성하는 오브젝트에 공통으로 쓰는 재질 경로와 생성 도우미.</summary>
    public static class RuntimeMaterialLibrary
    {
        public const string Lit = "RuntimeMaterials/Lit";
        public const string Unlit = "RuntimeMaterials/Unlit";
        public const string Placement = "RuntimeMaterials/Placement";
        public const string Goal = "RuntimeMaterials/Goal";

        public static readonly string[] Paths =
        {
            Lit, Unlit, Placement, Goal
        };

        public static Material Create(string path)
        {
            // Paths resolve under a Resources folder; a missing asset throws instead of returning
            // null.
            Material template = Resources.Load<Material>(path);
            if (template == null)
                throw new System.InvalidOperationException(
                    "Required runtime material missing: " + path);
            // 공유 원본을 런타임 코드가 바꾸지 않도록 인스턴스별 사본을 낸다.
            return new Material(template);
        }
    }
}
