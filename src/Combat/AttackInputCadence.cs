/*
 * Paces melee attack input into one-second cycles. Each started attack raises Started, then Struck
 * 0.18 s in and Finished 0.45 s in, unless a cancel raises Canceled instead. A new attack starts
 * only once CycleSeconds have passed since the last start. Callers should Tick every frame,
 * because the timed events and the held or reserved restarts fire only from Tick or Press.
 */
using System;
using CallaDex.Resource;

namespace CallaDex.Combat
{
    public sealed class AttackInputCadence
    {
        public const double CycleSeconds = 1;
        public const double StrikeSeconds = 0.18;
        public const double ActionSeconds = 0.45;
        public const double ReserveWindowSeconds = 0.15;
        /// <summary>
        /// Tolerance so time values landing on a boundary still count as reached.
        /// </summary>
        const double Epsilon = 0.000001;

        int lastAttackId;
        double lastStartTime = double.NegativeInfinity;
        AttackInputEvent current;
        bool acting, struck, holding, reserved;
        AttackInputKind holdKind, reservedKind;
        ToolType holdTool, reservedTool;

        public event Action<AttackInputEvent> Started;
        public event Action<AttackInputEvent> Struck;
        public event Action<AttackInputEvent> Finished;
        public event Action<AttackInputEvent> Canceled;

        public bool IsHolding => holding;
        public bool HasReservation => reserved;
        public bool IsActing => acting;
        public bool HasStruck => acting && struck;
        public AttackInputEvent Current => current;
        public double NextStartTime => lastStartTime + CycleSeconds;

        public bool Press(double now, AttackInputKind kind, ToolType tool)
        {
            if (!double.IsFinite(now)) return false;
            Tick(now);
            holding = true; holdKind = kind; holdTool = tool;
            // Starts at once when the cycle has elapsed. Otherwise a press within 0.15 s of the
            // next start is reserved, if nothing is reserved yet, so a quick tap still fires.
            // Example: with a start at 0, a press at 0.9, a release at 0.95 and a Tick at 1.0, the
            // reserved attack starts; a press at 0.8 released early starts nothing.
            if (now + Epsilon >= NextStartTime) { Start(now, kind, tool); return true; }
            if (!reserved && NextStartTime - now <= ReserveWindowSeconds + Epsilon) { reserved = true; reservedKind = kind; reservedTool = tool; }
            return false;
        }

        public void Release() { holding = false; }

        public void Tick(double now)
        {
            if (!double.IsFinite(now)) return;
            if (acting && !struck && now + Epsilon >= current.StartTime + StrikeSeconds)
            { struck = true; Struck?.Invoke(current); }
            // A late Tick can fire Struck and Finished in the same call.
            if (acting && now + Epsilon >= current.StartTime + ActionSeconds) { acting = false; Finished?.Invoke(current); }
            if (!holding && !reserved) return;
            if (now + Epsilon < NextStartTime) return;
            // A held button repeats every cycle and takes priority over the reservation.
            if (holding) Start(now, holdKind, holdTool); else Start(now, reservedKind, reservedTool);
        }

        /// <summary>
        /// After the strike, an equipment change lets the action finish; before the strike, it
        /// cancels the action. Neither cancel resets the cycle; Reset does.
        /// </summary>
        public void CancelForEquipmentChange() { holding = reserved = false; if (!acting || struck) return; acting = false; Canceled?.Invoke(current); }
        public void Cancel() { holding = reserved = false; if (!acting) return; acting = false; Canceled?.Invoke(current); }
        public void Reset() { Cancel(); lastStartTime = double.NegativeInfinity; }

        void Start(double now, AttackInputKind kind, ToolType tool)
        {
            reserved = false; lastStartTime = now;
            current = new AttackInputEvent(++lastAttackId, kind, tool, now);
            acting = true; struck = false; Started?.Invoke(current);
        }
    }

    public readonly struct AttackInputEvent
    {
        public readonly int AttackId;
        public readonly AttackInputKind Kind;
        public readonly ToolType Tool;
        public readonly double StartTime;
        public AttackInputEvent(int attackId, AttackInputKind kind, ToolType tool, double startTime)
        { AttackId = attackId; Kind = kind; Tool = tool; StartTime = startTime; }
        public double StrikeTime => StartTime + AttackInputCadence.StrikeSeconds;
    }
}
