using CallaDex.Network.Dedicated;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 결과 화면이 기록을 읽는 정면 — 경로별로 갈아끼우지 않는다(GameResourceHud 와 같은 방식).
    ///
    /// 전용 서버 경로에서는 원본이 서버다. 서버는 메달을 자기 시계로 쌓아 RunSnapshot 에 담아
    /// 보낸다 — 그래서 "받은 뒤 한 화면만"이 아니라 ResultScreen 이 지금 화면으로 바뀔 때
    /// 채우고, 다시 도전 요청이 따라가면 다음 전투 화면이 바뀔 때 되채운다. ESC
    /// 통지는 보내지 않는다 — 새 RunSnapshot 을 기다리면 넣어 둔 것이 없어진다.
    /// </summary>
    public static class RunResults
    {
        /// <summary>결과 표의 행 — 서버의 권위 스냅샷으로 바꾼다.</summary>
        public static System.Collections.Generic.List<PlayerRunStats> Snapshot()
        {
            // A welcomed dedicated client always wins over the local tracker, so the server's
            // snapshot is what gets shown.
            var client = DedicatedSessionClient.Active;
            if (client != null && client.IsWelcomed)
            {
                return client.RunStats.Snapshot();
            }
            return RunStatsTracker.Instance != null
                ? RunStatsTracker.Instance.Snapshot()
                : new System.Collections.Generic.List<PlayerRunStats>();
        }

        public static float ElapsedSeconds
        {
            get
            {
                var client = DedicatedSessionClient.Active;
                if (client != null && client.IsWelcomed)
                {
                    return client.RunStats.ElapsedSeconds;
                }
                // Without a welcomed client or a tracker, elapsed time reads 0.
                return RunStatsTracker.Instance != null ? RunStatsTracker.Instance.ElapsedSeconds : 0f;
            }
        }

        /// <summary>팀 단위 기록. 모르면 null.</summary>
        public static TeamRunEconomy? Team
        {
            get
            {
                var client = DedicatedSessionClient.Active;
                if (client != null && client.IsWelcomed)
                {
                    return client.RunStats.Team;
                }
                // Null means no source exists, as distinct from a team record whose values are
                // zero.
                return RunStatsTracker.Instance != null
                    ? RunStatsTracker.Instance.Team
                    : (TeamRunEconomy?)null;
            }
        }

        /// <summary>팀의 전진 거리 — 결과 화면의 역사 칸이 읽는다. 모르면 null.</summary>
        public static uint? ForwardDistanceCm
        {
            get
            {
                var client = DedicatedSessionClient.Active;
                if (client != null && client.IsWelcomed)
                {
                    return client.RunStats.ForwardDistanceCm;
                }
                // The local tracker reports a distance only when HasForwardDistance is set;
                // otherwise this is null, not 0.
                return RunStatsTracker.Instance != null && RunStatsTracker.Instance.Team.HasForwardDistance
                    ? RunStatsTracker.Instance.Team.ForwardDistanceCm
                    : (uint?)null;
            }
        }
        /// <summary>표에 넣을 이름 — 비면 번호 뒤에 숨는다(WDC — 인원 수는 정해지지 않았다).</summary>
        public static string NameOf(PlayerRunStats row)
        {
            var name = row.DisplayName.ToString();
            // Seats are zero-based, so seat 0 displays as "플레이어 1".
            return string.IsNullOrWhiteSpace(name) ? $"플레이어 {row.Seat + 1}" : name;
        }
    }
}
