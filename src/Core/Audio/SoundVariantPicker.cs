using System;

namespace CallaDex.Core.Audio
{
    /// <summary>
    /// 변주를 순수 결정 규칙으로 고르는 정책.
    ///
    /// Unity 에 묶지 않았다 — 무작위 함수는 호출하는 쪽이 넘기므로 같은 클래스를
    /// 프레임 없이 직접 돌려 "연달아 나오지 않는다", "빈 풀에서 멈춘다" 를
    /// 확인할 수 있다.
    /// </summary>
    public sealed class SoundVariantPicker
    {
        public const int NoIndex = -1;

        int lastIndex = NoIndex;

        /// <summary>마지막으로 돌려준 칸. 한 번도 없으면 NoIndex.</summary>
        public int LastIndex => lastIndex;

        /// <summary>
        /// count 칸 가운데 하나를 고른다. 방금 고른 칸은 다음에 고르지 않는다.
        /// 칸이 하나뿐이면 그 칸을 돌려준다 — 비껴갈 곳이 없으므로 막지 않는다.
        /// 칸이 없으면 NoIndex 이고 LastIndex 에 반영하지 않는다.
        ///
        /// randomRange(n) 은 [0, n) 의 정수를 돌려줘야 한다.
        /// </summary>
        public int Pick(int count, Func<int, int> randomRange)
        {
            if (count <= 0 || randomRange == null) return NoIndex;

            if (count == 1)
            {
                // Records 0 so that if the pool later grows, the next pick avoids slot 0.
                lastIndex = 0;
                return 0;
            }

            if (lastIndex < 0 || lastIndex >= count)
            {
                // 처음이거나, 풀이 줄어 옛 인덱스가 범위 밖이 된 경우.
                lastIndex = Clamp(randomRange(count), count);
                return lastIndex;
            }

            // [0, count-1) 로 뽑은 뒤 마지막 칸이었으면 한 칸 건너뛴다. 매 칸
            // 동일 확률에 '바로 직전이 아닌' 조건까지 더해진다.
            var index = Clamp(randomRange(count - 1), count - 1);
            if (index >= lastIndex) index += 1;
            lastIndex = index;
            return index;
        }

        public void Reset() => lastIndex = NoIndex;

        static int Clamp(int value, int exclusiveMax)
        {
            // Clamp keeps a randomRange that breaks its contract from producing an out-of-range
            // index.
            if (value < 0) return 0;
            return value < exclusiveMax ? value : exclusiveMax - 1;
        }
    }
}
