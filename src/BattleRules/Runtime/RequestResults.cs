/*
 * Keeps one result per sender and request number, so a resent request gets the first answer
 * without compute running again. Entries are evicted oldest first once more than capacity are
 * held.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.BattleRules.Runtime
{
    /// <summary>요청 결과의 멱등 저장소다. 재전송은 본문 검사·재해석 없이 처음 정한 결과만 돌려준다.</summary>
    public sealed class RequestResults<TResult>
    {
        readonly int capacity;
        public RequestResults(int capacity) { this.capacity = Math.Max(1, capacity); }

        readonly Dictionary<(ulong, uint), TResult> results = new Dictionary<(ulong, uint), TResult>();
        readonly Queue<(ulong, uint)> order = new Queue<(ulong, uint)>();

        public int Count { get { return results.Count; } }

        public bool TryGet(ulong sender, uint requestId, out TResult result) { return results.TryGetValue((sender, requestId), out result); }

        /// <summary>compute는 처음 한 번만 실행된다. true는 이 호출이 새 결과를 저장했다는 뜻이다.</summary>
        public bool Resolve(ulong sender, uint requestId, Func<TResult> compute, out TResult result)
        {
            if (compute == null) throw new ArgumentNullException(nameof(compute));
            // Request number 0 is never stored: compute runs on every such call and the result
            // always counts as new.
            if (requestId == 0) { result = compute(); return true; }
            if (results.TryGetValue((sender, requestId), out result)) return false;
            result = compute();
            results[(sender, requestId)] = result;
            order.Enqueue((sender, requestId));
            while (order.Count > capacity) results.Remove(order.Dequeue());
            return true;
        }

        public void Clear() { results.Clear(); order.Clear(); }
    }
}
