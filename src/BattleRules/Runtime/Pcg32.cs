/*
 * Holds a PCG32 generator as two public fields, so a whole run can be saved and replayed from
 * those values. Seeded follows the usual PCG setup. Derive hashes a run seed, segment number and
 * stream name with SHA-256 to get the seed and sequence. TryBelow, Below and PickWeighted all draw
 * through NextUInt, so calling them in a different order shifts every later value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace CallaDex.BattleRules.Runtime
{
    /// <summary>결정론적 재생을 위한 표준 PCG32 난수 상태.</summary>
    [Serializable]
    public struct Pcg32 : IEquatable<Pcg32>
    {
        /// <summary>
        /// Part of the hashed material, so changing it changes every derived stream.
        /// </summary>
        public const string EncodingVersion = "dravivan-rng-v1";

        const ulong Multiplier = 6364136223846793005UL;

        public ulong state;
        public ulong increment;

        /// <summary><c>PCG32(seed,sequence)</c> 초기화.</summary>
        public static Pcg32 Seeded(ulong initState, ulong initSequence)
        {
            // The sequence is shifted left and given a low bit of 1, which keeps the increment
            // odd; the top bit of the sequence is lost.
            var rng = new Pcg32 { state = 0, increment = (initSequence << 1) | 1UL };
            rng.NextUInt();
            rng.state += initState;
            rng.NextUInt();
            return rng;
        }

        /// <summary><c>SHA256(EncodingVersion "\n" runSeed "\n" segment "\n" streamName)</c> 의 앞 8바이트를 seed, 다음 8바이트를 sequence 로 리틀 엔디언으로 읽는다.</summary>
        public static Pcg32 Derive(ulong runSeed, uint segment, string stream)
        {
            // A null stream name hashes the same as an empty one, and invariant culture keeps the
            // digits identical on every machine.
            string material = EncodingVersion + "\n" + runSeed.ToString(CultureInfo.InvariantCulture)
                + "\n" + segment.ToString(CultureInfo.InvariantCulture) + "\n" + (stream ?? string.Empty);
            byte[] hash;
            using (var sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes(material));
            return Seeded(ReadLittleEndian(hash, 0), ReadLittleEndian(hash, 8));
        }

        /// <summary><c>bytes[offset..offset+7]</c> 리틀 엔디언.</summary>
        static ulong ReadLittleEndian(byte[] bytes, int offset)
        {
            ulong value = 0;
            // The byte at offset holds the lowest eight bits: bytes 01 02 followed by zeros read
            // as 0x0201, that is 513.
            for (int i = 0; i < 8; i++) value |= (ulong)bytes[offset + i] << (8 * i);
            return value;
        }

        /// <summary>표준 PCG32 <c>NextUInt32()</c>.</summary>
        public uint NextUInt()
        {
            ulong old = state;
            state = old * Multiplier + increment;
            // The output comes from the state before this step, xor-shifted and then rotated right
            // by that state's top five bits.
            uint xorShifted = (uint)(((old >> 18) ^ old) >> 27);
            int rot = (int)(old >> 59);
            return (xorShifted >> rot) | (xorShifted << ((-rot) & 31));
        }

        /// <summary>거부 샘플링으로 <c>[0, bound)</c> 를 뽑는다. <c>bound==0</c>은 빈 범위이므로 실패한다.</summary>
        public bool TryBelow(uint bound, out uint value)
        {
            value = 0;
            if (bound == 0) return false;
            // This is 2^32 mod bound. Rejecting candidates below it leaves a count divisible by
            // bound, so % is unbiased. For bound 3 the threshold is 1, so only 0 is redrawn.
            uint threshold = unchecked((uint)(-bound) % bound);
            uint candidate;
            do { candidate = NextUInt(); } while (candidate < threshold);
            value = candidate % bound;
            return true;
        }

        /// <summary>실패를 안전한 결과로 끌어오지 않는다 — 호출자는 먼저 TryBelow를 쓴다.</summary>
        public uint Below(uint bound)
        {
            if (!TryBelow(bound, out uint value)) throw new ArgumentOutOfRangeException(nameof(bound), "빈 범위로 뽑지 않는다");
            return value;
        }

        public int PickWeighted(IReadOnlyList<uint> weights)
        {
            if (weights == null) return -1;
            ulong total = 0;
            // Summed as ulong so large weights cannot wrap. An empty list gives 0 and returns -1,
            // as does a total above uint.MaxValue.
            for (int i = 0; i < weights.Count; i++) total += weights[i];
            if (total == 0 || total > uint.MaxValue) return -1;
            if (!TryBelow((uint)total, out uint roll)) return -1;
            return WeightedIndex(weights, roll);
        }

        /// <summary>roll 이 떨어지는 가중치 구간의 색인. 총계를 넘으면 -1.</summary>
        public static int WeightedIndex(IReadOnlyList<uint> weights, uint roll)
        {
            if (weights == null) return -1;
            for (int i = 0; i < weights.Count; i++)
            {
                // Each weight covers its own span of rolls. With weights 2, 5, 3, a roll of 4
                // passes index 0, drops to 2 and lands on index 1; a zero weight is never picked.
                if (roll < weights[i]) return i;
                roll -= weights[i];
            }
            return -1;
        }

        /// <summary>PCG 증분은 반드시 홀수여야 상태가 순환한다.</summary>
        public bool IsValid { get { return (increment & 1UL) == 1UL; } }

        public bool Equals(Pcg32 other) { return state == other.state && increment == other.increment; }
        public override bool Equals(object obj) { return obj is Pcg32 other && Equals(other); }
        public override int GetHashCode() { return unchecked((state.GetHashCode() * 31) + increment.GetHashCode()); }
    }
}
