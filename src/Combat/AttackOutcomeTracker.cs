/*
 * Matches server combat events to locally started attacks by request id. Sent records an attack
 * under its id, and Canceled flags it without removing it. TryResolve consumes the entry when the
 * matching event arrives and reports the verdict, whether the event came after the local action
 * ended, and whether the attack was canceled locally. Forget drops entries that never got an
 * answer.
 */
using System.Collections.Generic;
using CallaDex.Network.Proto;

namespace CallaDex.Combat
{
    public readonly struct AttackResolution
    {
        public readonly AttackInputEvent Attack;
        public readonly CombatEvent Event;
        public readonly AttackVerdict Verdict;
        public readonly bool Late, CanceledLocally;
        public AttackResolution(AttackInputEvent attack, CombatEvent combatEvent, AttackVerdict verdict,
            bool late, bool canceledLocally)
        { Attack = attack; Event = combatEvent; Verdict = verdict; Late = late; CanceledLocally = canceledLocally; }
    }

    public sealed class AttackOutcomeTracker
    {
        public const double ForgetAfterSeconds = 5;
        readonly Dictionary<uint, Pending> pending = new Dictionary<uint, Pending>();
        readonly List<uint> expired = new List<uint>();

        public int PendingCount => pending.Count;

        /// <summary>
        /// Id 0 marks no request and is never stored; a repeated id replaces its entry.
        /// </summary>
        public void Sent(AttackInputEvent attack, uint requestId)
        { if (requestId != 0) pending[requestId] = new Pending(attack, false); }

        public void Canceled(AttackInputEvent attack)
        {
            // 0 can serve as "not found" because Sent never stores it; if several entries share
            // the attack, the last one enumerated gets the flag.
            uint requestId = 0;
            foreach (var item in pending)
                if (item.Value.Attack.AttackId == attack.AttackId) requestId = item.Key;
            if (requestId != 0) pending[requestId] = new Pending(pending[requestId].Attack, true);
        }

        public bool TryResolve(CombatEvent combatEvent, double now, out AttackResolution resolution)
        {
            resolution = default;
            if (combatEvent == null || !pending.TryGetValue(combatEvent.RequestId, out var item)) return false;
            pending.Remove(combatEvent.RequestId);
            // Only Rejected counts as rejected; every other outcome is approved.
            var verdict = combatEvent.Outcome == CombatOutcome.Rejected
                ? AttackVerdict.Rejected : AttackVerdict.Approved;
            // Late when the answer arrives at or after the local action end, 0.45 s after the
            // start.
            var late = now >= item.Attack.StartTime + AttackInputCadence.ActionSeconds;
            resolution = new AttackResolution(item.Attack, combatEvent, verdict, late, item.Canceled);
            return true;
        }

        public void Forget(double now)
        {
            // Keys are collected first and removed after the loop, so the dictionary is not
            // changed while it is enumerated.
            expired.Clear();
            foreach (var item in pending)
                if (now - item.Value.Attack.StartTime > ForgetAfterSeconds) expired.Add(item.Key);
            foreach (var id in expired) pending.Remove(id);
        }

        public void Clear() { pending.Clear(); }

        readonly struct Pending
        {
            public readonly AttackInputEvent Attack;
            public readonly bool Canceled;
            public Pending(AttackInputEvent attack, bool canceled) { Attack = attack; Canceled = canceled; }
        }

        // 서버 판정 시각에서 공격 모션의 현재 위치를 계산한다. 모션이 끝났으면 null을 반환한다.
        public static double? RemoteSwingElapsed(double serverNow, double hitAt)
        {
            if (!double.IsFinite(serverNow) || !double.IsFinite(hitAt) || hitAt <= 0) return null;
            // The hit time lines up with the swing's strike point: 0.1 s after hitAt gives 0.28,
            // and from 0.27 s on the swing is over. A hitAt ahead of serverNow clamps to the
            // strike point.
            var elapsed = AttackInputCadence.StrikeSeconds + System.Math.Max(0, serverNow - hitAt);
            return elapsed + 0.000001 >= AttackInputCadence.ActionSeconds ? null : elapsed;
        }
    }

}
