/*
 * Derives from connection and room flags which waiting-room action buttons are shown and which are
 * enabled, and picks the hint line to display. CharacterHintProgress separately records whether
 * the confirmed character has changed since it was first observed.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    /// <summary>용도별 대기실 행동 버튼 모델. 키 입력과 네트워크 상태의 조건을 한 곳에 둔다.</summary>
    public readonly struct WaitingRoomActionState
    {
        public bool ShowReady { get; }
        public bool ShowStart { get; }
        public bool CanReady { get; }
        public bool CanStart { get; }
        public bool CanSelect { get; }
        public bool Ready { get; }
        public string Hint { get; }

        public WaitingRoomActionState(
            bool connected,
            bool hasLocal,
            bool waiting,
            bool starting,
            bool host,
            bool ready,
            bool allGuestsReady,
            bool modal,
            bool challenge = false,
            bool dedicated = false)
        {
            // Every action requires this combined state: connected, a local entry, in the waiting
            // phase, not starting, and no modal open.
            bool joined = connected && hasLocal && waiting && !starting && !modal;
            ShowReady = hasLocal && !host;
            ShowStart = hasLocal && host;
            CanReady = joined && !host;
            // The host can start only once every guest is ready; the host has no ready toggle of
            // its own.
            CanStart = joined && host && allGuestsReady;
            // Being ready locks character selection until ready is cleared.
            CanSelect = joined && !ready;
            Ready = hasLocal && ready;
            // The first matching condition wins, in this order; for example, a connected host that
            // is in the waiting room and marked ready gets the ready-complete hint, not the start
            // prompt.
            Hint = !connected
                ? "대기실에 연결 중입니다."
                : !hasLocal
                    ? "참가자 정보를 기다리고 있습니다."
                    : starting
                        ? "행차를 준비하고 있습니다."
                        : !waiting
                            ? "대기실로 돌아오면 캐릭터를 선택할 수 있습니다."
                            : ready
                                ? "준비 완료! 캐릭터를 바꾸려면 준비를 취소하세요."
                                : host && allGuestsReady
                                    ? "모두 준비됐습니다. 행차를 시작하세요."
                                    : "← → 방향키로 캐릭터를 선택하세요.";
        }
    }

    public sealed class CharacterHintProgress
    {
        private int? character;

        public bool HasChangedCharacter { get; private set; }

        public void Observe(int confirmedCharacter)
        {
            // The first observation only records the value; a later, different value sets the
            // flag, which stays set until Reset.
            if (character.HasValue && character.Value != confirmedCharacter)
            {
                HasChangedCharacter = true;
            }

            character = confirmedCharacter;
        }

        public void Reset()
        {
            character = null;
            HasChangedCharacter = false;
        }
    }
}
