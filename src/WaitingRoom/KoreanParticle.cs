namespace CallaDex.WaitingRoom
{
    /// <summary>
    /// 한글 조사 "(으)로" 붙이기. 행차 프롬프트("%s(으)로 행차하기")를 만들 때 쓴다.
    /// </summary>
    public static class KoreanParticle
    {
        private const int SyllableStart = 0xAC00;   // 가
        private const int SyllableEnd = 0xD7A3;     // 힣
        private const int FinalConsonantCount = 28;
        private const int RieulIndex = 8;            // ㄹ

        /// <summary>받침이 없거나 ㄹ이면 "로", 그 외에는 "으로". 비한글은 받침 없는 취급으로 "로".</summary>
        public static string EuroRo(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return string.Empty;
            }

            return word + (NeedsEu(word[word.Length - 1]) ? "으로" : "로");
        }

        private static bool NeedsEu(char last)
        {
            // Anything outside the precomposed Hangul range, including Latin letters and digits,
            // takes "로".
            if (last < SyllableStart || last > SyllableEnd)
            {
                return false;
            }

            // Precomposed syllables cycle through 28 final-consonant slots, so the remainder is
            // the final index; 0 means no final. For "검" (0xAC80) it is 4, giving "검으로".
            int jongseong = (last - SyllableStart) % FinalConsonantCount;
            // A final ㄹ takes "로" rather than "으로", as in "칼로".
            return jongseong != 0 && jongseong != RieulIndex;
        }
    }
}
