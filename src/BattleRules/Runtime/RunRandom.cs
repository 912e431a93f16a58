/*
 * Keeps one Pcg32 per named stream, each derived from the run seed, the segment and that stream's
 * name, so draws on one stream never shift another. Capture and Restore copy the whole set for
 * saving and replay.
 */
using System;
using CallaDex.Network.Advance;

namespace CallaDex.BattleRules.Runtime
{
    /// <summary>이름별 Pcg32 묶음. 표의 행 순서를 바꾸지 않고 끝에만 더한다.</summary>
    public sealed class RunRandom
    {
        /// <summary>
        /// A stream's integer value indexes this table, and each row's name feeds Derive, so moving
        /// a row changes which values that stream produces.
        /// </summary>
        static readonly string[] Names =
        {
            "chest.tribute",
            "chest.bonus",
            "slot",
            "enemy.interval",
            "enemy.success",
            "enemy.count",
            "enemy.placement",
            "terrain",
            "enemy.role",
            "combat.stun",
            "gather.instant",
        };

        public static int StreamCount { get { return Names.Length; } }

        public ulong RunSeed { get; }
        public uint Segment { get; }
        readonly Pcg32[] streams = new Pcg32[Names.Length];

        public RunRandom(ulong runSeed, uint segment)
        {
            RunSeed = runSeed;
            Segment = segment;
            for (int i = 0; i < streams.Length; i++) streams[i] = Pcg32.Derive(runSeed, segment, Names[i]);
        }

        public static string NameOf(RunStream stream) { return Names[(int)stream]; }

        /// <summary>호출자가 직접 굴리도록 스트림을 참조로 돌려준다.</summary>
        public ref Pcg32 Stream(RunStream stream) { return ref streams[(int)stream]; }

        /// <summary>
        /// Pcg32 is a struct, so the cloned array holds independent copies that later draws do not
        /// alter.
        /// </summary>
        public Pcg32[] Capture() { return (Pcg32[])streams.Clone(); }

        public bool Restore(Pcg32[] saved)
        {
            if (saved == null || saved.Length != streams.Length) return false;
            // Every entry is checked before any copying, so a rejected array leaves the current
            // streams untouched.
            for (int i = 0; i < saved.Length; i++) if (!saved[i].IsValid) return false;
            Array.Copy(saved, streams, streams.Length);
            return true;
        }
    }
}
