/*
 * Holds the stop cart's rules, read once from the advance stage data, together with the state
 * transitions that start and end a stop. CanStart decides whether a stop may begin, Start records
 * a use and the timing, and End clears the in-progress fields. If the data cannot be read or fails
 * validation, built-in defaults are used and an error is logged.
 */
using System;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>자료 원본에서 읽는 멈춤 수레 규칙과 빈 예약 상태 전이</summary>
    [Serializable]
    public sealed class StopCartRules
    {
        public int kind;
        public int uses;
        public int upgradedUses;
        public double rechargeSeconds;
        public double decelerateSeconds;
        public double stopSeconds;
        public double recoverSeconds;

        private static StopCartRules current;
        /// <summary>
        /// Loaded on first access and cached for the process, so edits to the data file are not
        /// picked up afterwards.
        /// </summary>
        public static StopCartRules Current => current ??= Load();

        public double Duration => decelerateSeconds + stopSeconds + recoverSeconds;

        public int Limit(bool upgraded) => upgraded ? upgradedUses : uses;

        public CartActionReason CanStart(FunctionalCartState state, double now)
        {
            // Checks run in order and the first failure is returned; Unspecified means the stop
            // may start.
            if (!double.IsFinite(now) || now <= 0d) return CartActionReason.NotInProgress;
            if (state.Processing) return CartActionReason.Busy;
            if (state.StopUses >= Limit(state.Upgraded)) return CartActionReason.UsesExhausted;
            if (state.StopUses > 0 && now < state.StopReadyAt) return CartActionReason.Recharging;
            return CartActionReason.Unspecified;
        }

        /// <summary>첫 사용 때만 재충전을 시작해 무제한 예약을 막음</summary>
        public FunctionalCartState Start(
            FunctionalCartState state, ulong playerId, ulong eventId, double now)
        {
            // Only the first use sets StopReadyAt. With 180 s of recharge and a first use at 100,
            // the next use is ready at 280, and a second use at 300 does not restart the wait.
            if (state.StopUses == 0) state.StopReadyAt = now + rechargeSeconds;
            // Sets the fields on the given state and returns that same state.
            state.StopUses++;
            state.Processing = true;
            state.StartedAt = now;
            state.StopEndsAt = now + Duration;
            state.StopEventId = eventId;
            state.UserId = playerId;
            return state;
        }

        public static FunctionalCartState End(FunctionalCartState state)
        {
            state.Processing = false;
            // StopUses and StopReadyAt are left untouched, so spent uses and the recharge deadline
            // outlast the stop itself.
            state.StartedAt = state.StopEndsAt = 0d;
            state.UserId = state.StopEventId = 0UL;
            return state;
        }

        public static StopCartRules Parse(string json)
        {
            var rules = JsonUtility.FromJson<File>(json)?.stopCart;
            // Rejects the data unless its kind is Stop, it has exactly 1 use and 2 upgraded uses,
            // and both the recharge time and the total duration are finite and positive.
            return rules == null || rules.kind != (int)CartKind.Stop ||
                   rules.uses != 1 || rules.upgradedUses != 2 ||
                   !double.IsFinite(rules.rechargeSeconds) || rules.rechargeSeconds <= 0 ||
                   !double.IsFinite(rules.Duration) || rules.Duration <= 0
                ? null : rules;
        }

        private static StopCartRules Load()
        {
            // A missing asset and invalid JSON both fall through to the logged defaults below.
            var source = Resources.Load<TextAsset>("StageData/advance");
            var rules = source != null ? Parse(source.text) : null;
            if (rules != null) return rules;
            Debug.LogError("StopCartRules: advance.json.stopCart를 읽지 못해 기획 기본값을 사용합니다.");
            return new StopCartRules
            {
                kind = (int)CartKind.Stop, uses = 1, upgradedUses = 2,
                rechargeSeconds = 180, decelerateSeconds = 1, stopSeconds = 5, recoverSeconds = 2
            };
        }

        /// <summary>
        /// Wrapper that matches the top-level stopCart key of the JSON.
        /// </summary>
        [Serializable]
        private sealed class File { public StopCartRules stopCart; }
    }
}
