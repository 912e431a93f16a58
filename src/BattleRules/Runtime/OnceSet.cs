using System.Collections.Generic;

namespace CallaDex.BattleRules.Runtime
{
    /// <summary>소진 후 다시 주지 않는 키의 중복 차단자다.</summary>
    public sealed class OnceSet<TKey>
    {
        readonly HashSet<TKey> claimed = new HashSet<TKey>();

        /// <summary>아직 없으면 true와 함께 새 줄을 놓고, 이미 있으면 false다.</summary>
        public bool Claim(TKey key) { return claimed.Add(key); }

        public bool Contains(TKey key) { return claimed.Contains(key); }

        public void Clear() { claimed.Clear(); }
    }
}
