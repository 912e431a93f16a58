using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 폭발이 참조하는 월드 상태의 접근 경계. 폭발 규칙은 이 인터페이스에만 의존한다.
    /// </summary>
    public interface IBlastWorld
    {
        /// <summary>싸움이 진행 중인지.</summary>
        bool InProgress { get; }

        /// <summary>플레이어의 위치를 찾는다.</summary>
        bool TryGetPlayerPosition(ulong playerId, out Vector2 position);

        /// <summary>적의 위치를 찾는다.</summary>
        bool TryGetBanditPosition(ulong instanceId, out Vector2 position);

        /// <summary>왕의 위치를 찾는다.</summary>
        bool TryGetKing(out Vector2 position);

        /// <summary>살아 있는 플레이어를 채운다.</summary>
        void CollectPlayers(List<BlastPlayer> into);

        /// <summary>살아 있는 적을 채운다.</summary>
        void CollectBandits(List<BlastBandit> into);

        /// <summary>배치된 승리 기둥을 채운다.</summary>
        void CollectNodes(List<BlastNode> into);

        /// <summary>플레이어를 쓰러뜨린다.</summary>
        float KillPlayer(ulong playerId, double at);

        /// <summary>적의 체력을 정한다.</summary>
        void SetBanditHp(ulong instanceId, float hp, double at);

        /// <summary>
        /// Starts the king's explosion for this explosion id at explodedAt and reports whether it
        /// began.
        /// </summary>
        bool TryBeginKingExplosion(AdvanceContext context, ulong explosionId, double explodedAt);

        /// <summary>승리 기둥을 치운다.</summary>
        bool DestroyNode(int nodeId);

        /// <summary>폭발이 바꾼 전투 상태를 다시 알린다.</summary>
        void PublishCombatState();

        /// <summary>
        /// Default body adds no bosses, so implementers that ignore bosses leave the list
        /// unchanged.
        /// </summary>
        public void CollectBosses(List<BlastBoss> into)
        {
        }

        /// <summary>
        /// Default reports no hit, with a default outcome, for worlds without bosses.
        /// </summary>
        bool ApplyBossBlast(ulong bossId, ulong owner, float damage, double at, out HitOutcome outcome)
        {
            outcome = default;

            return false;
        }
    }
}
