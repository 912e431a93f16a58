/*
 * Blocks gameplay input while any owner object holds a lock, and through the whole frame on which
 * a lock is released.
 */
using System.Collections.Generic;

namespace CallaDex.Core
{
    public sealed class GameplayInputLocks
    {
        private readonly HashSet<object> owners = new HashSet<object>();
        private int releasedFrame = -1;
        public bool IsBlocked(int frame) => owners.Count > 0 || frame == releasedFrame;
        public bool Set(object owner, bool blocked, int frame)
        {
            if (owner == null) return false;
            if (blocked) return owners.Add(owner);
            if (!owners.Remove(owner)) return false;
            // Recorded on each successful release even while other owners remain.
            releasedFrame = frame;
            return true;
        }
        public void Clear() { owners.Clear(); releasedFrame = -1; }
    }
}
