using System;
using CallaDex.Network.Proto;

namespace CallaDex.Network
{
    /// <summary>
    /// 하나의 방. 초대 코드 한 장 아래에 명단·<see cref="RoomPhase"/>·
    /// 그리고 행차 시작이 함께 묶인다.
    /// </summary>
    public interface IRoomSession
    {
        bool IsActive { get; }
        ulong LocalClientId { get; }

        /// <summary>"ABC123" — 6자.</summary>
        string JoinCode { get; }

        int MaxPlayers { get; }

        IRoomRoster Roster { get; }

        /// <summary>
        /// 인원·준비 완료·모두 준비 완료를 하나로 본 상태.
        /// </summary>
        bool IsRosterReady { get; }

        RoomPhase Phase { get; }

        /// <summary>
        /// 행차가 시작된 뒤 true — 더는 누구도 들어오지 않는다.
        /// </summary>
        bool GameStarted { get; }

        /// <summary>
        /// 전원이 준비된 순간부터의 출발 시각. null이면 카운트다운이 없다.
        /// </summary>
        double? DepartureDeadline { get; }

        /// <summary>
        /// 행차를 시작한다.
        /// </summary>
        void StartParade();

        void ReturnToRoom();

        void RequestKick(ulong clientId);

        void Leave(RoomLeaveReason reason = RoomLeaveReason.Quit);

        /// <summary>
        /// 방이 더는 없을 때: 서버가 끊어졌든, HOST가 떠났든, kick됐든.
        /// 문자열은 사람이 읽을 이유다.
        /// </summary>
        event Action<string> OnEnded;

        /// <summary>
        /// The default members below describe a room without settings: no friendly fire, campaign
        /// mode only, settings version 0, and requests that do nothing.
        /// </summary>
        bool FriendlyFire => false;

        RunMode Mode => RunMode.Campaign;

        void RequestMode(RunMode mode)
        {
        }

        bool Endless => Mode == RunMode.Endless;

        /// <summary>
        /// Endless is expressed through RequestMode, so an implementation that ignores RequestMode
        /// ignores this too.
        /// </summary>
        void RequestEndless(bool enabled)
        {
            RequestMode(enabled ? RunMode.Endless : RunMode.Campaign);
        }

        uint SettingsVersion => 0u;

        bool CanChangeFriendlyFire => false;

        void RequestFriendlyFire(bool enabled)
        {
        }
    }
}
