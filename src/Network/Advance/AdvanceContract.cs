/*
 * Validates network state snapshots and events for the advance mode. Each public Check method
 * takes one protocol message and returns null when every rule holds, or else a short message for
 * the first broken rule. Checks run in a fixed order and stop at the first failure, so a message
 * with several faults reports only the earliest one tested. Private helpers hold the repeated
 * rules: Moment for times, HpInRange for hit points, UniqueNonZero and StrictlyAscending for id
 * lists, and CheckBanditRole for role stats. Per-kind lengths, rates and stage limits come from
 * AdvanceRules and TeamUpgradeAuthority, and the class keeps no state.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    // 전진 공용 상태·사건의 기계적 확인
    public static class AdvanceContract
    {
        /// <summary>
        /// Checks a bandit's theft and attack timing. It is called only as the last step of
        /// CheckBandit, after the bandit has passed every other check. A non-zero theft time is
        /// allowed only while the bandit is stealing with empty hands, so a Steal bandit holding
        /// item 7 with TheftCompleteAt 3.0 fails.
        /// </summary>
        private static string CheckBanditMotion(BanditState bandit)
        {
            if (!Moment(bandit.TheftCompleteAt)) return "절도 시각은 0 이상의 유한값이다";
            if (bandit.TheftCompleteAt > 0
                && (bandit.Behavior != BanditBehavior.Steal || (bandit.Stolen?.InstanceId ?? 0UL) != 0UL))
                return "절도 준비 시각은 빈손 절도 상태에만 있다";
            // A pending attack is rejected if it has already struck, has no target, comes from a
            // bandit at zero hp, or the bandit is in any behavior other than Chase or Blocked.
            var attackHeldBack = bandit.AttackPending
                && (bandit.AttackStruck || bandit.TargetClientId == 0UL || bandit.Hp <= 0
                    || (bandit.Behavior != BanditBehavior.Chase && bandit.Behavior != BanditBehavior.Blocked));
            if (attackHeldBack) return "준비 중 공격에는 생존한 교전 도적과 대상이 필요하다";
            // Any pending or landed attack needs a non-zero sequence, and any non-zero sequence
            // needs a positive NextAttackAt. For example, AttackSequence 2 with NextAttackAt 0
            // fails here.
            if (((bandit.AttackPending || bandit.AttackStruck) && bandit.AttackSequence == 0)
                || (bandit.AttackSequence > 0 && bandit.NextAttackAt <= 0)) return "공격 동작에는 순번과 시작 시각이 필요하다";
            return null;
        }

        /// <summary>
        /// Validates a bandit notice event. The ids, the time and the kind must be set, the two
        /// king approach kinds are refused, and the stolen holding must have an id, a positive
        /// amount and a category of 0, 2 or 3.
        /// </summary>
        public static string CheckBanditNotice(BanditNotice notice)
        {
            if (notice == null) return "값이 없다";
            if (notice.EventId == 0 || notice.InstanceId == 0) return "사건·개체 번호는 0 이 아니다";
            if (!Moment(notice.At)) return "시각은 0 이상의 유한값이다";
            // Enum.IsDefined is needed because a protobuf enum field can hold a raw integer that
            // names no member.
            if (!Enum.IsDefined(typeof(BanditNoticeKind), notice.Kind) || notice.Kind == BanditNoticeKind.Unspecified)
                return "kind 가 비었다";
            if (notice.Kind is BanditNoticeKind.KingApproachStarted or BanditNoticeKind.KingApproachEnded)
                return "기존 도적 왕 접근 효과는 폐기됐다";
            if (notice.Holding == null || notice.Holding.InstanceId == 0 || notice.Holding.Amount <= 0 ||
                (notice.Holding.Category != 0 && notice.Holding.Category != 2 && notice.Holding.Category != 3))
                return "도난품의 번호·품목·수량이 잘못됐다";
            return null;
        }

        /// <summary>
        /// Validates one player's combat record: hp through HpInRange, every timer through Moment,
        /// and the pursuer id list through UniqueNonZero. Because Moment accepts 0, unset timers
        /// pass.
        /// </summary>
        public static string CheckPlayerCombat(PlayerCombat player)
        {
            if (player == null) return "값이 없다";
            if (player.ClientId == 0) return "client_id 가 0 이다";
            var hp = HpInRange(player.Hp, player.MaxHp);
            if (hp != null) return hp;
            if (!Moment(player.NextAttackAt) || !Moment(player.ProtectedUntil)
                || !Moment(player.LastCombatEndAt) || !Moment(player.LastDamagedAt) || !Moment(player.BowDrawnAt))
                return "시각은 0 이상의 유한값이다";
            if (!UniqueNonZero(player.Pursuers)) return "pursuers 에 0 이나 중복이 있다";
            return null;
        }

        /// <summary>
        /// Validates a live bandit snapshot in a set order: identity, behavior, hp, role stats,
        /// defeated hp, position, attack time, spawn origin, stolen item, and last the motion rules
        /// in CheckBanditMotion.
        /// </summary>
        public static string CheckBandit(BanditState bandit)
        {
            if (bandit == null) return "값이 없다";
            if (bandit.InstanceId == 0) return "instance_id 가 0 이다";
            if (!Enum.IsDefined(typeof(BanditBehavior), bandit.Behavior) || bandit.Behavior == BanditBehavior.Unspecified)
                return "behavior 가 비었다";
            var hp = HpInRange(bandit.Hp, bandit.MaxHp);
            if (hp != null) return hp;
            // HpInRange has already required MaxHp > 0 here, so for a live bandit only the speed
            // part of CheckBanditRole can still fail on zero.
            var role = CheckBanditRole(bandit.Role, bandit.MaxHp, bandit.MoveSpeed);
            if (role != null) return role;
            // Only one direction is enforced: a Defeated bandit must have hp 0, but a bandit at hp
            // 0 may still have another behavior here.
            if (bandit.Behavior == BanditBehavior.Defeated && bandit.Hp != 0) return "처치된 도적의 hp 는 0 이다";
            if (!float.IsFinite(bandit.X) || !float.IsFinite(bandit.Z) || !float.IsFinite(bandit.Yaw))
                return "좌표·방향은 유한값이다";
            if (!Moment(bandit.NextAttackAt)) return "시각은 0 이상의 유한값이다";
            if (bandit.SpawnEventId == 0) return "spawn_event_id 가 0 이다";
            // A null Stolen counts as empty, with id 0 and amount 0. The id and amount must be
            // zero together or non-zero together, so id 5 with amount 0 fails, and so does id 0
            // with amount 2. A negative amount always fails.
            var stolenId = bandit.Stolen?.InstanceId ?? 0UL;
            var count = bandit.Stolen?.Amount ?? 0;
            if ((stolenId == 0UL) != (count == 0) || count < 0) return "도난품은 비었으면 수량 0, 있으면 수량이 양수다";
            return CheckBanditMotion(bandit);
        }

        /// <summary>
        /// Shared by live bandits and spawn slots. Role Legacy (zero) may carry 0 for max hp and speed.
        /// Every other role needs both to be strictly positive.
        /// </summary>
        private static string CheckBanditRole(BanditRole role, float maxHp, float moveSpeed)
        {
            if (!Enum.IsDefined(typeof(BanditRole), role)) return "role 가 올바르지 않다";
            // NaN is caught by float.IsFinite first, because the < 0 and == 0 comparisons are all
            // false for NaN and would let it through.
            if (!float.IsFinite(maxHp) || !float.IsFinite(moveSpeed) || maxHp < 0 || moveSpeed < 0
                || (role != BanditRole.Legacy && (maxHp == 0 || moveSpeed == 0)))
                return "역할 수치는 양수의 유한값이다";
            return null;
        }

        /// <summary>
        /// Validates a bandit spawn event and its one to four slots. It checks slot orders and
        /// unique slot ids, then each slot's position, quadrant, warning time, role and cancel
        /// reason, and whether each slot status fits the event status. The loop counts pending and
        /// spawned slots, so an event whose slots are all cancelled must itself be Cancelled.
        /// </summary>
        public static string CheckSpawn(BanditSpawn spawn)
        {
            if (spawn == null) return "값이 없다";
            if (spawn.EventId == 0) return "event_id 가 0 이다";
            if (!Enum.IsDefined(typeof(SpawnStatus), spawn.Status) || spawn.Status == SpawnStatus.Unspecified)
                return "status 가 비었다";
            var count = spawn.Slots.Count;
            if (count < 1 || count > 4) return "슬롯은 1~4개다";

            // order 는 1..count 의 중복 없는 집합이어야 한다
            var orders = new List<uint>(count);
            foreach (var slot in spawn.Slots) orders.Add(slot.Order);
            // The orders are sorted in a separate list, so spawn.Slots is left untouched. After
            // sorting, index i must hold i+1. Orders 2, 3, 1 sort to 1, 2, 3 and pass, while 1, 1,
            // 3 fails at index 1 because the duplicate pushes a value out of place.
            orders.Sort();
            for (var index = 0; index < count; index++)
                if (orders[index] != index + 1) return "order 는 1..n 을 한 번씩 쓴다";
            var ids = new List<ulong>(count);
            foreach (var slot in spawn.Slots) ids.Add(slot.InstanceId);
            if (!UniqueNonZero(ids)) return "슬롯 instance_id 에 0 이나 중복이 있다";

            var spawned = 0;
            var pending = 0;
            foreach (var slot in spawn.Slots)
            {
                if (!float.IsFinite(slot.X) || !float.IsFinite(slot.Z)) return "좌표·방향은 유한값이다";
                if (slot.Quadrant < 0 || slot.Quadrant > 3) return "quadrant 는 0..3 이다";
                // Unlike Moment, this check rejects zero, so every slot needs a real warning end
                // time.
                if (!double.IsFinite(slot.WarnUntil) || slot.WarnUntil <= 0) return "warn_until 은 0 보다 큰 시각이다";
                var roleId = CheckBanditRole(slot.Role, slot.MaxHp, slot.MoveSpeed);
                if (roleId != null) return roleId;
                // Status and reason must agree both ways: a Cancelled slot needs a reason other
                // than Unspecified, and any other slot must leave the reason Unspecified.
                if ((slot.Status == SpawnSlotStatus.Cancelled) != (slot.CancelReason != SpawnCancelReason.Unspecified))
                    return "cancel_reason 은 취소된 슬롯에만 있다";
                // Warning allows Pending and Cancelled slots, Resolved allows Spawned and
                // Cancelled, and Cancelled allows only Cancelled. The default case is reached only
                // by statuses that passed the check before the loop but are none of these three.
                switch (spawn.Status)
                {
                    case SpawnStatus.Warning:
                        if (slot.Status == SpawnSlotStatus.Pending) pending++;
                        else if (slot.Status != SpawnSlotStatus.Cancelled) return "사건 상태와 슬롯 상태가 맞지 않는다";
                        break;
                    case SpawnStatus.Resolved:
                        if (slot.Status == SpawnSlotStatus.Spawned) spawned++;
                        else if (slot.Status != SpawnSlotStatus.Cancelled) return "사건 상태와 슬롯 상태가 맞지 않는다";
                        break;
                    case SpawnStatus.Cancelled:
                        if (slot.Status != SpawnSlotStatus.Cancelled) return "사건 상태와 슬롯 상태가 맞지 않는다";
                        break;
                    default:
                        return "사건 상태와 슬롯 상태가 맞지 않는다";
                }
            }

            // With slots 1 and 2 cancelled and slot 3 spawned, a Resolved event passes with
            // spawned = 1. If all three were cancelled, the event would have to be Cancelled.
            if (spawn.Status == SpawnStatus.Resolved && spawned == 0) return "생성된 슬롯이 없으면 RESOLVED 가 아니라 CANCELLED 다";
            if (spawn.Status == SpawnStatus.Warning && pending == 0) return "대기 슬롯이 없으면 WARNING 이 아니라 CANCELLED 다";
            return null;
        }

        /// <summary>
        /// Validates a timed effect. It runs the shared id, time and magnitude checks first, then
        /// per-kind rules on target, tier, magnitude and length. Each case returns directly, and
        /// any kind not listed, including Unspecified, falls to default and is rejected.
        /// </summary>
        public static string CheckEffect(TimedEffect effect)
        {
            if (effect == null) return "값이 없다";
            if (effect.EffectId == 0) return "effect_id 가 0 이다";
            // ExpiresAt equal to StartedAt passes, so the shared rule allows a zero-length effect.
            // Some kinds below narrow the length further.
            if (!Moment(effect.StartedAt) || !Moment(effect.ExpiresAt) || effect.ExpiresAt < effect.StartedAt)
                return "expires_at 은 started_at 이상의 시각이다";
            if (!float.IsFinite(effect.Magnitude)) return "magnitude 는 유한값이다";
            switch (effect.Kind)
            {
                case EffectKind.SlotSpeed:
                    if (effect.TargetClientId == 0) return "슬롯 버프는 개인 효과다";
                    // The bounds are inclusive, so rates of exactly 0.25 and 0.50 both pass.
                    if (effect.Magnitude < 0.25f || effect.Magnitude > 0.50f) return "슬롯 버프율은 0.25..0.50 이다";
                    return null;
                case EffectKind.TributeSpeed:
                    if (effect.Tier != 2) return "헌납 버프 등급은 2 다";
                    if (effect.TargetClientId != 0) return "헌납 버프는 팀 효과다";
                    // The rate is compared within a 0.0001 tolerance rather than with ==, so small
                    // float rounding around 0.10 still passes.
                    if (Math.Abs(effect.Magnitude - 0.10f) > 0.0001f) return "헌납 버프율은 0.10 이다";
                    return null;
                case EffectKind.KingApproach:
                    return "기존 도적 왕 접근 효과는 폐기됐다";
                case EffectKind.KingExplosion:
                    // The effect id must equal a non-zero cause id, so each explosion event can
                    // give rise to only one such effect id.
                    if (effect.CauseId == 0 || effect.EffectId != effect.CauseId)
                        return "왕 폭발 효과의 번호·원인은 같은 고유 폭발 사건 번호다";
                    if (effect.TargetClientId != 0 || effect.Subject != null || effect.Tier != 0)
                        return "왕 폭발 효과는 왕 전체 효과다";
                    // The length is ExpiresAt minus StartedAt, within 0.001. Started at 20.0 and
                    // expiring at 30.0 passes, while expiring at 30.5 fails.
                    if (Math.Abs(effect.ExpiresAt - effect.StartedAt - 10.0) > 0.001)
                        return "왕 폭발 효과는 10초다";
                    if (!float.IsFinite(effect.Magnitude) || Math.Abs(effect.Magnitude - 50.0) > 0.0001)
                        return "왕 폭발 효과의 총량은 50이다";
                    // The range is written as a negated test so that a NaN Applied also fails,
                    // because both comparisons are false for NaN.
                    if (!(effect.Applied >= 0f && effect.Applied <= effect.Magnitude))
                        return "왕 폭발 누적은 0..50이다";
                    return null;
                case EffectKind.CarriageStop:
                    return effect.TargetClientId == 0 ? null : "행렬 정지는 전체 효과다";
                case EffectKind.Stun:
                case EffectKind.Slow:
                {
                    var stun = effect.Kind == EffectKind.Stun;
                    var subject = effect.Subject;
                    // Stun and Slow share these checks. The target must be given in Subject rather
                    // than TargetClientId, and the cause must be a non-zero combat event id.
                    if (subject == null || subject.Id == 0 || (subject.Kind != CombatantKind.Player
                        && subject.Kind != CombatantKind.Bandit && subject.Kind != CombatantKind.Boss))
                        return "스턴·둔화 대상은 플레이어·도적·보스다";
                    if (effect.TargetClientId != 0) return "스턴·둔화 대상은 subject 에 싣는다";
                    if (effect.CauseId == 0) return "스턴·둔화의 원인은 전투 사건 번호다";
                    var boss = subject.Kind == CombatantKind.Boss;
                    var length = effect.ExpiresAt - effect.StartedAt;
                    // Stun length is judged by AdvanceRules.StunLength from the subject kind and
                    // the measured length. Slow length must match AdvanceRules.SlowSecondsFor
                    // within 0.001. The subject kind only chooses which message is returned.
                    if (stun ? !AdvanceRules.StunLength(subject.Kind, length)
                        : Math.Abs(length - AdvanceRules.SlowSecondsFor(subject.Kind)) > 0.001)
                        return boss ? "보스 스턴은 0.5·5초, 둔화는 2초다"
                             : subject.Kind == CombatantKind.Player ? "플레이어 스턴은 1·3초, 둔화는 2초다"
                             : "스턴은 1초, 둔화는 2초다";
                    // A stun must carry magnitude 0. A slow must carry the rate given by
                    // AdvanceRules.SlowRateFor for the subject kind, within 0.0001.
                    if (Math.Abs(effect.Magnitude - (stun ? 0f : AdvanceRules.SlowRateFor(subject.Kind))) > 0.0001f)
                        return boss ? "보스 둔화율은 0.15, 스턴은 0 이다" : "둔화율은 0.3, 스턴은 0 이다";
                    return null;
                }
                default:
                    return "kind 가 비었다";
            }
        }

        /// <summary>
        /// Validates an instant harvest event. It needs event, client and node ids, at least one
        /// skipped hit, and a run context.
        /// </summary>
        public static string CheckInstantHarvest(InstantHarvest harvest)
        {
            if (harvest == null) return "값이 없다";
            if (harvest.EventId == 0 || harvest.ClientId == 0 || harvest.NodeId == 0)
                return "즉시 채집은 사건 번호·타격한 사람·노드가 있다";
            if (harvest.SkippedHits == 0) return "생략한 타격이 없으면 즉시 채집이 아니다";
            if (harvest.Context == null) return "즉시 채집은 런·시도를 싣는다";
            return null;
        }

        /// <summary>
        /// Requires a context and at most one charge entry per non-zero client. HashSet.Add returns
        /// false on a repeat, which stops the scan at the first duplicate. An empty Charges list
        /// passes.
        /// </summary>
        public static string CheckSprintCharges(SprintChargeState state)
        {
            if (state == null) return "값이 없다";
            if (state.Context == null) return "달리기 충전은 런·시도를 싣는다";
            var seen = new HashSet<ulong>();
            foreach (var entry in state.Charges)
                if (entry.ClientId == 0 || !seen.Add(entry.ClientId)) return "달리기 충전은 사람마다 한 줄이다";
            return null;
        }

        /// <summary>
        /// Each upgrade kind may appear only once. For each stage, Confirmed ≤ Pending ≤
        /// AdvanceRules.MaxStage(kind), so Confirmed 2 with Pending 1 fails.
        /// </summary>
        public static string CheckTeamUpgrades(TeamUpgradesState state)
        {
            if (state == null) return "값이 없다";
            var seen = new HashSet<TeamUpgradeKind>();
            foreach (var stage in state.Stages)
            {
                if (!Enum.IsDefined(typeof(TeamUpgradeKind), stage.Kind) || stage.Kind == TeamUpgradeKind.Unspecified
                    || !seen.Add(stage.Kind)) return "강화 종류가 비었거나 중복이다";
                if (stage.Confirmed > stage.Pending || stage.Pending > AdvanceRules.MaxStage(stage.Kind))
                    return "confirmed ≤ pending ≤ 최대 단계다";
                // Locking is allowed only for kinds where TeamUpgradeAuthority.RequiresUnlock is
                // true, and a locked side must sit at stage 0. ConfirmedLocked true with
                // PendingLocked false, an unlock not yet confirmed, passes. The reverse fails.
                if ((stage.ConfirmedLocked || stage.PendingLocked) && !TeamUpgradeAuthority.RequiresUnlock(stage.Kind))
                    return "검·활만 잠길 수 있다";
                if ((stage.ConfirmedLocked && stage.Confirmed != 0) || (stage.PendingLocked && stage.Pending != 0))
                    return "잠긴 종류는 0단계다";
                if (!stage.ConfirmedLocked && stage.PendingLocked)
                    return "확정 해금을 미확정으로 다시 잠글 수 없다";
            }
            return null;
        }

        /// <summary>
        /// Checks that a trade result's event id, reject reason and cost fit its outcome. Approved
        /// needs an event id and no reason, and Duplicate needs only the first event id. Rejected
        /// needs no event id, a reason and zero cost, and any other outcome fails.
        /// </summary>
        public static string CheckTradeResult(TradeResult result)
        {
            if (result == null) return "값이 없다";
            var hasReason = result.Reason != TradeRejectReason.Unspecified;
            switch (result.Outcome)
            {
                case TradeOutcome.Approved:
                    return result.EventId != 0 && !hasReason ? null : "승인은 사건 번호가 있고 거절 이유가 없다";
                case TradeOutcome.Duplicate:
                    return result.EventId != 0 ? null : "재전송 결과는 처음 사건 번호를 돌려준다";
                case TradeOutcome.Rejected:
                    return result.EventId == 0 && hasReason && result.Cost == 0 ? null
                        : "거절은 사건 번호·비용이 0 이고 이유가 있다";
                default:
                    return "outcome 이 비었다";
            }
        }

        /// <summary>
        /// Re-derives the tribute numbers and compares them. Total must equal MoodBefore + Recovery
        /// within 0.001, MoodAfter must equal Total clamped to 0..100, and Tier must equal
        /// AdvanceRules.TributeTier(Recovery, Total). For MoodBefore 80 and Recovery 35, Total is
        /// 115 and MoodAfter must be 100.
        /// </summary>
        public static string CheckTribute(TributeResolved tribute)
        {
            if (tribute == null) return "값이 없다";
            if (tribute.EventId == 0 || tribute.ClientId == 0) return "event_id·client_id 가 0 이다";
            if (!float.IsFinite(tribute.MoodBefore) || tribute.MoodBefore < 0 || tribute.MoodBefore > 100)
                return "mood_before 는 0..100 이다";
            if (!float.IsFinite(tribute.Recovery) || !float.IsFinite(tribute.Total) || !float.IsFinite(tribute.MoodAfter))
                return "recovery·total·mood_after 는 유한값이다";
            var total = tribute.MoodBefore + tribute.Recovery;
            if (Math.Abs(tribute.Total - total) > 0.001f) return "total 은 mood_before + recovery 다";
            var clamped = tribute.Total < 0f ? 0f : tribute.Total > 100f ? 100f : tribute.Total;
            if (Math.Abs(tribute.MoodAfter - clamped) > 0.001f) return "mood_after 는 total 을 0..100 으로 자른 값이다";
            if (tribute.Tier != AdvanceRules.TributeTier(tribute.Recovery, tribute.Total))
                return "tier 가 recovery·total 의 판정과 다르다";
            // Moment accepts 0 here, so a tribute without a buff can leave BuffExpiresAt unset.
            if (!Moment(tribute.BuffExpiresAt)) return "buff_expires_at 은 0 이거나 시각이다";
            return null;
        }

        /// <summary>
        /// Validates an explosion event: ids, a radius of 1 or 2 cells, a positive time, a finite
        /// position, and sorted, duplicate-free hit lists.
        /// </summary>
        public static string CheckBombExploded(BombExploded exploded)
        {
            if (exploded == null) return "값이 없다";
            if (exploded.EventId == 0) return "event_id 가 0 이다";
            if (exploded.InstanceId == 0) return "instance_id 가 0 이다";
            if (exploded.RadiusCells < 1 || exploded.RadiusCells > 2) return "radius_cells 는 1 또는 2 다";
            if (!Moment(exploded.ExplodedAt) || exploded.ExplodedAt <= 0) return "exploded_at 은 0 보다 큰 시각이다";
            if (!float.IsFinite(exploded.X) || !float.IsFinite(exploded.Z)) return "좌표는 유한값이다";
            // For ids that cannot be negative, strict ascending order means a 0 could only come
            // first, so testing index 0 alone is enough.
            if (!StrictlyAscending(exploded.KilledPlayers) || (exploded.KilledPlayers.Count > 0 && exploded.KilledPlayers[0] == 0))
                return "killed_players 는 0 없이 번호 순·중복 없음이다";
            if (!StrictlyAscending(exploded.HitBandits) || (exploded.HitBandits.Count > 0 && exploded.HitBandits[0] == 0))
                return "hit_bandits 는 0 없이 번호 순·중복 없음이다";
            if (!StrictlyAscending(exploded.DestroyedNodes))
                return "destroyed_nodes 는 번호 순·중복 없음이다";
            // A non-zero BomberInstanceId marks a self-detonation and must equal InstanceId. The
            // bomber then may not appear in its own HitBandits.
            if (exploded.BomberInstanceId != 0 && exploded.BomberInstanceId != exploded.InstanceId)
                return "자폭이면 bomber_instance_id 와 instance_id 가 같다";
            if (exploded.BomberInstanceId != 0 && exploded.HitBandits.Contains(exploded.InstanceId))
                return "자폭병은 자기 폭발의 피해 대상이 아니다";
            return null;
        }

        /// <summary>
        /// Debris needs an id, a finite position and an expiry strictly after its drop time. A
        /// zero-length lifetime fails here, unlike in CheckEffect.
        /// </summary>
        public static string CheckBanditDebris(BanditDebris debris)
        {
            if (debris == null) return "값이 없다";
            if (debris.InstanceId == 0) return "instance_id 가 0 이다";
            if (!float.IsFinite(debris.X) || !float.IsFinite(debris.Z)) return "좌표는 유한값이다";
            if (!Moment(debris.DroppedAt) || !Moment(debris.ExpiresAt) || debris.ExpiresAt <= debris.DroppedAt)
                return "expires_at 은 dropped_at 뒤의 시각이다";
            return null;
        }

        /// <summary>
        /// Validates a boss snapshot. Only Mammoth is accepted as kind, the encounter id must not
        /// be empty, and hp must lie in 0..MaxHp. The later checks tie the phase to hp and the time
        /// fields, and the attack kind to the attack phase.
        /// </summary>
        public static string CheckBoss(BossState boss)
        {
            if (boss == null) return "값이 없다";
            if (boss.InstanceId == 0) return "instance_id 가 0 이다";
            if (boss.Kind != BossKind.Mammoth) return "보스 종류가 비었다";
            if (string.IsNullOrEmpty(boss.EncounterId)) return "조우 이름이 비었다";
            if (boss.Phase == BossPhase.Unspecified) return "단계가 비었다";
            if (!float.IsFinite(boss.MaxHp) || boss.MaxHp <= 0) return "max_hp 는 양수다";
            if (!float.IsFinite(boss.Hp) || boss.Hp < 0 || boss.Hp > boss.MaxHp) return "hp 는 0..max_hp 다";
            var dead = boss.Phase == BossPhase.Dead;
            // Dead and hp 0 must match both ways: a living phase at hp 0 fails, and so does Dead
            // with hp left.
            if (dead != (boss.Hp == 0)) return "사망 단계와 hp 0 은 함께다";
            if (!float.IsFinite(boss.X) || !float.IsFinite(boss.Z) || !float.IsFinite(boss.Yaw)
                || !float.IsFinite(boss.AttackYaw)) return "좌표·방향은 유한값이다";
            if (!Moment(boss.AwakeAt) || !Moment(boss.DiedAt) || !Moment(boss.AttackStartedAt)
                || !Moment(boss.StrikeAt) || !Moment(boss.AttackEndAt) || !Moment(boss.StunImmuneUntil))
                return "시각은 0 이상의 유한값이다";
            if (!dead && boss.DiedAt != 0) return "died_at 은 사망 때만 있다";
            // Attack and AttackPhase must be None together or set together. Charging is valid only
            // for a Charge attack, and ChargeBlocked only during a Charge's Recovery phase.
            var attacking = boss.Attack != BossAttack.None;
            if (attacking != (boss.AttackPhase != BossAttackPhase.None)) return "공격과 공격 단계는 함께다";
            if (boss.AttackPhase == BossAttackPhase.Charging && boss.Attack != BossAttack.Charge)
                return "돌진 중은 돌진에만 있다";
            if (boss.ChargeBlocked
                && (boss.Attack != BossAttack.Charge || boss.AttackPhase != BossAttackPhase.Recovery))
                return "벽 충돌은 돌진 후딜에만 있다";
            // Attacks require the Awake phase and a strike time no earlier than the attack start,
            // and an Asleep boss must have no target client.
            if (attacking && boss.Phase != BossPhase.Awake) return "공격은 행동 중에만 있다";
            if (attacking && boss.StrikeAt < boss.AttackStartedAt) return "타격은 공격 시작 뒤다";
            if (boss.Phase == BossPhase.Asleep && boss.TargetClientId != 0) return "잠든 보스는 대상이 없다";
            return null;
        }

        // 정렬된 목록에서 앞 항목 < 다음 항목이 성립하는지 확인한다 → 0 인 번호는 오름차순이 성립해도 진짜 개체가 아니다
        // 그래서 호출하는 쪽이 0 을 따로 거른다 — 이 함수는 '정렬됨'만 맡고 '유효함'은 남긴다
        private static bool StrictlyAscending<T>(IList<T> values) where T : IComparable<T>
        {
            for (var index = 1; index < values.Count; index++)
                if (values[index - 1].CompareTo(values[index]) >= 0) return false;
            return true;
        }

        /// <summary>
        /// Validates a cart action result against its outcome. It first works out whether the
        /// reason is a reject reason or a cancel reason, whether the reward kind and amount form a
        /// valid shape, and whether nothing was granted. The outcome switch then picks which of
        /// these must hold.
        /// </summary>
        public static string CheckCartActionResult(CartActionResult result)
        {
            if (result == null) return "값이 없다";
            var reason = (int)result.Reason;
            // Both reason tests partly use numeric ranges of CartActionReason, NotInProgress
            // through Unsupported and SelfCancel through StageEnded. Reordering or inserting enum
            // members changes which reasons fall in each range.
            var rejectReason = (reason >= (int)CartActionReason.NotInProgress && reason <= (int)CartActionReason.Unsupported)
                || result.Reason == CartActionReason.NothingToTake || result.Reason == CartActionReason.UsesExhausted
                || result.Reason == CartActionReason.Recharging;
            var cancelReason = reason >= (int)CartActionReason.SelfCancel && reason <= (int)CartActionReason.StageEnded;
            var amount = result.RewardAmount;
            // MoveBuff carries no amount, RoadTiles carries 1 to 3, Acorns at least 1, and Tribute
            // exactly 1 with a non-negative item index. Any other reward kind, including
            // Unspecified, is never a valid shape.
            var rewardShapeValid = result.Reward switch
            {
                SlotRewardKind.MoveBuff => amount == 0,
                SlotRewardKind.RoadTiles => amount >= 1 && amount <= 3,
                SlotRewardKind.Acorns => amount >= 1,
                SlotRewardKind.Tribute => amount == 1 && result.RewardItemIndex >= 0,
                _ => false,
            };
            // nothingGranted also requires Success to be false, so a result that counts as
            // granting nothing can never be a success.
            var nothingGranted = !result.Success && result.Reward == SlotRewardKind.Unspecified && amount == 0;
            if (result.CartKind < 0) return "cart_kind 는 0 이상이다";
            if (!Moment(result.At)) return "at 은 시각이다";
            if (!float.IsFinite(result.MoodCost) || result.MoodCost < 0) return "mood_cost 는 0 이상 유한값이다";
            switch (result.Outcome)
            {
                case CartActionOutcome.Rejected:
                    if (result.EventId != 0) return "거절은 사건 번호가 0 이다";
                    if (!rejectReason) return "거절에는 거절 까닭이 있다";
                    return result.MoodCost == 0f && nothingGranted ? null : "거절은 비용·보상이 없다";
                // A take needs ids, no reason, no cost and Success false. Its reward must be
                // RoadTiles or Tribute in a valid shape, such as RoadTiles with amount 2.
                case CartActionOutcome.Taken:
                    if (result.EventId == 0 || result.ClientId == 0) return "꺼냄은 사건 번호와 꺼낸 사람이 있다";
                    if (result.Reason != CartActionReason.Unspecified || result.MoodCost != 0 || result.Success)
                        return "꺼냄에는 까닭·비용·성공이 없다";
                    return (result.Reward == SlotRewardKind.RoadTiles || result.Reward == SlotRewardKind.Tribute)
                        && rewardShapeValid ? null : "꺼냄은 도로 1~3개 또는 공물 1개다";
                case CartActionOutcome.Started:
                case CartActionOutcome.Cancelled:
                case CartActionOutcome.Completed:
                    if (result.EventId == 0 || result.ClientId == 0) return "시작·취소·완료는 사건 번호와 이용자가 있다";
                    // Started, Cancelled and Completed share one timing rule: StartedAt > 0 and
                    // EndsAt ≥ StartedAt.
                    if (!Moment(result.StartedAt) || result.StartedAt <= 0
                        || !Moment(result.EndsAt) || result.EndsAt < result.StartedAt)
                        return "started_at > 0, ends_at ≥ started_at 이다";
                    if (result.Outcome == CartActionOutcome.Started)
                    {
                        if (result.Reason != CartActionReason.Unspecified) return "시작에는 까닭이 없다";
                        return nothingGranted ? null : "시작·취소에는 보상을 싣지 않는다";
                    }
                    if (result.Outcome == CartActionOutcome.Completed && result.Reason != CartActionReason.Unspecified)
                        return "완료에는 까닭이 없다";
                    if (result.Outcome == CartActionOutcome.Cancelled && !cancelReason)
                        return "취소에는 취소 까닭이 있다";
                    // Started has already returned above, so only Cancelled and Completed reach
                    // this line, and both must carry zero mood cost.
                    if (result.MoodCost != 0f) return "비용은 시작 사건에만 싣는다";
                    if (result.Outcome == CartActionOutcome.Cancelled)
                        return nothingGranted ? null : "시작·취소에는 보상을 싣지 않는다";
                    // A successful completion must carry a valid reward shape, and a failed one
                    // must carry nothing.
                    if (result.Success)
                        return rewardShapeValid ? null : "성공한 완료에는 맞는 보상이 있다";
                    return nothingGranted ? null : "실패한 완료에는 보상이 없다";
                default:
                    return "outcome 이 비었다";
            }
        }

        /// <summary>
        /// Validates a bomb snapshot. The lit and unlit test feeds the flight check below, which
        /// allows flight only for a lit bomb on the ground.
        /// </summary>
        public static string CheckBomb(BombState bomb)
        {
            if (bomb == null) return "값이 없다";
            if (bomb.InstanceId == 0) return "instance_id 가 0 이다";
            if (bomb.RadiusCells < 1 || bomb.RadiusCells > 2) return "radius_cells 는 1 또는 2 다";

            // 점화 전이면 두 시각이 0 이고, 점화 뒤면 explode_at ≥ lit_at 이다
            var unlit = bomb.LitAt == 0 && bomb.ExplodeAt == 0;
            var lit = Moment(bomb.LitAt) && Moment(bomb.ExplodeAt) && bomb.LitAt > 0 && bomb.ExplodeAt >= bomb.LitAt;
            if (!unlit && !lit) return "점화 전이면 두 시각이 0, 점화 뒤면 explode_at ≥ lit_at 이다";

            if (!float.IsFinite(bomb.X) || !float.IsFinite(bomb.Y) || !float.IsFinite(bomb.Z)) return "좌표는 유한값이다";

            if (bomb.Flight != null)
            {
                // Flight needs a ground holder, a lit bomb, a non-zero owner and a revision in
                // 1..16. Its times must run LitAt ≤ ThrownAt ≤ StartedAt < ExplodeAt, so with lit
                // 5.0 and explode 8.0, a flight started at 8.0 fails.
                if (bomb.HolderKind != HolderKind.Ground || !lit || bomb.Flight.Owner == 0
                    || bomb.Flight.Revision < 1 || bomb.Flight.Revision > 16)
                    return "폭탄 비행은 점화된 바닥 개체와 소유자·유효한 차수가 필요하다";
                if (!float.IsFinite(bomb.Flight.X) || !float.IsFinite(bomb.Flight.Y) || !float.IsFinite(bomb.Flight.Z)
                    || !float.IsFinite(bomb.Flight.Vx) || !float.IsFinite(bomb.Flight.Vy) || !float.IsFinite(bomb.Flight.Vz))
                    return "폭탄 비행 좌표·속도는 유한값이다";
                if (!Moment(bomb.Flight.ThrownAt) || !Moment(bomb.Flight.StartedAt)
                    || bomb.Flight.ThrownAt < bomb.LitAt || bomb.Flight.StartedAt < bomb.Flight.ThrownAt
                    || bomb.Flight.StartedAt >= bomb.ExplodeAt)
                    return "폭탄 비행 시각은 점화 이후이며 원래 폭발 시각보다 앞선다";
            }
            return null;
        }

        /// <summary>
        /// A time is valid when it is finite and at least 0. Zero passes, so callers that need a
        /// real time add their own &gt; 0 test, as CheckBombExploded and CheckCartActionResult do.
        /// </summary>
        private static bool Moment(double value) => double.IsFinite(value) && value >= 0;

        // hp·max_hp 의 공통 확인 — 도적·플레이어가 같은 규칙을 쓴다
        private static string HpInRange(float hp, float maxHp)
        {
            // MaxHp is checked first so that hp has a positive, finite upper bound. Both hp 0 and
            // hp equal to MaxHp pass.
            if (!float.IsFinite(maxHp) || maxHp <= 0) return "max_hp 는 0 보다 큰 유한값이다";
            if (!float.IsFinite(hp) || hp < 0 || hp > maxHp) return "hp 는 0..max_hp 다";
            return null;
        }

        /// <summary>
        /// Returns false at the first 0 or repeated id, and an empty sequence passes.
        /// </summary>
        private static bool UniqueNonZero(IEnumerable<ulong> ids)
        {
            var seen = new HashSet<ulong>();
            foreach (var id in ids)
                if (id == 0 || !seen.Add(id)) return false;
            return true;
        }
    }
}
