/*
 * Keeps per-player sprint charges and team upgrade stages consistent between the authoritative
 * host and its clients. On the host, SprintChargeService polls the current AdvanceLink every
 * frame. It feeds each player's executed flag into SprintChargeAuthority as deaths and revivals,
 * checks incoming SprintChargeReport envelopes, and broadcasts the full SprintChargeState after
 * each change. On each peer, SprintChargesHub keeps the last accepted state and predicts the local
 * player's availability. It sends queued reports to the authority one at a time and drops its
 * predictions when the life or attempt they were made for no longer matches. TeamUpgradeAuthority
 * checks purchase and unlock requests against pending stages, promotes them on Commit, and
 * restores a per-run, per-segment snapshot when an attempt is retried, with TeamUpgradeRules
 * supplying prices from a JSON resource.
 */
using System;
using System.Collections.Generic;
using CallaDex.BattleRules.Runtime;
using CallaDex.Combat;
using CallaDex.Player;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Advance
{
    /// <summary>
    /// 권위 쪽에서 플레이어별 달리기 충전을 관리한다. 처형/부활에 맞춰 갱신하고 보고를 검증해 모든 클라이언트에 복제한다.
    /// </summary>
    [DefaultExecutionOrder(69)]
    public sealed class SprintChargeService : MonoBehaviour
    {
        /// <summary>
        /// Set by Install or Awake and cleared on destroy; every static entry point below does
        /// nothing while it is null.
        /// </summary>
        static SprintChargeService instance;

        IAdvanceLink link;
        SprintChargeAuthority authority;
        /// <summary>
        /// Last seen executed flag per player id, so only transitions reach the authority; cleared
        /// on every rebind and at every new attempt.
        /// </summary>
        readonly Dictionary<ulong, bool> executed = new Dictionary<ulong, bool>();
        /// <summary>
        /// Run and attempt of the last BeginAttempt call; Update compares them with the ledger
        /// context to notice an attempt that began without an AttemptBegan event reaching this
        /// object.
        /// </summary>
        uint runId, attemptId;

        /// <summary>
        /// Resets the static at subsystem registration so each play session starts without a
        /// leftover instance, which matters when statics survive between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { instance = null; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            // The persistent object outlives later scene loads, so one service serves the whole
            // session.
            if (instance) return;

            var go = new GameObject(nameof(SprintChargeService));
            DontDestroyOnLoad(go);
            instance = go.AddComponent<SprintChargeService>();
        }

        void Awake() => instance = this;
        void OnDestroy()
        {
            Bind(null);
            SprintChargesHub.Bind(null);
            if (instance == this) instance = null;
        }

        void Update()
        {
            IAdvanceLink current = AdvanceLink.Current;
            // The hub is rebound every frame; its Bind returns at once when the link is unchanged.
            SprintChargesHub.Bind(current);

            // Rebinds when the link object changes or when it gains or loses authority, so
            // authority is non-null exactly while this peer is the authority.
            if (!ReferenceEquals(current, link)
                || (current != null && current.IsAuthority && current.Authority != null) != (authority != null))
                Bind(current);
            if (authority == null || !link.Authority.Ledger.IsRunActive) return;

            AdvanceContext context = link.Authority.Ledger.Context;
            // An attempt id of 0 means no attempt has begun; any other id that differs from the
            // recorded run or attempt is started here.
            if (context.AttemptId != 0 && (runId != context.RunId || attemptId != context.AttemptId))
                OnAttempt(context.RunId, link.Authority.Ledger.Segment);
            // Polling catches executions and revivals that never came through NotifyLifeChanged.
            if (RefreshLives()) Publish();
        }

        /// <summary>
        /// Registers new players with the authority and turns changes in IsExecuted into Died or
        /// Revived calls, returning true when the authority reported any change so the caller
        /// publishes once.
        /// </summary>
        bool RefreshLives()
        {
            bool changed = false;
            foreach ((ulong id, GameObject go) in SceneCombatWorld.Players(link))
            {
                changed |= authority.EnsureMember(id);

                var state = go != null ? go.GetComponent<PlayerExecutionState>() : null;
                // Players without an execution state stay registered but produce no life
                // transitions.
                if (state == null) continue;

                bool next = state != null && state.IsExecuted;
                // A first sighting counts only when already executed: a new id with IsExecuted
                // false leaves old false and next false, so neither Died nor Revived is called.
                if ((!executed.TryGetValue(id, out bool old) && next) || old != next)
                    changed |= next ? authority.Died(id) : authority.Revived(id);
                executed[id] = next;
            }
            return changed;
        }

        /// <summary>
        /// Detaches from the previous link and resets all per-link state; a new authority and
        /// request handlers are created only when the link is the authority and exposes an
        /// Authority.
        /// </summary>
        void Bind(IAdvanceLink current)
        {
            if (link != null)
            {
                link.RequestReceived -= HandleRequest;
                if (link.Authority != null) link.Authority.AttemptBegan -= OnAttempt;
            }

            link = current;
            authority = null;
            runId = attemptId = 0;
            executed.Clear();
            if (current == null || !current.IsAuthority || current.Authority == null) return;

            authority = new SprintChargeAuthority();
            current.RequestReceived += HandleRequest;
            current.Authority.AttemptBegan += OnAttempt;
        }

        /// <summary>
        /// Records the run and the ledger's attempt id, snapshots every player's executed flag,
        /// then starts the attempt in the authority with the current player list and publishes.
        /// </summary>
        void OnAttempt(uint runId, uint segment)
        {
            if (authority == null) return;
            this.runId = runId;
            attemptId = link.Authority.Ledger.Context.AttemptId;

            var ids = new List<ulong>();
            executed.Clear();
            foreach ((ulong id, GameObject go) in SceneCombatWorld.Players(link))
            {
                ids.Add(id);
                executed[id] = go != null && go.GetComponent<PlayerExecutionState>() is { } state
                               && state.IsExecuted;
            }

            authority.BeginAttempt(ids);
            Publish();
        }

        /// <summary>
        /// Handles a client's sprint report: the ledger must admit its context, lives are refreshed
        /// first so the report is judged against current deaths, and the confirmed Sprint team
        /// stage goes to both the check and the record step.
        /// </summary>
        void HandleRequest(ulong playerId, Envelope envelope)
        {
            if (authority == null
                || envelope?.PayloadCase != Envelope.PayloadOneofCase.SprintChargeReport) return;

            SprintChargeReport report = envelope.SprintChargeReport;
            AdvanceLedger ledger = link.Authority.Ledger;
            if (!AdvanceGate.ServerAccepts(ledger.Admit(report.Context))) return;
            // Life changes found here are published even if the report is then rejected.
            if (RefreshLives()) Publish();

            uint stage = TeamUpgradeService.ConfirmedStage(TeamUpgradeKind.Sprint);
            // A rejected report gets no reply of its own; the client learns only from later
            // broadcast states.
            if (!authority.AcceptsReport(playerId, report.Life, report.Available, stage,
                    report.RequestId)) return;

            // The event id from the ledger is what SprintChargesHub compares with the id it noted
            // when sending.
            authority.ReportRequest(playerId, report.Life, report.Available, stage, report.RequestId,
                ledger.NextEventId());
            Publish();
        }

        /// <summary>
        /// Each player's NetworkPlayer is stamped with its own charge and the ledger context, then
        /// the whole state is broadcast; players without an object or charge are skipped only in
        /// the stamping step.
        /// </summary>
        void Publish()
        {
            if (authority == null || link?.Authority == null) return;
            foreach ((ulong id, GameObject go) in SceneCombatWorld.Players(link))
                if (go != null && authority.TryGet(id, out var charge))
                    go.GetComponent<NetworkPlayer>()?.SetSprintChargeLife(
                        link.Authority.Ledger.Context, charge);

            link.Broadcast(new Envelope { SprintChargeState = authority.ComposeState(
                link.Authority.Ledger.Context) });
        }

        /// <summary>
        /// Stamps one NetworkPlayer outside Publish; it acts only when this peer is the authority
        /// over the current link and that link is an NgoAdvanceLink, whose owner client id is
        /// mapped through AdvancePlayerId.FromNgo.
        /// </summary>
        public static void StampPlayer(NetworkPlayer player)
        {
            if (instance?.authority == null || player == null
                || instance.link?.Authority == null
                || !(instance.link is NgoAdvanceLink)
                || !ReferenceEquals(instance.link, AdvanceLink.Current)) return;

            if (instance.authority.TryGet(AdvancePlayerId.FromNgo(player.OriginalOwnerClientId), out var charge))
                player.SetSprintChargeLife(instance.link.Authority.Ledger.Context, charge);
        }

        /// <summary>
        /// Applies one player's life change at once instead of waiting for polling; Update runs
        /// first so binding and attempt tracking are current, and the cache is written so
        /// RefreshLives does not apply the same transition again.
        /// </summary>
        public static void NotifyLifeChanged(PlayerExecutionState player)
        {
            if (instance == null || player == null) return;
            instance.Update();
            if (instance.authority == null || !instance.link.Authority.Ledger.IsRunActive) return;

            foreach ((ulong id, GameObject go) in SceneCombatWorld.Players(instance.link))
                if (go == player.gameObject)
                {
                    bool changed = player.IsExecuted
                        ? instance.authority.Died(id)
                        : instance.authority.Revived(id);
                    instance.executed[id] = player.IsExecuted;
                    // Only a change the authority actually recorded is published.
                    if (!changed) return;
                    instance.Publish();
                    return;
                }
        }

        /// <summary>
        /// Update runs first so the authority matches the current link; state is published only
        /// when the reset changed something.
        /// </summary>
        public static void ResetRun()
        {
            if (instance == null) return;
            instance.Update();
            if (instance.authority?.ResetRun() == true) instance.Publish();
        }
    }

    /// <summary>
    /// 클라이언트 쪽에서 받은 달리기 충전 상태를 보관하고, 로컬 플레이어의 사용 가능 여부 변경을
    /// 예측해 한 번에 하나씩 권위에 보고한다.
    /// </summary>
    public static class SprintChargesHub
    {
        static IAdvanceLink link;
        /// <summary>
        /// Last accepted state, replaced only by a newer version of the same attempt or by a valid
        /// state of a different attempt.
        /// </summary>
        static SprintChargeState state;
        /// <summary>
        /// Restarts at 0 on each Bind, so request ids run 1, 2, 3 per link.
        /// </summary>
        static uint nextRequestId;
        /// <summary>
        /// Report sent and not yet acknowledged; at most one exists, and SendNext waits while it is
        /// set.
        /// </summary>
        static SprintChargeReport pending;
        /// <summary>
        /// Local player's EventId when pending was sent; a later state with a larger EventId and
        /// the reported availability acknowledges it.
        /// </summary>
        static ulong pendingAfterEvent;
        /// <summary>
        /// Availability from the latest Report call, shown by PredictedCharge while any report is
        /// pending or queued.
        /// </summary>
        static bool predictedAvailable;
        static readonly Queue<SprintChargeReport> reports = new Queue<SprintChargeReport>();

        /// <summary>
        /// Raised when the bound link changes, when state is dropped on a run change, and after
        /// each accepted state.
        /// </summary>
        public static event Action Changed;

        /// <summary>
        /// Called every frame by SprintChargeService; a different link drops state, request
        /// numbering and predictions.
        /// </summary>
        public static void Bind(IAdvanceLink current)
        {
            if (ReferenceEquals(link, current)) return;
            if (link != null)
            {
                link.Received -= Receive;
                link.Session.RunChanged -= OnRunChanged;
            }

            link = current;
            state = null;
            nextRequestId = 0;
            ClearPrediction();
            if (link != null)
            {
                link.Received += Receive;
                link.Session.RunChanged += OnRunChanged;
            }
            Changed?.Invoke();
        }

        static void ClearPrediction()
        {
            reports.Clear();
            pending = null;
        }

        /// <summary>
        /// Keeps the state while the session's active run is the same attempt; otherwise state and
        /// predictions are discarded.
        /// </summary>
        static void OnRunChanged()
        {
            if (state == null
                || (link?.Session.IsRunActive == true && SameAttempt(state.Context, link.Session.Context))) return;

            state = null;
            ClearPrediction();
            Changed?.Invoke();
        }

        public static void Receive(Envelope envelope)
        {
            if (link == null
                || envelope?.PayloadCase != Envelope.PayloadOneofCase.SprintChargeState) return;

            SprintChargeState next = envelope.SprintChargeState;
            // Rejects version 0, states failing the contract check, and contexts the session does
            // not accept.
            if (next.Version == 0 || AdvanceContract.CheckSprintCharges(next) != null
                || !link.Session.Accepts(next.Context)) return;

            bool sameAttempt = state != null && SameAttempt(state.Context, next.Context);
            // Within one attempt versions must strictly rise: holding version 5, another 5 or a 4
            // is ignored.
            if (sameAttempt && next.Version <= state.Version) return;
            // A same-attempt state showing any known player with fewer lives than before is
            // dropped as a whole.
            if (sameAttempt)
                foreach (SprintCharge incoming in next.Charges)
                    foreach (SprintCharge known in state.Charges)
                        if (incoming.ClientId == known.ClientId && incoming.Life < known.Life) return;

            state = next.Clone();
            SprintCharge mine = Charge(link.LocalPlayerId);
            // A pending report is void when the local charge is gone, its life differs from the
            // report's, or the attempt changed; the whole queue goes with it.
            if (pending != null
                && (mine == null || mine.Life != pending.Life || !SameAttempt(pending.Context, state.Context)))
                ClearPrediction();
            else if (pending != null && mine.EventId > pendingAfterEvent && mine.Available == pending.Available)
                pending = null;

            Changed?.Invoke();
            SendNext();
        }

        /// <summary>
        /// Null contexts compare as run 0, attempt 0.
        /// </summary>
        static bool SameAttempt(AdvanceContext left, AdvanceContext right) =>
            (left?.RunId ?? 0) == (right?.RunId ?? 0)
            && (left?.AttemptId ?? 0) == (right?.AttemptId ?? 0);

        /// <summary>
        /// Returns a clone of the player's charge, or null when no state is held, the session's run
        /// is inactive, or the state belongs to another attempt.
        /// </summary>
        public static SprintCharge Charge(ulong playerId)
        {
            if (state == null || link?.Session.IsRunActive != true
                || !SameAttempt(state.Context, link.Session.Context)) return null;

            foreach (SprintCharge charge in state.Charges)
                if (charge.ClientId == playerId) return charge.Clone();
            return null;
        }

        /// <summary>
        /// Same as Charge, except the local player's Available shows the prediction while a report
        /// is pending or queued.
        /// </summary>
        public static SprintCharge PredictedCharge(ulong playerId)
        {
            SprintCharge charge = Charge(playerId);
            if (charge != null && playerId == link.LocalPlayerId
                && (pending != null || reports.Count > 0))
                charge.Available = predictedAvailable;
            return charge;
        }

        /// <summary>
        /// Asks to change the local player's availability and returns the request id, or 0 when
        /// nothing is sent: no charge, inactive run, unchanged value, confirmed Sprint stage below
        /// 3, or a confirmed charge that is unavailable with event id 0.
        /// </summary>
        public static uint Report(bool available)
        {
            SprintCharge predicted = link != null ? PredictedCharge(link.LocalPlayerId) : null;
            if (predicted == null || !link.Session.IsRunActive || predicted.Available == available) return 0;
            if (TeamUpgradesHub.Confirmed(TeamUpgradeKind.Sprint) < 3) return 0;

            SprintCharge confirmed = Charge(link.LocalPlayerId);
            // predicted comes from Charge, so confirmed is non-null here as well.
            if (!confirmed.Available && confirmed.EventId == 0) return 0;

            var report = new SprintChargeReport
            {
                RequestId = ++nextRequestId,
                Context = link.Session.Context,
                Life = predicted.Life,
                Available = available
            };
            // The prediction is set before sending, so repeating the same value returns 0 even
            // before the authority answers.
            predictedAvailable = available;
            reports.Enqueue(report);
            SendNext();
            return report.RequestId;
        }

        /// <summary>
        /// Sends the queue head only if the local charge still has the life it was built for and
        /// the attempt is unchanged; otherwise the whole queue is dropped, not just the head.
        /// </summary>
        static void SendNext()
        {
            if (pending != null || reports.Count == 0 || link == null) return;

            SprintChargeReport next = reports.Peek();
            SprintCharge mine = Charge(link.LocalPlayerId);
            if (mine == null || mine.Life != next.Life || !SameAttempt(next.Context, link.Session.Context))
            {
                ClearPrediction();
                return;
            }

            reports.Dequeue();
            pending = next;
            pendingAfterEvent = mine.EventId;
            link.SendToAuthority(new Envelope { SprintChargeReport = next });
        }
    }

    /// <summary>팀 업그레이드 구매와 해금을 권위 쪽에서 검증하고, 시도 단위로 되돌리며 상태를 방송한다.</summary>
    public sealed class TeamUpgradeAuthority
    {
        /// <summary>
        /// Kinds are numbered 1 to KindCount and stored at index kind - 1.
        /// </summary>
        public const int KindCount = 9;

        readonly AdvanceLedger ledger;
        /// <summary>
        /// Host-supplied hooks for the wallet, the maintenance window and delivery; the constructor
        /// rejects null for each.
        /// </summary>
        readonly Func<int> balance;
        readonly Action<int> applyWalletDelta;
        readonly Func<bool> isMaintenanceOpen;
        readonly Action<ulong, Envelope> sendTo;
        readonly Action<Envelope> broadcast;
        /// <summary>
        /// Pending holds approved but uncommitted changes; Confirmed holds what Commit last
        /// applied.
        /// </summary>
        readonly TeamUpgradeStage[] stages = new TeamUpgradeStage[KindCount];
        /// <summary>
        /// Approved results keyed by player and request id, replayed as Duplicate when the same
        /// request arrives again.
        /// </summary>
        readonly RequestResults<TradeResult> results = new RequestResults<TradeResult>(256);
        /// <summary>
        /// Highest approved request id per player; lower or equal ids are stale unless found in
        /// results.
        /// </summary>
        readonly Dictionary<ulong, uint> highest = new Dictionary<ulong, uint>();

        /// <summary>
        /// Snapshot of all stages taken at the start of the attempt for entryRun and entrySegment,
        /// restored when that run and segment begin again.
        /// </summary>
        TeamUpgradeStage[] entry;
        uint entryRun, entrySegment;
        /// <summary>
        /// version rises on every published change; teamVersion rises only on approvals and
        /// restores, and requests must quote it.
        /// </summary>
        uint version = 1, teamVersion;

        public TeamUpgradeAuthority(
            AdvanceLedger ledger,
            Func<int> balance,
            Action<int> applyWalletDelta,
            Func<bool> isMaintenanceOpen,
            Action<ulong, Envelope> sendTo,
            Action<Envelope> broadcast)
        {
            this.ledger = ledger ?? throw new ArgumentNullException(nameof(ledger));
            this.balance = balance ?? throw new ArgumentNullException(nameof(balance));
            this.applyWalletDelta = applyWalletDelta ?? throw new ArgumentNullException(nameof(applyWalletDelta));
            this.isMaintenanceOpen = isMaintenanceOpen ?? throw new ArgumentNullException(nameof(isMaintenanceOpen));
            this.sendTo = sendTo ?? throw new ArgumentNullException(nameof(sendTo));
            this.broadcast = broadcast ?? throw new ArgumentNullException(nameof(broadcast));
            for (int index = 0; index < KindCount; index++)
                stages[index] = NewRun((TeamUpgradeKind)(index + 1));
        }

        public static bool RequiresUnlock(TeamUpgradeKind kind) =>
            kind == TeamUpgradeKind.Sword || kind == TeamUpgradeKind.Bow;

        public static TeamUpgradeStage NewRun(TeamUpgradeKind kind)
        {
            bool locked = RequiresUnlock(kind);
            return new TeamUpgradeStage { Kind = kind, ConfirmedLocked = locked, PendingLocked = locked };
        }

        public uint TeamVersion => teamVersion;
        public uint Version => version;
        /// <summary>
        /// Out-of-range kinds get a blank stage instead of an exception.
        /// </summary>
        public TeamUpgradeStage Stage(TeamUpgradeKind kind) =>
            Valid(kind) ? stages[(int)kind - 1].Clone() : new TeamUpgradeStage { Kind = kind };
        /// <summary>
        /// Built from Confirmed stages only, so pending purchases do not affect weapons until
        /// Commit.
        /// </summary>
        public Combat.WeaponStages WeaponStages => new Combat.WeaponStages
        {
            Sword = Stage(TeamUpgradeKind.Sword).Confirmed,
            Pickaxe = Stage(TeamUpgradeKind.Pickaxe).Confirmed,
            Shovel = Stage(TeamUpgradeKind.Shovel).Confirmed,
            Axe = Stage(TeamUpgradeKind.Axe).Confirmed,
            Bow = Stage(TeamUpgradeKind.Bow).Confirmed
        };
        public uint TributeLevel => Stage(TeamUpgradeKind.Tribute).Confirmed;
        public bool Unlocked(TeamUpgradeKind kind) =>
            Valid(kind) && !stages[(int)kind - 1].ConfirmedLocked;

        static bool Valid(TeamUpgradeKind kind) => (int)kind >= 1 && (int)kind <= KindCount;

        /// <summary>
        /// Checks a request in a fixed order and always replies with a TradeResult, rejected or
        /// not; the result starts as a rejection carrying current balance, team version and
        /// context. Approvals change only Pending, and true is returned only then.
        /// </summary>
        public bool HandleRequest(ulong playerId, TeamUpgradeRequest request)
        {
            if (request == null) return false;
            var result = new TradeResult { RequestId = request.RequestId, Outcome = TradeOutcome.Rejected,
                BalanceAfter = balance(), TeamVersion = teamVersion, Context = ledger.Context };

            bool changed = false;
            if (request.RequestId == 0 || !AdvanceGate.ServerAccepts(ledger.Admit(request.Context)))
                result.Reason = TradeRejectReason.StaleAttempt;
            else if (results.TryGet(playerId, request.RequestId, out TradeResult previous))
            {
                result = previous.Clone();
                result.Outcome = TradeOutcome.Duplicate;
            }
            else if (highest.TryGetValue(playerId, out uint last) && request.RequestId <= last)
                result.Reason = TradeRejectReason.StaleVersion;
            else if (!isMaintenanceOpen())
                result.Reason = TradeRejectReason.Locked;
            else if (request.Action == TradeAction.Refund)
                result.Reason = TradeRejectReason.NotRefundable;
            else if (request.TeamVersion != teamVersion)
                result.Reason = TradeRejectReason.StaleVersion;
            else if (!Valid(request.Kind)
                     || (request.Action != TradeAction.Purchase && request.Action != TradeAction.Unlock))
                result.Reason = TradeRejectReason.StageMismatch;
            else
            {
                TeamUpgradeStage stage = stages[(int)request.Kind - 1];
                // Compared with Pending, so approvals earlier in this attempt count before Commit.
                if (request.ExpectedStage != stage.Pending)
                    result.Reason = TradeRejectReason.StageMismatch;
                else if (request.Action == TradeAction.Unlock)
                {
                    int? price = TeamUpgradeRules.UnlockPrice(request.Kind);
                    // An unlock must go from locked to unlocked at target stage 0, for a kind that
                    // needs unlocking and is still pending-locked, with a configured price.
                    if (!request.ExpectedLocked || request.TargetLocked || request.TargetStage != 0
                        || !RequiresUnlock(request.Kind) || !stage.PendingLocked || price == null)
                        result.Reason = TradeRejectReason.StageMismatch;
                    else if (balance() < 0)
                        result.Reason = TradeRejectReason.InDebt;
                    else if (balance() < price.Value)
                        result.Reason = TradeRejectReason.InsufficientFunds;
                    else
                    {
                        stage.PendingLocked = false;
                        result.Cost = price.Value;
                        changed = true;
                    }
                }
                else if (request.ExpectedLocked != request.TargetLocked)
                    result.Reason = TradeRejectReason.StageMismatch;
                else if (request.TargetStage != request.ExpectedStage + 1)
                    result.Reason = TradeRejectReason.StageMismatch;
                else if (stage.PendingLocked)
                    result.Reason = TradeRejectReason.NotUnlocked;
                else if (request.TargetStage > AdvanceRules.MaxStage(request.Kind))
                    result.Reason = TradeRejectReason.MaxStage;
                else
                {
                    int? price = TeamUpgradeRules.Price(request.Kind, request.TargetStage);
                    if (price == null)
                        result.Reason = TradeRejectReason.StageMismatch;
                    else if (balance() < 0)
                        result.Reason = TradeRejectReason.InDebt;
                    else if (balance() < price.Value)
                        result.Reason = TradeRejectReason.InsufficientFunds;
                    else
                    {
                        stage.Pending++;
                        result.Cost = price.Value;
                        changed = true;
                    }
                }
            }

            // The cost leaves the wallet before the balance is read back; both versions advance
            // and state is broadcast before the result is cached and sent.
            if (changed)
            {
                applyWalletDelta(-result.Cost);
                result.Outcome = TradeOutcome.Approved;
                result.EventId = ledger.NextEventId();
                result.BalanceAfter = balance();
                result.TeamVersion = ++teamVersion;
                version++;
                Publish();
                highest[playerId] = request.RequestId;
                results.Resolve(playerId, request.RequestId, () => result.Clone(), out _);
            }
            sendTo(playerId, new Envelope { TradeResult = result });
            return changed;
        }

        /// <summary>
        /// Moves every pending stage and lock flag to confirmed; a snapshot for the current run and
        /// segment is retaken so a retry restores the committed stages.
        /// </summary>
        public bool Commit()
        {
            bool changed = false;
            foreach (TeamUpgradeStage stage in stages)
            {
                if (stage.Confirmed == stage.Pending && stage.ConfirmedLocked == stage.PendingLocked) continue;
                stage.Confirmed = stage.Pending;
                stage.ConfirmedLocked = stage.PendingLocked;
                changed = true;
            }
            if (changed)
            {
                if (entry != null && entryRun == ledger.Context.RunId && entrySegment == ledger.Segment)
                    entry = Array.ConvertAll(stages, stage => stage.Clone());
                version++;
                Publish();
            }
            return changed;
        }

        /// <summary>
        /// Clears request caches. A snapshot for the same run and segment restores each differing
        /// stage and returns true if any did; otherwise a fresh snapshot is taken unless
        /// deferEntryCommit is set. State is published in every case.
        /// </summary>
        public bool BeginAttempt(uint runId, uint segment, bool deferEntryCommit = false)
        {
            results.Clear();
            highest.Clear();
            if (entry != null && entryRun == runId && entrySegment == segment)
            {
                bool restored = false;
                for (var index = 0; index < KindCount; index++)
                    if (!stages[index].Equals(entry[index]))
                    {
                        stages[index] = entry[index].Clone();
                        restored = true;
                    }
                // Bumping teamVersion makes requests built on the abandoned attempt's stages fail
                // the version check.
                if (restored) { teamVersion++; version++; }
                Publish();
                return restored;
            }
            if (!deferEntryCommit)
            {
                entryRun = runId;
                entrySegment = segment;
                entry = Array.ConvertAll(stages, stage => stage.Clone());
            }
            Publish();
            return false;
        }

        /// <summary>
        /// Returns every kind to its new-run stage, drops snapshot and caches and zeroes
        /// teamVersion; a change is reported, and published, when any stage differed or teamVersion
        /// was not already 0.
        /// </summary>
        public bool ResetRun()
        {
            entry = null;
            results.Clear();
            highest.Clear();
            bool changed = teamVersion != 0;
            for (int index = 0; index < KindCount; index++)
            {
                TeamUpgradeStage neutral = NewRun((TeamUpgradeKind)(index + 1));
                changed |= !stages[index].Equals(neutral);
                stages[index] = neutral;
            }
            teamVersion = 0;
            if (changed)
            {
                version++;
                Publish();
            }
            return changed;
        }

        public TeamUpgradesState ComposeState()
        {
            var state = new TeamUpgradesState { Version = version, TeamVersion = teamVersion, Context = ledger.Context };
            foreach (TeamUpgradeStage stage in stages)
                state.Stages.Add(stage.Clone());
            return state;
        }

        public void Publish() =>
            broadcast(new Envelope { TeamUpgradesState = ComposeState() });
    }

    /// <summary>팀 등급 가격 권위: Community/Resources/StageData/advance.json 의 teamUpgrades를
    /// 유일한 원천으로 읽는다. 자료가 없거나 어긋나면 "정해지지 않음"만 돌려준다.</summary>
    public static class TeamUpgradeRules
    {
        /// <summary>
        /// Field names match the JSON keys JsonUtility reads; prices[i] is the price of stage i +
        /// 1.
        /// </summary>
        [Serializable] sealed class Data { public Rule[] teamUpgrades; }
        [Serializable] sealed class Rule { public int kind, maxStage, unlockPrice; public int[] prices; }

        public const int TotalMaxCost = 61;

        /// <summary>
        /// Loaded on first use; a failed load leaves an empty array that stays cached, so every
        /// later lookup returns null.
        /// </summary>
        static Rule[] rules;

        /// <summary>해금이 필요한 종류의 해금 가격. 해금이 필요 없거나 가격이 0 이하면 null.</summary>
        public static int? UnlockPrice(TeamUpgradeKind kind)
        {
            if (!TeamUpgradeAuthority.RequiresUnlock(kind)) return null;
            rules ??= Load();
            foreach (Rule rule in rules)
                if (rule.kind == (int)kind)
                    return rule.unlockPrice > 0 ? rule.unlockPrice : null;
            return null;
        }

        public static int? Price(TeamUpgradeKind kind, uint stage)
        {
            // Stages are 1-based; kinds outside 1 to 9 and stage 0 have no price.
            if ((int)kind < 1 || (int)kind > 9 || stage == 0) return null;
            rules ??= Load();
            foreach (Rule rule in rules)
            {
                if (rule.kind != (int)kind) continue;
                // A stage must lie within both maxStage and the prices array: maxStage 3 with four
                // prices gives stage 2 prices[1] and stage 4 null.
                return stage <= rule.maxStage && stage <= rule.prices.Length
                    ? rule.prices[stage - 1]
                    : null;
            }
            return null;
        }

        /// <summary>
        /// Accepts the resource only when it holds exactly one rule per kind; anything else is
        /// logged and replaced by an empty array.
        /// </summary>
        static Rule[] Load()
        {
            TextAsset asset = Resources.Load<TextAsset>("StageData/advance");
            Rule[] loaded = asset != null
                ? JsonUtility.FromJson<Data>(asset.text)?.teamUpgrades
                : null;
            if (loaded != null && loaded.Length == TeamUpgradeAuthority.KindCount)
                return loaded;
            Debug.LogError("TeamUpgradeRules: advance.json 의 teamUpgrades 를 읽지 못했다.");
            return Array.Empty<Rule>();
        }
    }
}
