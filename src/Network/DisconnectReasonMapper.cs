using System;
using CallaDex.Network.Proto;

namespace CallaDex.Network
{
    /// <summary>
    /// 연결이 끊긴 이유를 사람이 읽을 문구로 바꾼다.
    /// </summary>
    public static class DisconnectReasonMapper
    {
        /// <summary>
        /// 끊긴 이유를 받지 못했을 때의 대리 문구.
        /// </summary>
        public const string HostLost = "호스트와의 연결이 끊어졌다.";

        public const string ServerLost = "서버와의 연결이 끊어졌다.";
        public const string ServerUnreachable = "서버에 연결하지 못했습니다. 잠시 뒤 다시 시도해 주세요.";

        /// <summary>
        /// 접속할 서버 주소가 올바르지 않을 때의 문구.
        /// </summary>
        public const string ServerAddressInvalid = "접속할 서버 주소가 올바르지 않습니다. 최신 빌드로 다시 시도해 주세요.";

        public const string RoomNotFound = "방을 찾지 못했습니다. 초대 코드를 확인해 주세요.";

        public const string Kicked = "방장이 방에서 내보냈습니다.";

        public const string ProtocolMismatch = "서버와 통신 형식이 맞지 않아 연결이 끊어졌습니다. 최신 빌드로 다시 시도해 주세요.";

        /// <summary>
        /// 게임 버전이 다르다. 빌드를 맞추면 나아진다.
        /// </summary>
        public const string VersionMismatch = "게임 버전이 서버와 다릅니다. 최신 빌드로 다시 시도해 주세요.";

        // 트랜스포트가 남긴 이유는 사람에게 보이지 않고 호스트 끊김 문구로 바꾼다.
        private const string TransportPrefix = "[Disconnect Event]";

        // 비었거나 트랜스포트 이유면 호스트 끊김 문구, 아니면 받은 문구를 그대로 쓴다.
        public static string ToUserMessage(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return HostLost;

            var trimmed = raw.Trim();
            // Ordinal prefix test; trimmed server messages are shown exactly as sent.
            return trimmed.StartsWith(TransportPrefix, StringComparison.Ordinal) ? HostLost : trimmed;
        }

        /// <summary>
        /// 입장 거부 이유를 문구로 바꾼다.
        /// </summary>
        public static string ToUserMessage(RejectReason reason)
        {
            switch (reason)
            {
                case RejectReason.RoomNotFound: return RoomNotFound;
                case RejectReason.RoomFull: return "방이 가득 찼다.";
                case RejectReason.GameInProgress: return "행차가 이미 시작됐다.";
                // Both protocol and data version rejects share one message, because the player
                // fixes them the same way, by updating the build.
                case RejectReason.ProtocolVersionMismatch:
                case RejectReason.DataVersionMismatch:
                    return VersionMismatch;
                default:
                    return "방에 들어가지 못했습니다.";
            }
        }

        /// <summary>
        /// 서버가 알린 끊김 이유를 문구로 바꾼다. 스스로 나간 경우는 빈 문자열이다.
        /// </summary>
        public static string ToUserMessage(DisconnectReason reason)
        {
            switch (reason)
            {
                // Departures the player chose produce an empty string, which means no message
                // should be shown.
                case DisconnectReason.ClientQuit:
                case DisconnectReason.ToMenu:
                case DisconnectReason.AppQuit:
                    return string.Empty;
                case DisconnectReason.ServerShutdown:
                    return "서버가 점검에 들어갔다.";
                case DisconnectReason.Timeout:
                    return "응답이 없어 서버가 연결을 끊었다.";
                case DisconnectReason.ProtocolError:
                    return ProtocolMismatch;
                case DisconnectReason.Kicked:
                    return Kicked;
                default:
                    return ServerLost;
            }
        }
    }
}
