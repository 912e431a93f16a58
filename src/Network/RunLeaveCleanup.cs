using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 진행 중에 나간 사람의 뒷정리 — 아바타를 치우기 전(BeforeDespawn)과 치운 뒤(AfterDespawn).
    /// </summary>
    public static class RunLeaveCleanup
    {
        /// <summary>나간 사람을 정리했을 때. 인자 — (플레이어 id, 좌석).</summary>
        public static event System.Action<ulong, int> PlayerLeft;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            PlayerLeft = null;
        }

        /// <summary>
        /// 아바타를 치우기 전에 부른다 — 전투 기록을 잊고, 부활 중이면 취소하고, 들고 있던 폭탄을
        /// 내려놓는다. 나간 사람의 좌석을 돌려준다(모르면 -1).
        /// </summary>
        public static int BeforeDespawn(ulong ngoClientId, GameObject avatar)
        {
            var player = avatar != null ? avatar.GetComponent<NetworkPlayer>() : null;
            // Seat -1 means no avatar or no NetworkPlayer; revival cancellation is skipped in that
            // case.
            var seat = player != null ? player.Seat : -1;
            var playerId = AdvancePlayerId.FromNgo(ngoClientId);
            CombatAuthorityService.Current?.Forget(playerId);

            var revival = Object.FindAnyObjectByType<RevivalCartManager>();
            // RemoveBody runs only when the seat is currently reviving, because && stops at the
            // first false.
            var revivalCancelled = seat >= 0 && revival != null && revival.IsReviving(seat) && revival.RemoveBody(seat);

            (int dropped, int lit) bombs = (0, 0);
            var authority = AdvanceLink.Current?.Authority;
            // Bombs are dropped only when an advance authority and an avatar both exist; otherwise
            // both counts stay 0.
            if (authority != null && avatar != null)
            {
                var dropPosition = PlayerDropController.ResolveDisconnectDropPosition(avatar.transform.position, MapOf(avatar), null);
                bombs = authority.DropBombsOfLeaver(playerId, dropPosition.x, dropPosition.z, DestructionCartRules.Current.fuseSeconds);
            }

            // Subscribers receive the player id derived from the NGO client id, not the raw NGO
            // id.
            PlayerLeft?.Invoke(playerId, seat);
            Debug.Log($"[RunLeave] seat={seat} player={playerId} revival_cancelled={revivalCancelled} "
                + $"bombs_dropped={bombs.dropped} bombs_lit={bombs.lit}");
            return seat;
        }

        /// <summary>
        /// 아바타를 치운 뒤에 부른다 — 진행 중인데 남은 사람 중 생존자가 없으면 스테이지를 실패로
        /// 돌린다. 실패로 돌렸으면 true.
        /// </summary>
        public static bool AfterDespawn(int leaverSeat)
        {
            var stage = Object.FindAnyObjectByType<StageManager>();
            // Only an in-progress stage can be failed by a departure; any other state, or no
            // stage, does nothing.
            if (stage == null || stage.CurrentState != StageStateType.InProgress)
            {
                return false;
            }

            var sessions = PlayerSessionManager.Resolve();
            if (sessions == null || !NoSurvivorsLeft(sessions.Players, leaverSeat))
            {
                return false;
            }

            Debug.Log($"[RunLeave] 남은 사람 중 생존자가 없다 — 실패 (나간 좌석 {leaverSeat})");
            stage.NotifyStageFailed();
            return true;
        }

        /// <summary>나간 사람을 뺀 나머지가 한 명 이상 있고, 그중 살아 있는 사람이 없으면 true.</summary>
        public static bool NoSurvivorsLeft(IEnumerable<PlayerInfo> players, int leaverSeat)
        {
            var anyRemaining = false;
            foreach (var info in players)
            {
                // This compares PlayerId with the seat passed in; null entries are skipped.
                if (info != null && info.PlayerId != leaverSeat)
                {
                    anyRemaining = true;
                    if (info.LifeState == PlayerLifeState.Alive)
                    {
                        return false;
                    }
                }
            }
            // Returns false when nobody else remains, so an empty or solo roster never fails the
            // stage here.
            return anyRemaining;
        }

        private static StageObstructionMap MapOf(GameObject avatar)
        {
            // Uses the obstruction map in the avatar's own scene; null is returned if none
            // matches.
            foreach (var map in Object.FindObjectsByType<StageObstructionMap>(FindObjectsSortMode.None))
            {
                if (map.gameObject.scene == avatar.scene)
                {
                    return map;
                }
            }
            return null;
        }
    }
}
