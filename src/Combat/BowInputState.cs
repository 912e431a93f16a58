/*
 * Tracks one bow draw and reports it to the server. Press sends BowDraw and starts timing, Release
 * sends BowRelease with the aim, and Cancel sends BowCancel, each under a fresh id from
 * AttackRequestOutbox's shared counter. Local events fire even when nothing can be sent, except
 * that Press refuses to start without an active session.
 */
using System;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Combat
{
    public sealed class BowInputState
    {
        public bool IsDrawing { get; private set; }
        public double StartedAt { get; private set; }
        public double NextDrawAt { get; private set; }
        public uint DrawRequestId { get; private set; }

        public event Action<double> Started; public event Action<double, float> Released; public event Action Cancelled;
        public event Action<uint, double> ReleaseSending;
        public double Charge(double now) { return IsDrawing ? ArrowRules.Charge(now - StartedAt) : 0; }

        public bool Press(double now, AdvanceSession session, Action<Envelope> send)
        {
            if (IsDrawing || now < NextDrawAt || session == null || !session.IsRunActive || send == null) return false;
            IsDrawing = true; StartedAt = now; DrawRequestId = AttackRequestOutbox.ReserveRequestId(); Started?.Invoke(now);
            Send(AttackKind.BowDraw, DrawRequestId, 0f, 0f, session, send); return true;
        }

        public void Release(double now, float yaw, float pitch, AdvanceSession session, Action<Envelope> send)
        {
            // Charge is read before IsDrawing is cleared, since Charge returns 0 once it is false.
            if (!IsDrawing) return; var charge = (float)Charge(now);
            var held = now - StartedAt;
            // Only draws of at least MinDrawSeconds set the cooldown or raise ReleaseSending. A
            // 0.3 s draw (charge 0.2) still sends its release but does neither.
            IsDrawing = false; if (held + 1e-9 >= ArrowRules.MinDrawSeconds) NextDrawAt = now + ArrowRules.CooldownSeconds;
            if (session != null && session.IsRunActive && send != null)
            {
                var releaseId = AttackRequestOutbox.ReserveRequestId();
                if (held + 1e-9 >= ArrowRules.MinDrawSeconds) ReleaseSending?.Invoke(releaseId, now);
                Send(AttackKind.BowRelease, releaseId, yaw, pitch, session, send);
            }
            Released?.Invoke(now, charge);
        }

        public void Cancel(AdvanceSession session, Action<Envelope> send)
        {
            if (!IsDrawing) return; IsDrawing = false;
            if (session != null && session.IsRunActive && send != null) Send(AttackKind.BowCancel, AttackRequestOutbox.ReserveRequestId(), 0, 0, session, send);
            Cancelled?.Invoke();
        }

        // 서버가 거절한 당김이면 로컬 당김만 Cancelled로 끝낸다. 요청 번호가 같을 때만 반영한다.
        public void RejectDraw(uint requestId)
        {
            if (IsDrawing && requestId == DrawRequestId) { IsDrawing = false; Cancelled?.Invoke(); }
        }
        /// <summary>
        /// Clearing NextDrawAt lets the next Press start at once.
        /// </summary>
        public void Reset(AdvanceSession session, Action<Envelope> send) { Cancel(session, send); NextDrawAt = 0; }

        static void Send(AttackKind kind, uint id, float yaw, float pitch, AdvanceSession session, Action<Envelope> send)
        {
            send(new Envelope { AttackRequest = new AttackRequest {
                Context = session.Context, RequestId = id, Kind = kind, AimYaw = (float)MeleeStrikeRules.FoldYaw(yaw), AimPitch = pitch } });
        }
    }
}
