using UnityEngine;
using CallaDex.Cart;

namespace CallaDex.Player
{
    /// <summary>플레이어 행동을 막는 상태를 한곳에서 조회한다.
    /// 처형/운반/기절 등 어떤 사유든 이 판정을 거치면 새 상태가 들어와도 입력 경로를 안 건드린다.</summary>
    public static class PlayerActionGate
    {
        /// <summary>
        /// A null actor counts as not blocked. Components are looked up on parents, so a child
        /// collider or hand object can be passed in.
        /// </summary>
        public static bool IsBlocked(GameObject actor)
        {
            if (actor == null) return false;
            PlayerExecutionState execution = actor.GetComponentInParent<PlayerExecutionState>();
            if (execution is { IsExecuted: true }) return true;
            PlayerCorpseCarrier corpse = actor.GetComponentInParent<PlayerCorpseCarrier>();
            if (corpse is { IsCarrying: true }) return true;
            // Occupying a slot blocks actions like the other states, so adding a new state only
            // touches this method.
            if (SlotOccupancy.IsUsing(actor)) return true;
            return PlayerStun.IsStunned(actor);
        }
    }
}
