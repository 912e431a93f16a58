/*
 * Sorts Envelope payload cases into client requests and authority pushes. The 8 request cases and
 * the 21 push cases share no member, so each Advance payload travels in one direction only. The
 * standalone link uses these tests to route or drop envelopes.
 */
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    /// <summary>Advance 协议的 payload 分类表：唯一可信的划分，其余代码一律按此问。</summary>
    public static class AdvancePayloads
    {
        /// <summary>客户端 → 权威的请求。</summary>
        public static bool IsRequest(Envelope.PayloadOneofCase payload) => payload is
            Envelope.PayloadOneofCase.SetRoomSettings or Envelope.PayloadOneofCase.AttackRequest
            or Envelope.PayloadOneofCase.TeamUpgradeRequest or Envelope.PayloadOneofCase.CartActionRequest
            or Envelope.PayloadOneofCase.PardonRequest or Envelope.PayloadOneofCase.BombActionRequest
            or Envelope.PayloadOneofCase.ChallengeChunkReady or Envelope.PayloadOneofCase.SprintChargeReport;
        /// <summary>权威 → 客户端的权威推送。</summary>
        public static bool IsFromAuthority(Envelope.PayloadOneofCase payload) => payload is
            Envelope.PayloadOneofCase.RunState or Envelope.PayloadOneofCase.CombatState or Envelope.PayloadOneofCase.CombatEvent
            or Envelope.PayloadOneofCase.BanditSpawn or Envelope.PayloadOneofCase.EffectsState or Envelope.PayloadOneofCase.TeamUpgradesState
            or Envelope.PayloadOneofCase.TradeResult or Envelope.PayloadOneofCase.TributeResolved
            or Envelope.PayloadOneofCase.ChestPayout or Envelope.PayloadOneofCase.BombsState
            or Envelope.PayloadOneofCase.CartActionResult or Envelope.PayloadOneofCase.PardonState
            or Envelope.PayloadOneofCase.BombExploded or Envelope.PayloadOneofCase.PardonResult
            or Envelope.PayloadOneofCase.BanditNotice or Envelope.PayloadOneofCase.ChallengeProgress
            or Envelope.PayloadOneofCase.ArrowFired or Envelope.PayloadOneofCase.ArrowEnded
            or Envelope.PayloadOneofCase.InstantHarvest or Envelope.PayloadOneofCase.SprintChargeState
            or Envelope.PayloadOneofCase.KingMoodEffects;
        /// <summary>
        /// A payload case in neither list, including an empty envelope's None case, is not Advance
        /// traffic.
        /// </summary>
        public static bool IsAdvance(Envelope.PayloadOneofCase payload) => IsRequest(payload) || IsFromAuthority(payload);
    }
}
