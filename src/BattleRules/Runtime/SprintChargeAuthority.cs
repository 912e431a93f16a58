/*
 * Tracks one sprint charge per participant id, holding a life number, an available flag and the
 * event id of the last accepted report. Every change raises Version through Bump, and ComposeState
 * copies the charges together with that version into a message. A report is accepted only when it
 * flips availability for the participant's current life. ReportRequest also requires each
 * participant's request numbers to rise.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;

namespace CallaDex.BattleRules.Runtime
{
    /// <summary>참가자별 돌진권의 사용 가능 여부와 생명 번호를 관리한다.</summary>
    public sealed class SprintChargeAuthority
    {
        /// <summary>
        /// Minimum sprint stage at which Accepts considers a report at all.
        /// </summary>
        public const uint ChargeStage = 3U;
        public struct Charge { public uint Life; public bool Available; public ulong EventId; public bool Down; }

        /// <summary>
        /// Sorted by id, so ComposeState lists charges in ascending id order.
        /// </summary>
        readonly SortedDictionary<ulong, Charge> charges = new SortedDictionary<ulong, Charge>();
        /// <summary>
        /// Highest accepted request number per participant, checked by AcceptsReport.
        /// </summary>
        readonly Dictionary<ulong, uint> lastRequests = new Dictionary<ulong, uint>();
        uint version = 1;
        public uint Version { get { return version; } }
        public bool TryGet(ulong playerId, out Charge charge) { return charges.TryGetValue(playerId, out charge); }
        bool Bump()
        {
            version++;
            return true;
        }

        /// <summary>새 도전의 참가자 목록으로 돌진권을 다시 연다. 이미 있던 참가자는 생명 번호를 이어받고,
        /// 결과가 지금과 같으면 버전을 올리지 않는다.</summary>
        public bool BeginAttempt(System.Collections.Generic.IEnumerable<ulong> members)
        {
            var next = new System.Collections.Generic.SortedDictionary<ulong, Charge>();
            foreach (ulong member in members)
                next[member] = new Charge { Life = charges.TryGetValue(member, out Charge previous) ? previous.Life : 0U, Available = true };
            // Charges compare field by field, so an unchanged roster leaves request numbers and
            // the version as they are.
            if (Same(next)) return false;
            lastRequests.Clear();
            charges.Clear();
            foreach (var pair in next) charges[pair.Key] = pair.Value;
            return Bump();
        }

        bool Same(System.Collections.Generic.SortedDictionary<ulong, Charge> other)
        {
            if (other.Count != charges.Count) return false;
            foreach (var pair in other)
                if (!charges.TryGetValue(pair.Key, out Charge mine) || !mine.Equals(pair.Value)) return false;
            return true;
        }

        /// <summary>런을 비운다. 지울 기록이 없으면 버전을 올리지 않는다.</summary>
        public bool ResetRun()
        {
            lastRequests.Clear();
            if (charges.Count == 0) return false;
            charges.Clear();
            return Bump();
        }

        /// <summary>이 참가자를 쓰러진 상태로 내리고 생명 번호를 하나 올린다.</summary>
        public bool Died(ulong playerId)
        {
            if (!charges.TryGetValue(playerId, out Charge charge) || charge.Down) return false;
            lastRequests.Remove(playerId);
            // Life rises here, so a report carrying the old life is refused after revival; the
            // event id resets to 0.
            charges[playerId] = new Charge { Life = charge.Life + 1U, Available = false, Down = true };
            return Bump();
        }

        /// <summary>쓰러진 참가자를 같은 생명 번호로 다시 사용 가능하게 한다.</summary>
        public bool Revived(ulong playerId)
        {
            if (!charges.TryGetValue(playerId, out Charge charge) || !charge.Down) return false;
            lastRequests.Remove(playerId);
            charges[playerId] = new Charge { Life = charge.Life, Available = true };
            return Bump();
        }

        /// <summary>이미 있는 참가자의 기록은 건드리지 않고, 없는 참가자에게만 사용 가능한 기록을 만든다.</summary>
        public bool EnsureMember(ulong playerId)
        {
            // Id 0 is never added.
            if (playerId == 0 || charges.ContainsKey(playerId)) return false;
            charges[playerId] = new Charge { Available = true };
            return Bump();
        }

        /// <summary>떠난 참가자의 기록과 마지막 요청 번호를 지운다.</summary>
        public bool Left(ulong playerId)
        {
            lastRequests.Remove(playerId);
            // Request numbers are dropped even for an unknown id, but Version rises only when a
            // charge was actually removed.
            return charges.Remove(playerId) && Bump();
        }

        public bool Accepts(ulong playerId, uint life, bool available, uint sprintStage)
        {
            if (sprintStage < ChargeStage) return false;
            // The report must change availability. With Available true, a report of false passes,
            // and a second false is refused.
            return charges.TryGetValue(playerId, out Charge charge) && !charge.Down && charge.Life == life && charge.Available != available;
        }

        public bool Report(ulong playerId, uint life, bool available, uint sprintStage, ulong eventId)
        {
            if (!Accepts(playerId, life, available, sprintStage)) return false;
            Charge charge = charges[playerId];
            charge.Available = available;
            charge.EventId = eventId;
            charges[playerId] = charge;
            return Bump();
        }

        /// <summary>요청 번호로 구분한 보고다. 마지막으로 받은 것보다 새로운 요청 번호만 받아들인다.</summary>
        public bool AcceptsReport(ulong playerId, uint life, bool available, uint sprintStage, uint requestId)
        {
            // Request number 0 is refused, and a number equal to the last one counts as stale.
            return requestId != 0 && (!lastRequests.TryGetValue(playerId, out uint last) || requestId > last)
                && Accepts(playerId, life, available, sprintStage);
        }

        public bool ReportRequest(ulong playerId, uint life, bool available, uint sprintStage, uint requestId, ulong eventId)
        {
            if (!AcceptsReport(playerId, life, available, sprintStage, requestId)) return false;
            if (!Report(playerId, life, available, sprintStage, eventId)) return false;
            // Recorded only after Report succeeds, so a refused report does not use up its number.
            lastRequests[playerId] = requestId; return true;
        }

        public SprintChargeState ComposeState(AdvanceContext context)
        {
            var state = new SprintChargeState { Context = context?.Clone() ?? new AdvanceContext(), Version = version };
            // Down is not copied, but a downed participant already shows as unavailable.
            foreach (var pair in charges) state.Charges.Add(new SprintCharge { ClientId = pair.Key, Life = pair.Value.Life, Available = pair.Value.Available, EventId = pair.Value.EventId });
            return state;
        }
    }
}
