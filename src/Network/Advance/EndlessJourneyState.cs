using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    /// <summary>이번 무한의 행차에서 마지막으로 받아 본 권위의 관측.</summary>
    public sealed class EndlessJourneyState
    {
        public bool IsEndless { get; private set; }
        public uint Segment { get; private set; }
        public bool Loading { get; private set; }
        public string Recovery { get; private set; } = "";

        public string ResultTitle => $"무한 행차 종료 · {Segment}구간 도달";
        public string ResultDetail => $"{(Segment > 0 ? Segment - 1 : 0)}개 구간 통과 · 이번 행차의 기록입니다.";

        internal void Observe(RunState previous, RunState next)
        {
            // RunId == 0 은 대기실이다. 이때 이전 결과를 치우면 결과 상자가 다시 그리기 전에
            // 플레이어가 결과 씬에 남을 수 있다.
            var runId = next.Context?.RunId ?? 0;
            // In the waiting room the old result stays, so the result screen can still draw it;
            // only the loading flag is cleared.
            if (runId == 0) { Loading = false; return; }

            // 상태를 놓쳐도 새 무한 구간을 다른 회차에 섞지 않는다.
            if (runId != previous?.Context?.RunId) Reset();
            IsEndless = next.Mode == RunMode.Endless;
            // A run that is not endless clears everything.
            if (!IsEndless) { Reset(); return; }

            Segment = next.Segment;
        }

        public void BeginLoading()
        {
            if (IsEndless) Loading = true;
        }
        /// <summary>
        /// Loading stays on only when asked to wait for the team in an endless run; any recovery
        /// message is cleared.
        /// </summary>
        public void FinishLoading(bool waitForTeam = false) { Loading = waitForTeam && IsEndless; Recovery = ""; }

        public void ObserveTeamReady(int ready, int total)
        {
            // Loading ends only when the ready count reaches a nonzero total.
            if (IsEndless && total > 0 && ready >= total) Loading = false;
        }
        public void LoadingFailed()
        {
            if (IsEndless) Recovery = "맵을 불러오지 못해 이번 행차가 종료되었습니다.";
        }
        public void ReturnedToWaitingRoom()
        {
            // 여기서 다시 시작을 약속하지 않는다.
            if (IsEndless) Recovery = "이번 행차가 종료되었습니다. 이어하기는 지원하지 않습니다.";
            Loading = false;
        }
        public void GenerationFailed()
        {
            if (IsEndless) Recovery = "다음 맵을 준비하지 못해 이번 행차가 종료되었습니다.";
        }

        public void Reset()
        {
            IsEndless = Loading = false;
            Segment = 0;
            Recovery = "";
        }
    }
}
