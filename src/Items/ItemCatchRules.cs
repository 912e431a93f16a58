using UnityEngine;

namespace CallaDex.Items
{
    /// <summary>던진 아이템을 받는 규칙.</summary>
    public static class ItemCatchRules
    {
        /// <summary>받는 거리(m).</summary>
        public const float Radius = 2f;

        /// <summary>놓이자마자는 못 받는다.</summary>
        public const float MinAgeSeconds = 0.2f;

        /// <summary>몸과 아이템이 받는 거리 안에 있는지.</summary>
        public static bool WithinReach(Vector3 body, Vector3 item) =>
            Vector3.SqrMagnitude(item - body) <= Radius * Radius;
    }
}
