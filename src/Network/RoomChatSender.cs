using System;
using Unity.Collections;

namespace CallaDex.Network
{
    /// <summary>
    /// 대기실 채팅의 클라이언트 쪽 전송 관문 — 초당 1회 제한과 판정 후 보내기.
    ///
    /// 남용 방어의 서버 검증은 별도다: 이 관문은 화면에 내 메시지가 남지 않도록
    /// 보내지 않는 경계일 뿐이다. 서버는 자기 시계로 다시 거른다.
    /// </summary>
    public sealed class RoomChatSender
    {
        private const double SendIntervalSeconds = 1d;

        private double nextSendAt;

        /// <param name="text">검사할 문구(trim 전)</param>
        /// <param name="now">현재 시각(초) — 호출자가 넣는다(테스트 가능)</param>
        public bool CanSend(string text, double now)
        {
            // Throttle check comes first; nextSendAt starts at 0, so the first send is never
            // throttled for non-negative times.
            if (now < nextSendAt)
            {
                return false;
            }
            // 같은 규칙(RoomChatRules) — 보내기 전과 받은 뒤가 어긋나지 않도록 한 곳 판정
            return RoomChatRules.IsValid(text?.Trim());
        }

        /// <returns>보냈으면 true. transport 가 성공했을 때만 시간을 쓴다(실패는 재시도를 막지 않음).</returns>
        public bool TrySend(string text, double now, Func<string, bool> transport)
        {
            if (!CanSend(text, now))
            {
                return false;
            }
            // The transport receives the trimmed text, matching what CanSend validated.
            if (!transport(text.Trim()))
            {
                return false;
            }
            // The interval starts only after a successful send; with now at 10.2 the next send is
            // allowed from 11.2.
            nextSendAt = now + SendIntervalSeconds;
            return true;
        }

        public void Reset() => nextSendAt = 0;
    }
}
