using System;
using CallaDex.Boss;
using CallaDex.Network.Proto;

namespace CallaDex.Resource
{
    /// <summary>
    /// 캐내기 강화의 수치.
    ///
    /// 강화 단계마다 채집 시간이 줄고, 3단계부터는 한 방에 남은 타격을 건너뛸 수 있다.
    /// </summary>
    public static class GatherUpgradeRules
    {
        /// <summary>
        /// Instant skips begin at this upgrade stage; lower stages only shorten gathering time.
        /// </summary>
        public const uint InstantStage = 3;
        /// <summary>
        /// A sample counts as a hit when it is below this value, so for samples 0 to 99 ten of them
        /// land.
        /// </summary>
        public const uint InstantChancePercent = 10;

        /// <summary>
        /// Statics are reset at subsystem registration so sources replaced in one play session do
        /// not carry into the next when domain reload is off.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            StageSource = DefaultStage;
            RunTimeFactorSource = DefaultRunTimeFactor;
        }

        /// <summary>분대 런의 채집 배율.</summary>
        private static float DefaultRunTimeFactor() => MammothRunRewards.CurrentGatherTimeFactor;

        private static uint DefaultStage(TeamUpgradeKind kind) => Network.Advance.TeamUpgradesHub.Confirmed(kind);

        /// <summary>
        /// 이 단계의 채집 시간 배율. 0단계는 기존 경로와 같은 값이다.
        /// </summary>
        public static float TimeFactor(uint stage)
        {
            switch (stage)
            {
                case 0: return 1.00f;
                case 1: return 0.85f;
                case 2: return 0.70f;
                // Every stage from 3 up gets the same factor, so going past 3 no longer shortens
                // gathering.
                default: return 0.50f;
            }
        }

        /// <summary>뽑은 수가 즉시 채집 확률 안에 드는지.</summary>
        public static bool InstantLands(uint sample) => sample < InstantChancePercent;

        /// <summary>
        /// 이번 타격으로 건너뛰는 횟수.
        ///
        /// 3단계 이상에서 타격 수가 둘이나 셋인 자원에만 해당하고, 이번 타격 뒤에 남은
        /// 횟수까지만 건너뛴다.
        /// </summary>
        public static int InstantSkippable(uint stage, int gatherCount, int gatheredAfterHit) =>
            stage >= InstantStage && (gatherCount == 2 || gatherCount == 3) && gatheredAfterHit > 0
                ? Math.Max(0, gatherCount - gatheredAfterHit)
                : 0;

        public static TeamUpgradeKind? KindOf(ToolType tool)
        {
            switch (tool)
            {
                case ToolType.Pickaxe: return TeamUpgradeKind.Pickaxe;
                case ToolType.Shovel: return TeamUpgradeKind.Shovel;
                case ToolType.Axe: return TeamUpgradeKind.Axe;
            }
            return null;
        }

        /// <summary>
        /// A tool with no upgrade kind is always stage 0 and never reads StageSource.
        /// </summary>
        public static uint StageOf(ToolType tool) => KindOf(tool) is TeamUpgradeKind kind ? StageSource(kind) : 0;

        /// <summary>팀 강화 단계를 읽는 자리.</summary>
        public static Func<TeamUpgradeKind, uint> StageSource { get; set; } = DefaultStage;

        /// <summary>런의 채집 시간 배율을 읽는 자리.</summary>
        public static System.Func<float> RunTimeFactorSource { get; set; } = DefaultRunTimeFactor;

        /// <summary>
        /// 도구의 채집 속도. 강화 격자가 없는 도구는 항상 1이다.
        /// </summary>
        public static float SpeedFor(ToolType tool) =>
            KindOf(tool).HasValue ? 1f / (TimeFactor(StageOf(tool)) * RunTimeFactorSource()) : 1f;
    }
}
