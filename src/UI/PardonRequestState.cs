/*
 * Keeps the local player's pardon request state in an object that lives apart from the view, keyed
 * to one session object, run id, attempt id and local client id. Observe must run with the current
 * session before the rest; any key change clears the request state. Begin records the request id
 * that was sent, Resolve accepts only a result matching that id and all keys, and OwnRow, Waited
 * and CanRequest read this player's row from the session's pardon ledger.
 */
using System;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.UI
{
    // 표시 창이 다시 만들어져도 유지되는 즉시부활 요청 상태.
    // 세션·런·시도·플레이어가 바뀌면 비우고, 게임 원장의 내 행과만 대조한다.
    public sealed class PardonRequestState
    {
        /// <summary>
        /// Zero means no request is in flight, so Begin(0) leaves Resolve ignoring every result.
        /// </summary>
        public uint Pending { get; private set; }
        public bool Approved { get; private set; }
        public PardonReject Rejection { get; private set; }
        /// <summary>
        /// value must not be null, because its RunId is read on every call.
        /// </summary>
        public void Observe(AdvanceSession value, ulong localId)
        {
            // For example, the same session moving from attempt 1 to 2 fails this check and clears
            // the state.
            if (session == value && run == value.RunId && attempt == value.AttemptId &&
                player == localId) return;
            Clear();
            session = value;
            run = value.RunId;
            attempt = value.AttemptId;
            player = localId;
        }

        public void Clear()
        {
            // Only the request state is reset; the keys stay and are overwritten by Observe.
            Pending = 0;
            Approved = false;
            Rejection = PardonReject.Unspecified;
        }

        public void Begin(uint request)
        {
            Pending = request;
            Rejection = PardonReject.Unspecified;
        }

        public void Resolve(PardonResult result)
        {
            // A null Context fails the RunId comparison, so the later Context.AttemptId read only
            // runs when Context exists.
            if (result == null || Pending == 0 || result.RequestId != Pending ||
                result.ClientId != player || result.Context?.RunId != run ||
                result.Context.AttemptId != attempt) return;
            Pending = 0;
            Approved = result.Approved;
            Rejection = result.Approved ? PardonReject.Unspecified : result.Reason;
        }

        // 원장에서 내 행을 찾는다.
        public PardonPlayer OwnRow()
        {
            var rows = session?.Pardons?.Players;
            if (rows == null) return null;
            // The first row with this player's client id wins.
            foreach (var row in rows) if (row.ClientId == player) return row;
            return null;
        }

        public double Waited(double now)
        {
            var row = OwnRow();
            if (row == null) return 0d;
            // Example: WaitedSeconds 3.5, ledger received at 100, now 104 gives 7.5; a paused row
            // keeps 3.5, and a clock earlier than the receipt adds nothing.
            var gained = row.Paused ? 0d : Math.Max(0d, now - session.PardonsReceivedAt);
            // The total is clamped to the range 0 to 10 seconds.
            return Math.Clamp(row.WaitedSeconds + gained, 0d, 10d);
        }

        // 보낼 근거가 없으면 버튼 자체를 비활성으로 되돌린다(문장으로만 막지 않음).
        public bool CanRequest
        {
            get
            {
                // False with no session, an inactive run, a request in flight or an approval
                // already granted.
                if (!(session?.IsRunActive).GetValueOrDefault() || Pending != 0 || Approved) return false;
                var row = OwnRow();
                return row != null && row.Eligible && !row.Paused;
            }
        }

        public static string Reason(PardonReject reason)
        {
            switch (reason)
            {
                case PardonReject.Carried: return "운반 중 · 즉시부활 대기 일시정지";
                case PardonReject.Reviving: return "소생 중 · 즉시부활 대기 일시정지";
                case PardonReject.TooFewPlayers: return "2명 이상 접속해야 즉시부활할 수 있습니다";
                case PardonReject.NoSurvivor: return "살아 있는 동료가 없습니다";
                case PardonReject.NoSafePosition: return "복귀할 안전 공간이 없습니다";
                case PardonReject.RunClosed: return "게임이 종료되었습니다";
                case PardonReject.ChallengeRun: return "도전 모드에서는 부활할 수 없습니다";
                case PardonReject.NotDead: return "이미 소생했습니다";
                case PardonReject.StaleRequest: return "요청을 다시 눌러주세요";
                default: return "즉시부활 대기 중";
            }
        }
        /// <summary>
        /// Keys that Observe compares and that Resolve and OwnRow match results and rows against.
        /// </summary>
        AdvanceSession session;
        uint run, attempt;
        ulong player;
    }
} // namespace CallaDex.UI
