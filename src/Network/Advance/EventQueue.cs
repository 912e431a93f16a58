/*
 * Orders timed events by a four-part key and releases them in that order once their time has come.
 * Items sit unsorted in a list with an arrival counter. DrainDue removes and sorts everything due,
 * and DrainGroups splits that sorted run into batches sharing time and phase.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.Network.Advance
{
    // 비교 순서가 (시간, 단계, 순서 번호, 대상)으로 고정된다.
    public readonly struct EventOrderKey : IComparable<EventOrderKey>, IEquatable<EventOrderKey>
    {
        public double At { get; }
        public EventPhase Phase { get; }
        public ulong Seq { get; }
        public ulong Target { get; }

        public EventOrderKey(double at, EventPhase phase, ulong seq = 0, ulong target = 0)
        {
            At = at;
            Phase = phase;
            Seq = seq;
            Target = target;
        }

        public int CompareTo(EventOrderKey other)
        {
            var compare = At.CompareTo(other.At);
            if (compare != 0) return compare;
            // Phases compare by their underlying integer values, so enum numbering decides the
            // order within one instant.
            compare = ((int)Phase).CompareTo((int)other.Phase);
            if (compare != 0) return compare;
            compare = Seq.CompareTo(other.Seq);
            return compare != 0 ? compare : Target.CompareTo(other.Target);
        }

        /// <summary>
        /// Ignores Seq and Target, which is what lets DrainGroups batch events differing only in
        /// those.
        /// </summary>
        public bool SameInstant(EventOrderKey other) => At.Equals(other.At) && Phase == other.Phase;
        public bool Equals(EventOrderKey other) => CompareTo(other) == 0;
        public override bool Equals(object obj) => obj is EventOrderKey other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(At, (int)Phase, Seq, Target);
        public override string ToString() => $"{At:0.###}/{(int)Phase}/{Seq}/{Target}";
    }

    // 삽입 순서까지 넣으면 같은 Seq와 대상의 동일 초 이벤트가 받은 순서 그대로 나온다.
    public sealed class EventQueue<T>
    {
        /// <summary>
        /// Push costs constant time; each drain scans the whole list.
        /// </summary>
        readonly List<(EventOrderKey Key, long Arrival, T Item)> items = new();
        long arrivals;

        public int Count => items.Count;

        public void Push(EventOrderKey key, T item) => items.Add((key, arrivals++, item));

        public List<(EventOrderKey Key, T Item)> DrainDue(double now)
        {
            var due = new List<(EventOrderKey Key, long Arrival, T Item)>();
            // Walking backwards keeps RemoveAt from skipping entries; the negated test also drains
            // keys whose At is NaN.
            for (var i = items.Count - 1; i >= 0; i--)
                if (!(items[i].Key.At > now)) { due.Add(items[i]); items.RemoveAt(i); }

            // List.Sort is not stable, so arrival order breaks ties between equal keys.
            due.Sort((a, b) =>
            {
                var compare = a.Key.CompareTo(b.Key);
                return compare != 0 ? compare : a.Arrival.CompareTo(b.Arrival);
            });
            var result = new List<(EventOrderKey, T)>(due.Count);
            foreach (var e in due) result.Add((e.Key, e.Item));
            return result;
        }

        // 같은 시각·같은 단계의 이벤트를 한 묶음으로 꺼낸다.
        public List<List<(EventOrderKey Key, T Item)>> DrainGroups(double now)
        {
            var groups = new List<List<(EventOrderKey Key, T Item)>>();
            foreach (var entry in DrainDue(now))
            {
                // Relies on the sorted input: keys (5, phase 1, seq 1), (5, phase 1, seq 2), (5,
                // phase 2, seq 0) give two groups, the first holding two entries.
                if (groups.Count > 0 && groups[^1][0].Key.SameInstant(entry.Key)) groups[^1].Add(entry);
                else groups.Add(new List<(EventOrderKey, T)> { entry });
            }
            return groups;
        }

        public void Clear() => items.Clear();
    }
}
