/*
 * Holds the demo stage's fixed values: stage number, layout file, scene, mood and speed tuning,
 * revive time, seat and LAN port. It also maps the demo number onto a balance stage and decides
 * when audio is muted during a demo.
 */
using CallaDex.Core;

namespace CallaDex.Stage
{
    public static class DemoStage
    {
        public const int Number = 100;
        public const string LayoutFile = "stage100-layout.json";
        public const string SceneName = "DemoStage";
        public const string ScenePath = "Assets/Scenes/Production/DemoStage.unity";
        public const float InitialMood = 80f;
        public const float MoodDecayPerSecond = 1.5f;
        public const float MoveSpeedMultiplier = 0.6f;
        public const int MaintenanceBread = 100;
        public const float ReviveSeconds = 5f;
        public const int ExecutionSeat = 1;
        public const ushort LanPort = 7779;

        /// <summary>
        /// Stage 100 borrows stage 1's balance; every other number passes through unchanged.
        /// </summary>
        public static int BalanceStageNumber(int number) =>
            number == Number ? 1 : number;
        /// <summary>
        /// A known destination decides alone, otherwise the current scene does, and with neither
        /// known the demo mutes: demo heading to Gameplay stays audible.
        /// </summary>
        public static bool ShouldMuteAudio(bool isDemo, SceneId? current, SceneId? destination)
        {
            if (!isDemo)
                return false;
            if (destination.HasValue)
                return !HasPlayAudio(destination.Value);
            return !current.HasValue || !HasPlayAudio(current.Value);
        }
        private static bool HasPlayAudio(SceneId scene) =>
            scene == SceneId.Demo || scene == SceneId.Gameplay || scene == SceneId.Maintenance;
    }
}
