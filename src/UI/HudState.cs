/*
 * Turns raw HUD values into display labels and works out a release-warning countdown. Null inputs
 * give placeholder text. SecondsUntilRelease turns a chunk index into a distance and divides it by
 * a speed, which NgoSpeed can fill in for non-authority clients.
 */
using System;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.UI
{
    public static class HudDisplayRules
    {
        public static string MoodState(float ratio, float low = 0.25f, float mid = 0.50f) =>
            ratio <= low ? "위험" : ratio <= mid ? "주의" : "안정";
        public static string Points(int? balance) => balance is null ? "도토리  —" : $"도토리  {balance}";
        public static string Life(bool? executed) => executed is null ? "상태 확인 중" : executed.Value ? "구조 필요" : "생존";
        public static string Microphone(bool? enabled, bool speaking = false) => enabled is null ? "" : enabled.Value ? (speaking ? "말하는 중" : "마이크 켜짐") : "마이크 꺼짐";
    }

    public static class ChallengeReleaseWarning
    {
        public static float NgoSpeed(float moverSpeed, bool isAuthority, bool moving, int players, uint speedStep)
        {
            // A moving non-authority client reporting no speed falls back to the contract speed,
            // given in thousandths, e.g. 2500 becomes 2.5.
            if (!isAuthority && moving && moverSpeed <= 0) return ChallengeChunkContract.SpeedMilli(players, speedStep) / 1000f;
            return moverSpeed;
        }
        /// <summary>
        /// True only for a player who is not executed and sits in the 16 rows starting at
        /// activeOriginY.
        /// </summary>
        public static bool ShouldShow(int activeOriginY, int playerY, bool executed) => !executed && playerY >= activeOriginY && playerY < activeOriginY + 16;
        public static int? SecondsUntilRelease(int firstIndex, float cellSize, float kingZ, float speed)
        {
            // A NaN, infinite, zero or negative speed gives no countdown instead of a division
            // error.
            if (!float.IsFinite(speed) || speed <= 0) return null;
            // The release point is two chunks past firstIndex, each 16 cells long, e.g. index 0
            // with cell size 1 gives 32.
            var releaseZ = (firstIndex + 2d) * 16d * cellSize;
            // Rounds up, clamps a passed point to 0 and caps at int.MaxValue, e.g. (32 - 20) / 5 =
            // 2.4 becomes 3.
            return (int)Math.Min(int.MaxValue, Math.Ceiling(Math.Max(0, (releaseZ - kingZ) / speed)));
        }
    }
}
