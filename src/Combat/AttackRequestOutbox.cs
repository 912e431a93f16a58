/*
 * Holds one started melee attack and sends it as an AttackRequest once 0.1 s of it has passed. Its
 * request id comes from a counter shared by every instance and by ReserveRequestId callers. Queue
 * replaces whatever was waiting, and Flush sends at most once per queue.
 */
using System;
using CallaDex.Resource;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;

namespace CallaDex.Combat
{
    public sealed class AttackRequestOutbox
    {
        /// <summary>
        /// Static, so outboxes and bow input draw from one sequence that starts at 1.
        /// </summary>
        static uint lastRequestId;
        bool waiting, reverseSword;
        AttackInputEvent attack;

        public static uint ReserveRequestId() { return ++lastRequestId; }
        public uint PresentationId { get; private set; }
        public event Action<AttackInputEvent, uint> Sent;
        public bool IsWaiting => waiting;

        public void Queue(AttackInputEvent started)
        {
            attack = started;
            PresentationId = ++lastRequestId;
            // 검은 휘두르는 방향을 번갈아 보여 주므로, 번호가 뜻하는 방향이 기대와 다르면 번호를 하나 더 올린다.
            if (started.Tool == ToolType.Sword)
            {
                if (CombatAttackMotion.Reverse(PresentationId) != reverseSword) PresentationId = ++lastRequestId;
                reverseSword = !reverseSword;
            }
            waiting = true;
        }

        public void Cancel(AttackInputEvent canceled) { if (waiting && canceled.AttackId == attack.AttackId) waiting = false; }
        public void Clear() { waiting = false; reverseSword = false; }

        public void Flush(double now, Func<float> aimYaw, AdvanceSession session, Action<Envelope> send)
        {
            if (!waiting || now < attack.StartTime + 0.1) return;
            // Cleared before the session check, so an attack flushed without an active session is
            // dropped rather than retried. aimYaw is read at send time.
            waiting = false;
            if (session == null || !session.IsRunActive || send == null || aimYaw == null) return;
            var id = PresentationId;
            send(new Envelope { AttackRequest = new AttackRequest {
                Context = session.Context, RequestId = id,
                Kind = attack.Kind == AttackInputKind.Combat ? AttackKind.Combat : AttackKind.Air,
                AimYaw = (float)MeleeStrikeRules.FoldYaw(aimYaw())
            } });
            Sent?.Invoke(attack, id);
        }
    }
}
