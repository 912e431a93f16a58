using System;
using Unity.Collections;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 대기실의 텍스트 채팅. 빠른 문구 5개뿐이던 상담 수단을 텍스트로
    /// 넓힌다. 빠른 문구·마커와 같은 경로 — 지금 Session 의 대기방 RPC — 이고 새
    /// 채널을 열지 않는다. 경로는 방 종류에 따라 갈라진다.
    ///
    ///   - NGO 대기실(챕터: LobbyRoster) — 기존 경로.
    ///   - 전용 서버 대기실 — Envelope(chat_request/chat)를 서버로 보내 서버가 같은 방 사람 전원에게
    ///     되돌리게 한다. 서버 권위.
    ///
    /// 분리 채널·외부 서비스는 추가하지 않는다(커밋 방침 — 제3자 서비스에 팀 코드와 닉네임을 보내지
    /// 않음). PlayerChatPolicy와 별개 채널이다.
    /// </summary>
    public static class RoomChat
    {
        /// <summary>
        /// 메시지 최대 길이(글자). 판정은 <see cref="RoomChatRules"/> 한 곳 — 보내기 전과 받은 뒤가
        /// 같은 규칙을 쓴다. 길이·제어 문자 판정이다.
        /// </summary>
        public const int MaxLength = RoomChatRules.MaxLength;

        /// <summary>메시지를 받았을 때. 인자 — (보낸 사람 이름, 문구).</summary>
        public static event Action<string, string> Received;

        /// <summary>
        /// 마커 통지를 받았을 때. 인자 — (종류, 보낸 사람 이름).
        /// 이름은 화면 표시에만 쓰인다.
        /// </summary>
        public static event Action<RoomNotice, string> NoticeReceived;

        /// <summary>
        /// Static events are cleared at subsystem registration so handlers from an earlier play
        /// session do not linger when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Reset()
        {
            Received = null;
            NoticeReceived = null;
        }

        /// <summary>형식만 본다(보내는 쪽·받는 쪽 공용 — 규칙은 RoomChatRules 한 곳).</summary>
        public static bool IsValid(string text) => RoomChatRules.IsValid(text);

        /// <summary>
        /// 메시지를 보낸다. 빈 문자열·공백만·제어 문자가 있는 문자열·상한을 넘는 길이는 보내지
        /// 않는다. 성공하면 true.
        /// </summary>
        public static bool Send(string text)
        {
            // Trim runs before validation, so leading or trailing spaces do not count toward the
            // 120-character limit; null stays null and fails IsValid.
            text = text?.Trim();
            var session = RoomSession.Current;
            if (!IsValid(text) || !session.IsActive || session.Phase != RoomPhase.WaitingRoom)
            {
                return false;
            }

            // 전용 서버 대기실 — 서버가 권위다: 채팅을 직접 뿌리지 않고 서버로 보내 서버가
            // 같은 방 사람 전원에게 되돌리게 한다. 연결 전이면 보내지 않는다 — 로컬로 보여 주고 넘어가면
            // 다른 사람에게 가지 않는데 본인만 본다(self-echo 없는 경로).
            if (NetworkAuthority.Dedicated?.IsSessionActive == true)
            {
                // While a dedicated session is active, the NGO roster path below is never tried,
                // even if this client is not yet welcomed.
                var client = CallaDex.Network.Dedicated.DedicatedSessionClient.Active;
                if (client == null || !client.IsWelcomed)
                {
                    return false;
                }

                client.Send(new CallaDex.Network.Proto.Envelope
                {
                    ChatRequest = new CallaDex.Network.Proto.ChatRequest { Text = text }
                });
                // True means only that the request was handed to the client; the text appears on
                // screen only when the server sends it back.
                return true;
            }

            // NGO 대기실 — 누가 보냈는지는 서버가 RPC 의 발신자로 판명한다. 클라이언트가 이름을
            // 말하지 않는다.
            if (session.Roster is not LobbyRoster roster)
            {
                return false;
            }

            // IsValid has already capped the text at 120 characters before it is copied into the
            // fixed string.
            roster.SendChatRpc(new FixedString512Bytes(text));
            return true;
        }

        public static void Deliver(string name, string text)
        {
            var session = RoomSession.Current;
            // Incoming text is checked with the same rule as outgoing text, and anything arriving
            // outside the waiting room is dropped.
            if (!session.IsActive || session.Phase != RoomPhase.WaitingRoom || !IsValid(text))
            {
                return;
            }
            Received?.Invoke(name, text);
        }

        /// <summary>
        /// 마커 통지를 화면에 보이게 한다 — None 은 치우는 것이라 여기서 돌려준다.
        /// </summary>
        public static void DeliverNotice(RoomNotice notice, string name)
        {
            var session = RoomSession.Current;
            if (notice == RoomNotice.None || !session.IsActive || session.Phase != RoomPhase.WaitingRoom)
            {
                return;
            }
            // A null name becomes an empty string, so handlers never receive null.
            NoticeReceived?.Invoke(notice, name ?? string.Empty);
        }
    }

    /// <summary>
    /// 채팅 길이·제어 문자 판정 — 보내기 전(<see cref="RoomChat.Send"/>)과 받은 뒤(Deliver)가 같은
    /// 규칙을 쓰이도록 한 곳(PlayerChatPolicy와 같은 방침).
    /// 길이 상한은 NGO 대기실(FixedString512Bytes)을 따른다 — 길이는 CHAT_TEXT_LIMIT(JSON
    /// 경로)과 맞췄다.
    /// </summary>
    public static class RoomChatRules
    {
        public const int MaxLength = 120; // = Envelope.CHAT_TEXT_LIMIT

        public static bool IsValid(string text)
        {
            // Length is counted in UTF-16 chars, so a character outside the BMP counts as two
            // toward the 120 limit.
            if (string.IsNullOrWhiteSpace(text) || text.Length > MaxLength)
            {
                return false;
            }
            foreach (var ch in text)
            {
                // Any control character, including newline and tab, rejects the whole message;
                // nothing is stripped.
                if (char.IsControl(ch))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 화면에 보여 주는 이름(NGO 대기실의 닉네임 Custom Property, 전용 서버의 JoinRoomRequest 이름) —
        /// 둘 다 경계에서 잘려 오지만 한 번 더 본다: 줄바꿈으로 대화 줄을 흔드는 이름과 길이 상한이 없는
        /// 이름을 막는다. 상한은 닉네임 UI 와 같은 32자. 비면 기본 표시(JSON 경로 — 명단에 있는 사람의
        /// 이름이라 대체로 채워져 있다).
        /// </summary>
        public static string DisplayName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "플레이어";
            }
            // Only newline, carriage return and tab are replaced; other control characters pass
            // through.
            var cleaned = name.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
            // Example: a 40-character name keeps its first 32 characters.
            return cleaned.Length <= 32 ? cleaned : cleaned.Substring(0, 32);
        }
    }
}
