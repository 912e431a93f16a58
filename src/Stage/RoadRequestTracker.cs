/*
 * Records which cells were sent for removal and when, so callers can match a later removal to its
 * request or time the request out.
 */
#nullable disable
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    // 제거 요청을 보낸 뒤 서버 승인을 기다리는 명단.
    public sealed class RoadRequestTracker
    {
        private readonly Dictionary<Vector2Int, double> sentAt = new Dictionary<Vector2Int, double>();
        private readonly List<Vector2Int> expired = new List<Vector2Int>();

        public bool HasPending => sentAt.Count > 0;

        public bool IsPending(Vector2Int cell) => sentAt.ContainsKey(cell);

        public void Begin(Vector2Int cell, double now)
        {
            // Sending the same cell again restarts its timer instead of adding a second entry.
            sentAt[cell] = now;
        }

        public bool TryResolve(Vector2Int cell) => sentAt.Remove(cell);

        public IReadOnlyList<Vector2Int> TakeExpired(double now, double timeout)
        {
            // The returned list is reused by the next call. A cell expires once the elapsed time
            // reaches the timeout, e.g. sent at 10.0 with timeout 2, it expires at 12.0.
            expired.Clear();
            foreach (var entry in sentAt)
            {
                if (now - entry.Value >= timeout)
                {
                    expired.Add(entry.Key);
                }
            }
            // Removal runs in a second loop because a Dictionary cannot change while it is being
            // enumerated.
            foreach (var cell in expired)
            {
                sentAt.Remove(cell);
            }
            return expired;
        }

        public void Clear() => sentAt.Clear();
    }
}
