/*
 * Keeps the authority's movement and combat effects current and serves read-only views over their
 * published snapshots. An auto-installed, persistent component ticks expiry every frame, clears
 * the stun and slow of executed players, and drops a leaving player's entries. `MovementBuffs` is
 * the authoritative store for per-player slot speed, one shared tribute speed, and per-subject
 * stun, slow and stun immunity. Each grant is accepted at most once per (effect kind, cause), and
 * every change raises `Version`. `Snapshot` copies the store into an `EffectsState`, which
 * `StunView`, `CombatEffectView` and `MovementBuffView` filter by time without keeping any state
 * of their own.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using CallaDex.Network.Proto;
using CallaDex.Player;

namespace CallaDex.Network.Advance
{
    /// <summary>
    /// 권위 쪽 이동 버프를 매 프레임 만료시키고, 처형된 플레이어의 전투 효과를 지우며,
    /// 떠난 플레이어의 버프를 잊는다.
    /// </summary>
    public sealed class MovementBuffService : MonoBehaviour
    {
        /// <summary>
        /// Runs once after the first scene loads, and `DontDestroyOnLoad` keeps the holder and its
        /// per-frame work alive across scene changes.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            var holder = new GameObject(nameof(MovementBuffService));
            DontDestroyOnLoad(holder);
            holder.AddComponent<MovementBuffService>();
        }

        /// <summary>
        /// Subscribing and unsubscribing with enable and disable means a disabled or destroyed
        /// component stops getting leave events.
        /// </summary>
        private void OnEnable()
        {
            RunLeaveCleanup.PlayerLeft += OnPlayerLeft;
        }

        private void OnDisable()
        {
            RunLeaveCleanup.PlayerLeft -= OnPlayerLeft;
        }

        private static void OnPlayerLeft(ulong player, int seat)
        {
            // On a peer with no authority this does nothing, because `Authority` is null there.
            AdvanceLink.Current.Authority?.ForgetMovementBuffs(player);
        }

        private void Update()
        {
            var link = AdvanceLink.Current;
            var authority = link.Authority;
            // Only the authority holds effect state to tick, so other peers skip the whole frame.
            if (authority == null)
            {
                return;
            }

            // Expiry runs first, so effects that time out this frame are removed before execution
            // cleanup touches the same store.
            authority.TickMovementBuffs();
            foreach (var (playerId, player) in Combat.SceneCombatWorld.Players(link))
            {
                if (player == null)
                {
                    continue;
                }

                var execution = player.GetComponent<PlayerExecutionState>();
                // This repeats every frame for as long as the player stays executed, so a stun or
                // slow granted meanwhile is gone by the next frame.
                if (execution is not null && execution.IsExecuted)
                {
                    authority.ClearCombatEffects(CombatantKind.Player, playerId);
                }
            }
        }
    }

    /// <summary>서버가 소유하는 추가 이동 버프의 정본 상태다.</summary>
    public sealed class MovementBuffs
    {
        /// <summary>
        /// Length of one slot speed buff, counted from each grant.
        /// </summary>
        public const double SlotSeconds = 180d;

        /// <summary>
        /// Sorted keys give a fixed enumeration order, so `Snapshot` lists effects in the same
        /// order on every call.
        /// </summary>
        private readonly System.Collections.Generic.SortedDictionary<ulong, TimedEffect> slots = new();
        /// <summary>
        /// Scratch list reused by `Expire`: keys are collected first and removed afterwards,
        /// because a dictionary can't be changed while it is being enumerated.
        /// </summary>
        private readonly List<ulong> expiredSlots = new();
        /// <summary>
        /// Each (kind, cause) pair is accepted only once. A repeated cause is rejected, and entries
        /// are cleared only by `Reset`, so this set grows for the whole run.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<(EffectKind Kind, ulong Cause)> causes = new();
        private readonly System.Collections.Generic.SortedDictionary<(int Kind, ulong Id), TimedEffect> stuns = new();
        private readonly List<(int Kind, ulong Id)> expiredStuns = new();
        private readonly System.Collections.Generic.SortedDictionary<(int Kind, ulong Id), TimedEffect> slows = new();
        private readonly List<(int Kind, ulong Id)> expiredSlows = new();
        /// <summary>
        /// Immunity end times are kept after the stun itself is removed, and only `Reset` clears
        /// them.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<(int Kind, ulong Id), double> stunImmuneUntil = new();
        /// <summary>
        /// The single tribute effect is shared by all players rather than keyed per player.
        /// </summary>
        private TimedEffect tribute;

        public uint Version { get; private set; }

        public TimedEffect GrantStun(ulong cause, CombatantRef subject, ulong effectId,
            double now)
        {
            // Validation comes before the immunity and cause checks, so malformed input never
            // takes up a cause.
            if (cause == 0 || subject == null || subject.Id == 0 || effectId == 0
                || !Moment(now) || !CombatSubject(subject.Kind))
            {
                return null;
            }

            var key = ((int)subject.Kind, subject.Id);
            // Example: a 2-second stun with 3 seconds of immunity, granted at 10, ends at 12 and
            // blocks new stuns until 15; a grant at 14 is refused and one at 15 succeeds. A
            // refused grant does not record its cause, so the same cause can be tried again later.
            if (stunImmuneUntil.TryGetValue(key, out var immuneUntil)
                && now < immuneUntil)
            {
                return null;
            }

            if (!causes.Add((EffectKind.Stun, cause)))
            {
                return null;
            }

            var stun = new TimedEffect
            {
                EffectId = effectId,
                Kind = EffectKind.Stun,
                CauseId = cause,
                StartedAt = now,
                ExpiresAt = now + AdvanceRules.StunSecondsFor(subject.Kind),
                Subject = subject.Clone()
            };
            // A new stun overwrites any stun the subject already has instead of stacking.
            stuns[key] = stun;
            var immunity = AdvanceRules.StunImmunitySecondsFor(subject.Kind);
            if (immunity > 0d)
            {
                stunImmuneUntil[key] = stun.ExpiresAt + immunity;
            }
            ++Version;
            // Callers get a copy, so changing it can't alter the stored effect.
            return stun.Clone();
        }

        /// <summary>돌진 부딪힘 기절 — 해당 대상의 종류별 값을 쓴다. 부여하는 스킬
        /// (돌진) 기절 값이 양수인 종류만 건다.</summary>
        public TimedEffect GrantChargeStun(ulong cause, CombatantRef subject,
            ulong effectId, double now)
        {
            // Unlike `GrantStun`, this neither limits the subject kind nor checks existing
            // immunity, but it still sets fresh immunity after the stun.
            if (cause == 0 || subject == null || subject.Id == 0 || effectId == 0
                || !Moment(now))
            {
                return null;
            }

            var seconds = AdvanceRules.ChargeStunSecondsFor(subject.Kind);
            // `!(seconds > 0d)` also rejects NaN, so a kind with no positive charge stun value is
            // never stunned and its cause is not taken.
            if (!(seconds > 0d) || !causes.Add((EffectKind.Stun, cause)))
            {
                return null;
            }

            var key = ((int)subject.Kind, subject.Id);
            var stun = new TimedEffect
            {
                EffectId = effectId,
                Kind = EffectKind.Stun,
                CauseId = cause,
                StartedAt = now,
                ExpiresAt = now + seconds,
                Subject = subject.Clone()
            };
            stuns[key] = stun;
            var immunity = AdvanceRules.StunImmunitySecondsFor(subject.Kind);
            if (immunity > 0d)
            {
                stunImmuneUntil[key] = stun.ExpiresAt + immunity;
            }
            ++Version;
            return stun.Clone();
        }

        public bool Stunned(CombatantKind kind, ulong id, double at)
        {
            // The window is half-open, [StartedAt, ExpiresAt), which matches the inclusive `<=`
            // removal in `Expire`.
            return stuns.TryGetValue(((int)kind, id), out var stun)
                   && stun.StartedAt <= at && at < stun.ExpiresAt;
        }

        public double StunImmuneUntil(CombatantKind kind, ulong id)
        {
            // Returns 0 when the subject has never been stunned with immunity, or after `Reset`.
            return stunImmuneUntil.TryGetValue(((int)kind, id), out var until) ? until : 0d;
        }

        public bool HasStun(CombatantKind kind, ulong id)
        {
            // True for any stored stun, including one that has run out but that `Expire` has not
            // removed yet.
            return stuns.ContainsKey(((int)kind, id));
        }

        public TimedEffect GrantSlow(ulong cause, CombatantRef subject, ulong effectId,
            double now, out ulong replaced)
        {
            replaced = 0;
            // Slows have no immunity. A new slow replaces the current one, and `replaced` reports
            // the old effect id, or 0 when there was none.
            if (cause == 0 || subject == null || subject.Id == 0 || effectId == 0
                || !Moment(now) || !CombatSubject(subject.Kind)
                || !causes.Add((EffectKind.Slow, cause)))
            {
                return null;
            }

            var slow = new TimedEffect
            {
                EffectId = effectId,
                Kind = EffectKind.Slow,
                CauseId = cause,
                StartedAt = now,
                ExpiresAt = now + AdvanceRules.SlowSecondsFor(subject.Kind),
                Magnitude = AdvanceRules.SlowRateFor(subject.Kind),
                Subject = subject.Clone()
            };
            var key = ((int)subject.Kind, subject.Id);
            if (slows.TryGetValue(key, out var previous))
            {
                replaced = previous.EffectId;
            }
            slows[key] = slow;
            ++Version;
            return slow.Clone();
        }

        public float SlowRate(CombatantKind kind, ulong id, double at)
        {
            // Returns the stored `Magnitude` while the slow is inside its window; otherwise 0.
            return slows.TryGetValue(((int)kind, id), out var slow)
                   && slow.StartedAt <= at && at < slow.ExpiresAt
                ? slow.Magnitude
                : 0f;
        }

        public bool ClearCombatEffects(CombatantKind kind, ulong id)
        {
            var removed = stuns.Remove(((int)kind, id));
            // The `Remove` call is written first so that `||` can't skip it when the stun was
            // already removed.
            removed = slows.Remove(((int)kind, id)) || removed;
            if (!removed)
            {
                return false;
            }
            ++Version;
            return true;
        }

        // ─── 슬롯 속도 — 플레이어별, 증폭 단조 ───

        public TimedEffect GrantSlot(ulong cause, ulong player, ulong effectId,
            double now)
        {
            // Rejected grants leave `replaced`-free state untouched; only a new cause passes the
            // `causes.Add` check.
            if (cause == 0 || player == 0 || effectId == 0 || !Moment(now)
                || !causes.Add((EffectKind.SlotSpeed, cause)))
            {
                return null;
            }

            // The tier grows only while the previous buff is still running. Example: grants at 0,
            // 100 and 200 give tiers 1, 2 and 3 with magnitudes 0.25, 0.30 and 0.35, and tier 6
            // (0.50) is the cap. A grant at or after expiry starts over at tier 1, even if
            // `Expire` hasn't removed the old entry yet.
            var tier = 1u;
            if (slots.TryGetValue(player, out var existing) && existing.ExpiresAt > now)
            {
                tier = Math.Min(6u, existing.Tier + 1u);
            }

            var buff = new TimedEffect
            {
                EffectId = effectId,
                Kind = EffectKind.SlotSpeed,
                CauseId = cause,
                TargetClientId = player,
                StartedAt = now,
                ExpiresAt = now + SlotSeconds,
                Tier = tier,
                Magnitude = 0.25f + 0.05f * (tier - 1)
            };
            slots[player] = buff;
            ++Version;
            return buff.Clone();
        }

        // ─── 공납 속도 — 원장이 정본, 이 클래스는 전파·재합류 복원을 맡는다 ───

        public TimedEffect GrantTribute(ulong cause, TributeBuffTier tier, ulong effectId,
            double now, double overflow)
        {
            // Only the `Ten` tier with a positive, finite overflow is accepted.
            if (cause == 0 || effectId == 0 || !Moment(now) || tier != TributeBuffTier.Ten
                || !double.IsFinite(overflow) || overflow <= 0d
                || !causes.Add((EffectKind.TributeSpeed, cause)))
            {
                return null;
            }

            tribute = new TimedEffect
            {
                EffectId = effectId,
                Kind = EffectKind.TributeSpeed,
                CauseId = cause,
                StartedAt = now,
                ExpiresAt = Math.Max(tribute?.ExpiresAt ?? now, now + overflow),
                Tier = (uint)tier,
                Magnitude = 0.10f
            };
            ++Version;
            return tribute.Clone();
        }

        public bool Expire(double now)
        {
            // A non-finite or negative time changes nothing and returns false.
            if (!Moment(now))
            {
                return false;
            }

            expiredSlots.Clear();
            foreach (var (player, slot) in slots)
            {
                // The `<=` bound removes an effect at the exact moment the readers stop treating
                // it as active.
                if (slot.ExpiresAt <= now)
                {
                    expiredSlots.Add(player);
                }
            }
            foreach (var player in expiredSlots)
            {
                slots.Remove(player);
            }

            expiredStuns.Clear();
            foreach (var (key, stun) in stuns)
            {
                if (stun.ExpiresAt <= now)
                {
                    expiredStuns.Add(key);
                }
            }
            foreach (var key in expiredStuns)
            {
                stuns.Remove(key);
            }

            expiredSlows.Clear();
            foreach (var (key, slow) in slows)
            {
                if (slow.ExpiresAt <= now)
                {
                    expiredSlows.Add(key);
                }
            }
            foreach (var key in expiredSlows)
            {
                slows.Remove(key);
            }

            // `Version` goes up at most once per call, however many effects ran out. Stun immunity
            // and recorded causes are left alone here.
            var removed = expiredSlots.Count > 0
                          || expiredStuns.Count > 0
                          || expiredSlows.Count > 0;
            if (tribute != null && tribute.ExpiresAt <= now)
            {
                tribute = null;
                removed = true;
            }
            if (removed)
            {
                ++Version;
            }
            return removed;
        }

        public bool ForgetPlayer(ulong player)
        {
            // Removes the slot keyed by the player id, plus the stun and slow entries keyed by
            // kind value 1 and that id. Immunity and recorded causes stay in place.
            var removed = slots.Remove(player);
            removed = stuns.Remove((1, player)) || removed;
            removed = slows.Remove((1, player)) || removed;
            if (!removed)
            {
                return false;
            }
            ++Version;
            return true;
        }

        public bool ClearTribute()
        {
            // Returns false and leaves `Version` unchanged when no tribute is active.
            if (tribute == null)
            {
                return false;
            }
            tribute = null;
            ++Version;
            return true;
        }

        public void Reset()
        {
            // Clearing `causes` lets previously seen causes be granted again. `Version` goes up
            // even when everything was already empty.
            slots.Clear();
            tribute = null;
            stuns.Clear();
            slows.Clear();
            stunImmuneUntil.Clear();
            causes.Clear();
            ++Version;
        }

        public EffectsState Snapshot(AdvanceContext context)
        {
            // Every effect is copied, so the snapshot is independent of later changes. The order
            // is slots by player, then tribute, then stuns and slows by key. Entries past their
            // expiry that `Expire` has not removed yet are still included, and the readers below
            // filter them out by time.
            var state = new EffectsState { Version = Version, Context = context?.Clone() };
            foreach (var slot in slots.Values)
            {
                state.Effects.Add(slot.Clone());
            }
            if (tribute != null)
            {
                state.Effects.Add(tribute.Clone());
            }
            foreach (var stun in stuns.Values)
            {
                state.Effects.Add(stun.Clone());
            }
            foreach (var slow in slows.Values)
            {
                state.Effects.Add(slow.Clone());
            }
            return state;
        }

        /// <summary>
        /// Rejects NaN, infinities and negative times.
        /// </summary>
        private static bool Moment(double at) => double.IsFinite(at) && at >= 0d;

        private static bool CombatSubject(CombatantKind kind) =>
            kind is CombatantKind.Player or CombatantKind.Bandit or CombatantKind.Boss;
    }

    /// <summary>현재 상태를 붙잡은 값을 쥐지 않고 읽는 순수 읽기 모델.</summary>
    public static class StunView
    {
        public static bool Active(EffectsState state, CombatantKind kind, ulong id, double now)
        {
            // A null state, a zero id or a non-finite time counts as not stunned.
            if (state == null || id == 0 || !double.IsFinite(now))
            {
                return false;
            }

            foreach (var effect in state.Effects)
            {
                if (effect.Kind == EffectKind.Stun
                    && effect.Subject != null
                    && effect.Subject.Kind == kind
                    && effect.Subject.Id == id
                    && effect.StartedAt <= now && now < effect.ExpiresAt)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>주체(플레이어·적·보스) 한 개에 걸린 전투 효과의 남은 시간.</summary>
    public readonly struct CombatEffectView
    {
        public readonly double StunRemaining;
        public readonly float SlowRate;
        public readonly double SlowRemaining;

        public bool Stunned => StunRemaining > 0d;
        public bool Slowed => SlowRate > 0f && SlowRemaining > 0d;

        private CombatEffectView(double stun, float slowRate, double slow)
        {
            StunRemaining = stun;
            SlowRate = slowRate;
            SlowRemaining = slow;
        }

        public static CombatEffectView Read(EffectsState state, CombatantKind kind,
            ulong id, double now)
        {
            // Invalid input returns `default`, which has every remaining time and rate at 0.
            if (state == null || id == 0 || !double.IsFinite(now))
            {
                return default;
            }

            var stun = 0d;
            var slowRemaining = 0d;
            var slowRate = 0f;
            foreach (var effect in state.Effects)
            {
                // Only effects on this exact subject that are active at `now` (half-open window)
                // count. If several stuns or slows match, the last one in snapshot order wins.
                if (effect.Subject == null || effect.Subject.Kind != kind
                    || effect.Subject.Id != id
                    || effect.StartedAt > now || effect.ExpiresAt <= now)
                {
                    continue;
                }
                if (effect.Kind == EffectKind.Stun)
                {
                    stun = effect.ExpiresAt - now;
                }
                else if (effect.Kind == EffectKind.Slow)
                {
                    slowRate = effect.Magnitude;
                    slowRemaining = effect.ExpiresAt - now;
                }
            }
            return new CombatEffectView(stun, slowRate, slowRemaining);
        }
    }

    /// <summary>한 플레이어에게 걸린 이동 속도 효과를 읽은 값.</summary>
    public readonly struct MovementBuffView
    {
        public readonly float SlotRate;
        public readonly float TributeRate;
        public readonly float SlowRate;
        public readonly double SlotRemaining;
        public readonly double TributeRemaining;
        /// <summary>
        /// Speed-ups add together and the slow scales the sum. Example: slot 0.25, tribute 0.10 and
        /// slow 0.3 give (1 + 0.25 + 0.10) × 0.7 = 0.945.
        /// </summary>
        public float Multiplier => (1f + SlotRate + TributeRate) * (1f - SlowRate);

        private MovementBuffView(float slot, float tribute, float slow, double slotTime,
            double tributeTime)
        {
            SlotRate = slot;
            TributeRate = tribute;
            SlowRate = slow;
            SlotRemaining = slotTime;
            TributeRemaining = tributeTime;
        }

        public static MovementBuffView Read(EffectsState state, ulong player, double now)
        {
            // Invalid input returns `default`, whose rates are all 0, so `Multiplier` is 1.
            if (state == null || player == 0 || !double.IsFinite(now))
            {
                return default;
            }

            var slot = 0f;
            var tribute = 0f;
            var slow = 0f;
            var slotTime = 0d;
            var tributeTime = 0d;
            foreach (var effect in state.Effects)
            {
                if (effect.StartedAt > now || effect.ExpiresAt <= now)
                {
                    continue;
                }
                // Slot buffs are matched by `TargetClientId`. The tribute, stored with target 0,
                // applies to every player, while slows are matched by their `Subject`.
                if (effect.Kind == EffectKind.SlotSpeed && effect.TargetClientId == player)
                {
                    slot = effect.Magnitude;
                    slotTime = effect.ExpiresAt - now;
                }
                else if (effect.Kind == EffectKind.TributeSpeed && effect.TargetClientId == 0)
                {
                    tribute = effect.Magnitude;
                    tributeTime = effect.ExpiresAt - now;
                }
                else if (effect.Kind == EffectKind.Slow
                         && effect.Subject != null
                         && effect.Subject.Kind == CombatantKind.Player
                         && effect.Subject.Id == player)
                {
                    // Only the slow's rate is kept, because this view doesn't track its remaining
                    // time.
                    slow = effect.Magnitude;
                }
            }
            return new MovementBuffView(slot, tribute, slow, slotTime, tributeTime);
        }
    }
}
