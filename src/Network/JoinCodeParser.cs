namespace CallaDex.Network
{
    /// <summary>
    /// 초대 코드를 읽고 모양을 확인하는 순수 C# 로직.
    /// 네트워크 객체 연결·메인 스레드 구조를 끌어오지 않아 단위 테스트에서 바로 돌릴 수 있다.
    /// </summary>
    public static class JoinCodeParser
    {
        /// <summary>Relay가 내는 코드 길이.</summary>
        public const int RelayCodeLength = 6;

        /// <summary>
        /// 입력 칸의 최대 길이. <see cref="RelayCodeLength"/>와 같다.
        /// </summary>
        public const int MaxInputLength = RelayCodeLength;

        private const string RelayAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// Relay 코드에 쓰이는 문자인지 본다(대소문자 무시).
        /// </summary>
        public static bool IsAllowedCharacter(char character)
        {
            // Upper-cases the character first, so lowercase input is accepted in the input field.
            return RelayAlphabet.IndexOf(char.ToUpperInvariant(character)) >= 0;
        }

        /// <summary>
        /// <paramref name="raw"/>의 모양을 보고 종류를 정한다. 도달성은 이것이 아니라
        /// 서버 조회의 일이다.
        ///
        /// 공백을 걷고 대문자로 바꾼 6자가 모두 허용 문자면 Relay 코드다.
        /// 그 밖의 길이나 금지 문자는 잘못된 코드다.
        /// </summary>
        public static JoinCodeKind Classify(string raw, out string normalized)
        {
            normalized = string.Empty;
            if (string.IsNullOrWhiteSpace(raw))
            {
                return JoinCodeKind.Invalid;
            }

            // Only the ends are trimmed, so a code with a space in the middle fails the alphabet
            // check.
            var upper = raw.Trim().ToUpperInvariant();

            // Any length other than 6 is invalid, e.g. "abc12" gives Invalid and " abc123 " gives
            // "ABC123".
            if (upper.Length == RelayCodeLength)
            {
                foreach (var c in upper)
                {
                    if (RelayAlphabet.IndexOf(c) < 0)
                    {
                        return JoinCodeKind.Invalid;
                    }
                }
                normalized = upper;
                return JoinCodeKind.RelayCode;
            }

            return JoinCodeKind.Invalid;
        }
    }
}
