/*
 * Loads chunk rules once from a JSON text resource and exposes them as static properties. It also
 * derives per-chunk speed and difficulty segments, and checks chunk JSON against a SHA-256 hex
 * hash before parsing it. Read hashes the text, deserializes it, then calls Validate, which
 * compares the layout with the cached rules. The first access to any rule property triggers the
 * resource load.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CallaDex.Stage
{
    public static class ChallengeChunkContract
    {
        public const int LayoutNumber = 102;
        public static uint RulesVersion => Rules.rulesVersion;
        public static int ChunkLength => Rules.chunkLength;
        public static uint Ahead => Rules.ahead;
        public static uint Behind => Rules.behind;
        public static int SpeedBandChunks => Rules.speedBandChunks;
        public static int SpeedStepMilli => Rules.speedStepMilli;
        private static ChunkRules rules;
        private static ChunkRules Rules
        {
            get
            {
                // Parsed rules are cached on first use. If the speed values are not positive, it
                // throws before assigning, so the cache stays empty and the next access loads
                // again.
                if (rules != null)
                    return rules;
                var resource = Resources.Load<TextAsset>("StageData/challenge-chunk-v1");
                var parsed = JsonUtility.FromJson<ChunkRules>(resource.text);
                if (parsed.speedBandChunks <= 0 || parsed.speedStepMilli <= 0)
                    throw new InvalidOperationException("challenge-chunk-v1.json 속도 규칙");
                return rules = parsed;
            }
        }

        /// <summary>
        /// The addition is done in 64 bits and clamped, so large king indices saturate at
        /// uint.MaxValue instead of wrapping.
        /// </summary>
        public static uint DifficultySegment(uint kingIndex) => (uint)Math.Min((ulong)kingIndex + 3UL, uint.MaxValue);

        public static int SpeedMilli(int players, uint chunkIndex)
        {
            var baseSpeed = (ulong)EndlessDifficulty.SpeedMilli(1u, players);
            // Speed grows by one step per full band of chunks and is capped at twice the base.
            // With base 1000, band 10 and step 50, chunk 25 gives band 2 and 1100.
            var band = chunkIndex / (uint)SpeedBandChunks;
            var increment = (ulong)SpeedStepMilli * band;
            return (int)Math.Min(2UL * baseSpeed, baseSpeed + increment);
        }

        public static void Validate(ChunkLayout chunk)
        {
            if (chunk == null || chunk.schema != 1 || chunk.profile != Rules.profile)
                throw new InvalidOperationException("challenge-chunk-schema");
            if (chunk.width != Rules.chunkWidth || chunk.length != Rules.chunkLength)
                throw new InvalidOperationException("challenge-chunk-size");
            // The product is computed as long so it cannot overflow int. For example, chunk 3 with
            // length 40 needs origin_y 120.
            if (chunk.origin_y != (long)chunk.index * chunk.length)
                throw new InvalidOperationException("challenge-chunk-origin");
            if (chunk.cells == null || chunk.cells.river == null || chunk.cells.mountain == null || chunk.cells.points == null)
                throw new InvalidOperationException("challenge-chunk-cells");
        }

        public static string Hash(string json)
        {
            using var sha = SHA256.Create();
            // Produces 64 lowercase hex characters with no separators. Read compares with !=, so
            // an uppercase expected hash never matches.
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(json))).Replace("-", "").ToLowerInvariant();
        }

        public static ChunkLayout Read(string json, string hash)
        {
            // The hash covers the raw text, so any change, even whitespace, rejects the chunk
            // before parsing.
            if (string.IsNullOrEmpty(json) || Hash(json) != hash)
                throw new InvalidOperationException("도전 모드 청크 데이터가 일치하지 않습니다.");
            var chunk = JsonUtility.FromJson<ChunkLayout>(json);
            Validate(chunk);
            return chunk;
        }

        [Serializable] private sealed class ChunkRules { public uint version, ahead, behind, rulesVersion; public string profile; public int chunkWidth, chunkLength, cellSize, speedBandChunks, speedStepMilli; }
        [Serializable] public sealed class Cell { public int x, y; }
        [Serializable] public sealed class Point { public int x, y; public string type; }
        [Serializable] public sealed class Cells { public Cell[] river, mountain; public Point[] points; }
        [Serializable] public sealed class ChunkLayout { public uint schema, index; public string profile; public int origin_y, width, length; public Cells cells; }
    }
}
