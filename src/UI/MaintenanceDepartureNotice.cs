using System;

namespace CallaDex.UI
{
    /// <summary>Turns server rendezvous state into one concise client announcement.</summary>
    public sealed class MaintenanceDepartureNotice
    {
        /// <summary>
        /// Zero means no countdown has been announced; any positive value is the deadline last
        /// reported to the player.
        /// </summary>
        double previousDeadline;

        /// <summary>Starts a fresh rendezvous observation for a bound maintenance area.</summary>
        public void Reset() => previousDeadline = 0;

        /// <summary>Returns a message only for real transitions: all-present start/reset/cancel.</summary>
        public string Observe(
            int inside,
            int total,
            double deadline,
            double now,
            bool transitioning)
        {
            // A scene or area transition drops the stored deadline so the next area starts with a
            // fresh announcement.
            if (transitioning) { Reset(); return null; }

            // Maintenance has no articulated dependency graph; every connected player must enter.
            double active = total > 0 && inside == total && deadline > 0 ? deadline : 0;
            string message = null;
            // A new positive deadline after an earlier one means the server restarted the
            // countdown, so the restart message is shown instead of the first-gathering message.
            if (active > 0 && active != previousDeadline)
                message = previousDeadline > 0
                    ? ParticipantsChanged
                    : AllPresent;
            else if (active == 0 && previousDeadline > 0)
                message = "집결이 해제되어 출발 대기가 취소되었습니다.";
            // Stored on every call, so repeating the same state never announces twice.
            previousDeadline = active;
            return message;
        }

        const string AllPresent = "전원 집결 완료! 영역 안에서 출발을 기다려 주세요.";

        const string ParticipantsChanged = "참가자가 변경되어 출발 대기를 다시 시작합니다.";

        /// <summary>Rounds up so the display never reaches zero before the server departure.</summary>
        public static int RemainingSeconds(double deadline, double now) =>
            deadline <= 0 ? 0 : (int)Math.Ceiling(Math.Max(0, deadline - now));

        /// <summary>Persistent status text shown while waiting for departure.</summary>
        public static string Status(int inside, int total, double deadline, double now)
        {
            if (total <= 0) return "플레이어 정보를 기다리는 중";
            if (inside != total)
                return string.Format("집결 {0} / {1}명 · 전원이 영역 안에 모여 주세요", inside, total);
            if (deadline <= 0) return "전원 집결 · 서버 확인 중";
            // Reaching here means everyone is inside and the server has published a deadline.
            int remaining = RemainingSeconds(deadline, now);
            return remaining > 0
                ? string.Format("집결 {0} / {1}명 · {2}초 후 자동 출발", inside, total, remaining)
                : "집결 완료 · 서버 출발 확인 중";
        }
    }
}
