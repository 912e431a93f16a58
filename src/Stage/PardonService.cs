/*
 * Runs the whole pardon flow: any peer asks the authority to revive a dead player, the authority
 * judges and applies the revival, and clients show the revival pose. On the authority, Update
 * ticks a wait clock for each dead player and broadcasts a PardonState when eligibility changes,
 * or as a heartbeat. Incoming requests are checked, deduplicated and queued in HandleRequest.
 * LateUpdate then resolves the queue in EventOrderKey order through ResolvePending and ResolveOne.
 * Results go back over the link to HandleResult, which raises Resolved and queues approved
 * revivals for ApplyPresentations on non-authority peers. All per-attempt state is dropped by
 * SyncBoundary when the ledger's run or attempt id changes, and all per-link state by Unbind.
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using UnityEngine;
using ProtoReject = CallaDex.Network.Proto.PardonReject;

namespace CallaDex.Stage
{
    /// <summary>The authority-decided, operator-requested escape from a grave.</summary>
    /// <remarks>
    /// Eligibility is evaluated only on this service's current-attempt clocks, so a stale id cannot name a new body.
    /// </remarks>
    [DefaultExecutionOrder(95)]
    public sealed class PardonService : MonoBehaviour
    {
        /// <summary>
        /// The one live service, set by Install and cleared in OnDestroy; every static entry point
        /// returns early or returns 0 while it is null.
        /// </summary>
        static PardonService instance;
        IAdvanceLink boundLink;
        /// <summary>
        /// Counter stamped into each broadcast PardonState; it rises once per broadcast and is
        /// never reset here.
        /// </summary>
        uint version;
        bool boundAuthority;
        /// <summary>
        /// Client-side request id counter; pre-incremented, so the first id is 1 and 0 stays free
        /// to mean "nothing sent".
        /// </summary>
        uint nextRequestId;
        /// <summary>
        /// Wait clock for each dead, spawned player; an entry is removed when the player is alive
        /// again or no longer spawned.
        /// </summary>
        readonly Dictionary<ulong, PardonClock> clocks = new Dictionary<ulong, PardonClock>();
        /// <summary>
        /// The per-player shape of the last broadcast state, compared by Same to decide whether a
        /// new broadcast is needed.
        /// </summary>
        readonly List<(ulong id, bool paused, bool eligible, int reason)> sent =
            new List<(ulong, bool, bool, int)>();
        /// <summary>
        /// Reused by Players, so each call overwrites the list the previous call returned.
        /// </summary>
        readonly List<(ulong id, PardonBody body)> playerBuffer = new List<(ulong, PardonBody)>();
        readonly HashSet<ulong> present = new HashSet<ulong>();
        readonly List<ulong> gone = new List<ulong>();
        /// <summary>
        /// Scratch list for the shape being built in Tick; it becomes the contents of sent only
        /// when a state is broadcast.
        /// </summary>
        readonly List<(ulong id, bool paused, bool eligible, int reason)> shape =
            new List<(ulong, bool, bool, int)>();
        /// <summary>
        /// Starts at negative infinity so the first non-empty shape can never be held back by the
        /// one-second heartbeat check.
        /// </summary>
        double lastStateAt = double.NegativeInfinity;

        /// <summary>
        /// Recent settled results keyed by player and request id, so a retried request gets the
        /// same answer again; resultOrder caps it at 256.
        /// </summary>
        readonly Dictionary<(ulong player, uint request), PardonResult> results =
            new Dictionary<(ulong, uint), PardonResult>();
        /// <summary>
        /// Insertion order of the results keys, used to evict the oldest entry first.
        /// </summary>
        readonly Queue<(ulong player, uint request)> resultOrder = new Queue<(ulong, uint)>();
        /// <summary>
        /// Highest request id accepted per player in this attempt; a request at or below it is
        /// answered with StaleRequest.
        /// </summary>
        readonly Dictionary<ulong, uint> highest = new Dictionary<ulong, uint>();
        // Client presentations awaiting their matching dedicated state — keyed by player, movement only.
        readonly Dictionary<ulong, PardonResult> presentations = new Dictionary<ulong, PardonResult>();

        /// <summary>
        /// Counts bought uses and costs per player; it is replaced on authority binds and reopened
        /// at each run or attempt boundary.
        /// </summary>
        PardonLedger ledger = new PardonLedger();
        /// <summary>
        /// Read from the authority ledger, so it only has meaning while bound to an authority link.
        /// </summary>
        bool IsChallengeRun => boundLink.Authority.Ledger.IsChallengeRun;

        /// <summary>Raised (client, single-player and the authority alike) with the settled result — the UI seam.</summary>
        public static event System.Action<PardonResult> Resolved;

        /// <summary>Sends a pardon request to the authority while a run is active; returns 0 when nothing is sent.</summary>
        public static uint RequestPardon(System.Action<uint> beforeSend = null)
        {
            // No request is possible before Install has run or outside an active run.
            if (instance == null || !AdvanceLink.Session.IsRunActive) return 0;
            uint id = ++instance.nextRequestId;
            // Lets the caller record the id before the envelope goes out, so a fast reply can
            // already be matched to it.
            beforeSend?.Invoke(id);
            AdvanceLink.Current.SendToAuthority(new Envelope
            {
                PardonRequest = new PardonRequest { Context = AdvanceLink.Session.Run.Context.Clone(), RequestId = id },
            });
            return id;
        }

        /// <summary>Uses the player has bought in the current run.</summary>
        public static uint UsesOf(ulong playerId) =>
            instance != null ? instance.ledger.Uses(playerId) : 0;

        uint boundaryRun;
        uint boundaryAttempt;

        /// <summary>A new run or attempt resets the per-attempt state and opens a new ledger attempt.</summary>
        void SyncBoundary()
        {
            // Only the authority keeps clocks and a ledger, so non-authority peers never reset
            // anything here.
            if (!CanJudge(boundLink)) return;
            AdvanceContext context = boundLink.Authority.Ledger.Context;
            uint run = context.RunId, attempt = context.AttemptId;
            // Same run and attempt: nothing changes, so this is cheap to call on every frame and
            // every request.
            if (run == boundaryRun && attempt == boundaryAttempt) return;
            boundaryRun = run;
            boundaryAttempt = attempt;
            // Clocks, sent shape, queued requests and cached results all belong to the old
            // attempt; a stale request id or clock must not carry into the new one.
            clocks.Clear(); sent.Clear();
            pending.Clear();
            results.Clear(); highest.Clear(); resultOrder.Clear();
            // Opened after the ids are stored, so the ledger's attempt and the stored boundary
            // always name the same run.
            ledger.OpenAttempt(boundLink.Authority.Ledger.Context.RunId, boundLink.Authority.Ledger.Segment);
        }

        /// <summary>
        /// Charges the player's settled pardon cost to the wallet as debt and returns that amount;
        /// with no instance it returns 0 and charges nothing, and a null wallet only skips the
        /// charge.
        /// </summary>
        public static uint Settle(ulong playerId, UpgradePointWallet wallet)
        {
            if (instance == null) return 0;
            // The ledger works out the amount; this method only hands it to the wallet, cast to
            // int.
            uint time = instance.ledger.Settle(playerId);
            wallet?.ChargeDebt((int)time);
            return time;
        }

        // ---- life cycle ------------------------------------------------------
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { instance = null; Resolved = null; }

        /// <summary>
        /// Creates a single persistent host after the first scene loads; the instance check stops a
        /// second host being made.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            if (instance != null) return;
            GameObject host = new GameObject(nameof(PardonService));
            DontDestroyOnLoad(host);
            instance = host.AddComponent<PardonService>();
        }

        /// <summary>
        /// Detaching events here keeps a destroyed service from getting link callbacks.
        /// </summary>
        void OnDestroy()
        {
            Unbind();
            if (instance == this) instance = null;
        }

        /// <summary>
        /// True only when the link exists, is the authority and exposes its authority side; every
        /// judging path is gated on this.
        /// </summary>
        static bool CanJudge(IAdvanceLink link) => link != null && link.IsAuthority && link.Authority != null;

        /// <summary>Rebinds to the current link, applies pending presentations and ticks the authority clocks.</summary>
        void Update()
        {
            // While simulation time is paused nothing is rebound, applied or ticked.
            if (!SimulationTime.Advancing) return;
            IAdvanceLink link = AdvanceLink.Current;
            // Rebinds when the link object changes and also when the same link gains or loses
            // authority, so the authority handlers follow the role.
            if (!ReferenceEquals(link, boundLink) || CanJudge(link) != boundAuthority) Bind(link);
            // Runs before the authority check so clients apply approved revivals too.
            ApplyPresentations();
            // Only the authority goes on to reset the attempt and tick clocks.
            if (!CanJudge(link)) return;
            SyncBoundary();
            Tick(link.Authority.Now, link);
        }

        void LateUpdate()
        {
            // LateUpdate runs after every Update, so requests queued by this frame's handlers are
            // resolved in the same frame.
            if (SimulationTime.Advancing) CompleteDue();
        }

        /// <summary>Completes due cart revivals and resolves the queued pardon requests.</summary>
        public static void CompleteDue()
        {
            // Callable from outside, so it repeats the authority check and syncs the boundary
            // before resolving anything.
            if (instance == null || !CanJudge(instance.boundLink)) return;
            instance.SyncBoundary();
            // Cart revivals complete before pardon requests resolve, so a body that has just left
            // the cart is judged in its new state.
            SceneObjects<RevivalCartManager>.FindAny()?.CompleteDue();
            instance.ResolvePending();
        }

        // ---- lifecycle -------------------------------------------------------
        void Bind(IAdvanceLink link)
        {
            // Unbind first so no handler stays attached to the previous link.
            Unbind();
            if (link == null) return;
            boundLink = link;
            boundAuthority = CanJudge(link);
            link.Received += HandleResult;
            // Clients only listen for results; the ledger setup and request handler below are
            // authority-only.
            if (!boundAuthority) return;
            boundaryRun = link.Authority.Ledger.Context.RunId;
            boundaryAttempt = link.Authority.Ledger.Context.AttemptId;
            // A fresh ledger per authority bind, and the boundary ids set just above, stop the
            // next SyncBoundary from opening the same attempt a second time.
            ledger = new PardonLedger();
            ledger.OpenAttempt(link.Authority.Ledger.Context.RunId, link.Authority.Ledger.Segment);
            link.RequestReceived += HandleRequest;
        }

        void Unbind()
        {
            if (boundLink != null)
            {
                // Removing both handlers is harmless even if the request handler was never
                // attached.
                boundLink.RequestReceived -= HandleRequest;
                boundLink.Received -= HandleResult;
            }
            boundLink = null;
            boundAuthority = false;
            clocks.Clear(); sent.Clear();
            pending.Clear();
            // Unlike SyncBoundary, this also drops queued client presentations and the applied
            // event ids, because they belong to the old link's session.
            results.Clear(); highest.Clear(); resultOrder.Clear(); presentations.Clear(); appliedResults.Clear();
        }

        // ---- the autopsy -----------------------------------------------------
        /// <summary>What this body needs: alive, a stored cart corpse, a carried one, or a body left in the field.</summary>
        static PardonBody BodyOf(NetworkPlayer player)
        {
            // Checked in order: alive first, then stored in a cart, then carried by a seat holder,
            // and anything else is Ground.
            if (player.IsAlive) return PardonBody.Alive;
            PlayerCorpse stored = player.GetComponent<PlayerCorpse>();
            if (stored != null && stored.IsStored) return PardonBody.Reviving;
            // A seat index of 0 or more means someone carries the corpse; a negative one means the
            // body lies in the field.
            return player.CorpseCarrierSeat >= 0 ? PardonBody.Carried : PardonBody.Ground;
        }

        /// <summary>Every spawned player in a stable order, and how many are alive.</summary>
        List<(ulong id, PardonBody body)> Players(out int survivors)
        {
            // Reuses playerBuffer to avoid allocating; callers must finish with the list before
            // calling Players again.
            List<(ulong id, PardonBody body)> list = playerBuffer; list.Clear();
            survivors = 0;
            foreach (NetworkPlayer player in SceneObjects<NetworkPlayer>.Active)
            {
                if (!player.IsSpawned) continue;
                PardonBody body = BodyOf(player);
                // A survivor must be alive both as a body and in combat; the list still includes
                // every spawned player.
                if (body == PardonBody.Alive && CombatAuthorityService.IsCombatAlive(AdvancePlayerId.FromNgo(player.OwnerClientId))) survivors++;
                list.Add((AdvancePlayerId.FromNgo(player.OwnerClientId), body));
            }
            // Sorting by id gives a stable order, which the entry-by-entry comparison in Same
            // depends on.
            list.Sort((a, b) => a.id.CompareTo(b.id));
            return list;
        }

        void Tick(double now, IAdvanceLink link)
        {
            List<(ulong id, PardonBody body)> players = Players(out int survivors);

            present.Clear();
            foreach ((ulong id, PardonBody body) in players)
            {
                present.Add(id);
                // Removing the clock means a later death starts waiting from a new clock.
                if (body == PardonBody.Alive) { clocks.Remove(id); continue; } // rising forgets the wait
                // A newly dead player starts from a default clock, and the ticked clock is stored
                // back under the id.
                PardonClock clock = clocks.TryGetValue(id, out PardonClock existing) ? existing : default;
                clock.Tick(now, body);
                clocks[id] = clock;
            }
            gone.Clear();
            // Ids to remove are gathered first because the dictionary cannot be changed while its
            // keys are enumerated.
            foreach (ulong id in clocks.Keys) if (!present.Contains(id)) gone.Add(id);
            foreach (ulong id in gone) clocks.Remove(id);

            shape.Clear();
            foreach ((ulong id, PardonBody body) in players)
            {
                if (!clocks.TryGetValue(id, out PardonClock clock)) continue;
                // A Challenge attempt keeps the endured autopsy as information, but it can never buy a revival.
                PardonReject? reason = IsChallengeRun ? PardonReject.ChallengeRun : PardonRules.Check(clock, body, players.Count, survivors);
                // The reason is stored shifted up by one, so 0 means eligible and each
                // PardonReject value maps onto the matching ProtoReject value.
                shape.Add((id, PardonClock.Paused(body), !reason.HasValue, reason.HasValue ? (int)reason.Value + 1 : 0));
            }
            // An unchanged non-empty shape is rebroadcast at most once per 1.0 of authority time;
            // an unchanged empty shape is never rebroadcast. Example: with one waiting player and
            // no change, ticks at 10.0 and 10.4 send nothing and the tick at 11.0 sends again.
            if (Same(shape) && (shape.Count == 0 || now - lastStateAt < 1.0)) return;

            PardonState message = new PardonState { Context = link.Authority.Ledger.Context };
            foreach ((ulong id, bool paused, bool eligible, int reason) in shape)
                message.Players.Add(new PardonPlayer
                {
                    ClientId = id,
                    WaitedSeconds = (float)clocks[id].Waited,
                    Paused = paused,
                    Uses = ledger.Uses(id),
                    NextCost = ledger.NextCost(id),
                    Eligible = eligible,
                    Reason = (ProtoReject)reason,
                });
            lastStateAt = now;
            // Only after a broadcast does sent take the new shape, so Same always compares against
            // what peers actually received.
            sent.Clear(); sent.AddRange(shape);
            message.Version = ++version;
            link.Broadcast(new Envelope { PardonState = message });
        }

        /// <summary>Whether the shape matches the last sent state: ids, pause states, eligibility and reasons.</summary>
        bool Same(List<(ulong id, bool paused, bool eligible, int reason)> shape)
        {
            // A player joining, leaving, dying or rising changes the count or the ids, which
            // forces a broadcast.
            if (shape.Count != sent.Count) return false;
            for (int i = 0; i < shape.Count; i++)
            {
                (ulong id, bool paused, bool eligible, int reason) a = shape[i], b = sent[i];
                if (a.id != b.id || a.paused != b.paused || a.eligible != b.eligible || a.reason != b.reason) return false;
            }
            return true;
        }

        // ---- judgement -------------------------------------------------------
        readonly List<(EventOrderKey key, ulong player, uint request, ProtoReject rejection)> pending =
            new List<(EventOrderKey, ulong, uint, ProtoReject)>();
        /// <summary>
        /// Tie-breaker in EventOrderKey, so requests made at the same authority time resolve in
        /// arrival order.
        /// </summary>
        ulong requestSequence;

        void HandleRequest(ulong playerId, Envelope envelope)
        {
            // Ignores any envelope that is not a pardon request, and does nothing on non-authority
            // peers.
            if (!CanJudge(boundLink) || envelope?.PayloadCase != Envelope.PayloadOneofCase.PardonRequest) return;
            SyncBoundary();
            PardonRequest message = envelope.PardonRequest;
            // Id 0 is never sent by RequestPardon, so a request carrying it is dropped.
            if (message.RequestId == 0) return;
            // A request whose context the ledger does not admit is dropped without a reply.
            if (!AdvanceGate.ServerAccepts(boundLink.Authority.Ledger.Admit(message.Context))) return;
            // A retry of a request that has already been settled gets a copy of the stored result,
            // so it is never judged twice.
            if (results.TryGetValue((playerId, message.RequestId), out PardonResult cached))
            { boundLink.SendTo(playerId, new Envelope { PardonResult = cached.Clone() }); return; }
            // A retry of a request that is still queued is dropped; it will be answered when the
            // queue resolves.
            foreach ((EventOrderKey _, ulong queued, uint requestId, ProtoReject _) in pending)
                if (queued == playerId && requestId == message.RequestId) return;
            // Ids must rise per player; an id at or below the highest one seen, which has no
            // cached result, is rejected as stale.
            if (highest.TryGetValue(playerId, out uint seen) && message.RequestId <= seen)
            { boundLink.SendTo(playerId, new Envelope { PardonResult = Reject(playerId, message.RequestId, ProtoReject.StaleRequest) }); return; }
            highest[playerId] = message.RequestId;
            // Clocks are ticked first so the verdict below uses the current wait.
            Tick(boundLink.Authority.Now, boundLink);
            List<(ulong id, PardonBody body)> players = Players(out int survivors);
            PardonBody body = PardonBody.Alive;
            foreach ((ulong id, PardonBody candidate) in players) if (id == playerId) body = candidate;
            clocks.TryGetValue(playerId, out PardonClock clock);
            PardonReject? reason = IsChallengeRun ? PardonReject.ChallengeRun : PardonRules.Check(clock, body, players.Count, survivors);
            // Maps the domain reason onto the wire enum with the same one-step shift; Unspecified
            // marks an eligible request.
            ProtoReject rejection = reason.HasValue ? (ProtoReject)((int)reason.Value + 1) : ProtoReject.Unspecified;
            // Outside Challenge, a stage that is missing or not InProgress replaces any other
            // reason with RunClosed.
            if (!IsChallengeRun)
            {
                Stage.StageManager stageManager = SceneObjects<Stage.StageManager>.FindAny();
                if (stageManager?.CurrentState != Stage.StageStateType.InProgress) rejection = ProtoReject.RunClosed;
            }
            // The verdict is only queued here; ResolvePending acts on it later, and eligible
            // entries are checked again in ResolveOne.
            pending.Add((new EventOrderKey(boundLink.Authority.Now, EventPhase.Recovery, ++requestSequence, playerId), playerId, message.RequestId, rejection));
        }

        /// <summary>
        /// Builds a rejection for the current context with Seat -1, the value HandleResult checks
        /// only for approved results.
        /// </summary>
        PardonResult Reject(ulong id, uint request, ProtoReject reason) => new PardonResult
        {
            Context = boundLink.Authority.Ledger.Context, ClientId = id, RequestId = request, Reason = reason,
            Seat = -1, CompletedAt = boundLink.Authority.Now,
        };

        void ResolvePending()
        {
            // Sorting by key puts every resolution in a fixed time, phase and sequence order.
            pending.Sort((a, b) => a.key.CompareTo(b.key));
            (EventOrderKey key, ulong player, uint request, ProtoReject rejection)[] ordered = pending.ToArray();
            // The queue is copied and cleared before anything resolves, so an entry added during
            // resolution waits for the next pass.
            pending.Clear();
            foreach ((EventOrderKey key, ulong player, uint request, ProtoReject rejection) in ordered)
            {
                // Pre-rejected entries skip ResolveOne; only Unspecified ones can be approved.
                PardonResult result = rejection == ProtoReject.Unspecified ? ResolveOne(player, request) : Reject(player, request, rejection);
                // Each result is cached before it is sent, and the oldest is evicted past 256; for
                // example, the 257th result removes the first.
                results[(player, request)] = result.Clone(); resultOrder.Enqueue((player, request));
                while (resultOrder.Count > 256) results.Remove(resultOrder.Dequeue());
                // An approved revival goes to every peer so all can show it; a rejection goes only
                // to the requester.
                if (result.Approved) boundLink.Broadcast(new Envelope { PardonResult = result });
                else boundLink.SendTo(player, new Envelope { PardonResult = result });
                // Ticking after each result lets the revived player drop out of the clocks before
                // the next entry is judged.
                Tick(boundLink.Authority.Now, boundLink);
                Debug.Log($"[Pardon] resolved player={player} request={request} approved={result.Approved} reason={result.Reason} cost={result.Cost}");
            }
        }

        PardonResult ResolveOne(ulong playerId, uint requestId)
        {
            // Checked again because the run kind may have changed since the request was queued.
            if (IsChallengeRun) return Reject(playerId, requestId, ProtoReject.ChallengeRun);
            StageManager stage = SceneObjects<StageManager>.FindAny();
            // The run must still be active in the ledger and the stage still InProgress when the
            // request resolves.
            if (!boundLink.Authority.Ledger.IsRunActive || stage == null || stage.CurrentState != StageStateType.InProgress)
                return Reject(playerId, requestId, ProtoReject.RunClosed);
            // Refreshes clocks and player bodies so this second check uses the state at resolution
            // time.
            Tick(boundLink.Authority.Now, boundLink);
            List<(ulong id, PardonBody body)> players = Players(out int survivors);
            PardonBody body = PardonBody.Alive;
            foreach ((ulong id, PardonBody candidate) in players) if (id == playerId) body = candidate;
            clocks.TryGetValue(playerId, out PardonClock clock);
            PardonReject? reason = IsChallengeRun ? PardonReject.ChallengeRun : PardonRules.Check(clock, body, players.Count, survivors);
            if (reason.HasValue) return Reject(playerId, requestId, (ProtoReject)((int)reason.Value + 1));

            // Finds the spawned network player with this id; if none matches, actor stays null and
            // the request is rejected below.
            NetworkPlayer actor = null;
            foreach (NetworkPlayer candidate in SceneObjects<NetworkPlayer>.Active)
                if (candidate.IsSpawned && AdvancePlayerId.FromNgo(candidate.OwnerClientId) == playerId) actor = candidate;
            Core.PlayerSessionManager session = Core.PlayerSessionManager.Resolve();
            UpgradePointWallet wallet = Core.GameManager.Instance != null ? Core.GameManager.Instance.UpgradePoints : FindAnyObjectByType<UpgradePointWallet>();
            // Revival needs a dead actor with a seat whose session entry is Executed, plus a
            // wallet and a combat authority; failing any of these gives RunClosed.
            if (actor == null || actor.IsAlive || actor.Seat < 0 ||
                session == null || session.FindBySeat(actor.Seat)?.LifeState != PlayerLifeState.Executed ||
                wallet == null || CombatAuthorityService.Current == null)
                return Reject(playerId, requestId, ProtoReject.RunClosed);
            PlayerExecutionState execution = actor.GetComponent<PlayerExecutionState>();
            // The actor needs an execution state and a safe point found by PardonSafePosition;
            // without either the answer is NoSafePosition.
            if (execution == null || !PardonSafePosition.TryFind(actor.gameObject, boundLink, out Vector3 point))
                return Reject(playerId, requestId, ProtoReject.NoSafePosition);
            // One timestamp is shared by the combat revival and the result, so clients place the
            // pose at the same time.
            double completedAt = boundLink.Authority.Now;
            uint cost = 0;
            // The revival steps run in the callback given to the session respawn; cost is 0 unless
            // that callback has run by the time the result is built.
            bool revived = session.RespawnForPardon(actor.Seat, () =>
            {
                ClearHands(actor.gameObject);
                cost = Settle(playerId, wallet);
                CombatAuthorityService.Current.CompleteRevival(playerId, completedAt);
                execution.ReviveAt(point);
                actor.GetComponent<PlayerMovement>()?.Teleport(point);
                actor.ServerMoveTo(point, actor.transform.eulerAngles.y);
            });
            // A false return from the respawn is answered as NotDead.
            if (!revived) return Reject(playerId, requestId, ProtoReject.NotDead);
            // Publishes combat state after the revival so peers see the player alive in combat.
            CombatAuthorityService.Current.PublishState();
            return new PardonResult
            {
                Context = boundLink.Authority.Ledger.Context, ClientId = playerId, RequestId = requestId,
                EventId = boundLink.Authority.Ledger.NextEventId(), Approved = true, Seat = actor.Seat,
                X = point.x, Y = point.y, Z = point.z, Cost = cost,
                Uses = ledger.Uses(playerId), Balance = wallet.Balance, CompletedAt = completedAt,
            };
        }

        /// <summary>
        /// Highest approved EventId applied per client; older or repeated approved results for that
        /// client are not applied again.
        /// </summary>
        readonly Dictionary<ulong, ulong> appliedResults = new Dictionary<ulong, ulong>();

        void HandleResult(Envelope envelope)
        {
            if (envelope?.PayloadCase != Envelope.PayloadOneofCase.PardonResult) return;
            PardonResult message = envelope.PardonResult;
            // Drops malformed results: zero ids or a non-finite time, and for approvals a zero
            // event id, a negative seat or a non-finite position.
            if (message.RequestId == 0 || message.ClientId == 0 || !double.IsFinite(message.CompletedAt) ||
                (message.Approved && (message.EventId == 0 || message.Seat < 0 ||
                 !float.IsFinite(message.X) || !float.IsFinite(message.Y) || !float.IsFinite(message.Z)))) return;
            // Results from another run or attempt context are ignored.
            if (!boundLink.Session.Accepts(message.Context)) return;
            // Only a newer approved event for the client updates the record; rejections and older
            // events skip straight to Resolved.
            if (message.Approved && (!appliedResults.TryGetValue(message.ClientId, out ulong applied) || message.EventId > applied))
            {
                appliedResults[message.ClientId] = message.EventId;
                // The dedicated authority already moved its own unit (and its snapshot) before broadcasting this.
                if (boundLink.Session.TryMarkEvent(message.EventId) && !CanJudge(boundLink)) presentations[message.ClientId] = message.Clone();
            }
            // Raised for every result that passed the checks, rejections included, each listener
            // getting its own copy.
            Resolved?.Invoke(message.Clone());
            ApplyPresentations();
        }

        /// <summary>Client: applies the revival pose of an approved pardon to the matching player.</summary>
        void ApplyPresentations()
        {
            if (presentations.Count == 0) return;
            // Iterates over a copy of the keys because entries are removed inside the loop.
            foreach (ulong playerId in new List<ulong>(presentations.Keys))
            {
                PardonResult message = presentations[playerId];
                // A presentation for an ended run or a context the session no longer accepts is
                // dropped rather than applied.
                if (!boundLink.Session.IsRunActive || !boundLink.Session.Accepts(message.Context)) { presentations.Remove(playerId); continue; }
                foreach (PlayerExecutionState execution in SceneObjects<PlayerExecutionState>.Active)
                {
                    DedicatedPlayerIdentity identity = execution.GetComponent<DedicatedPlayerIdentity>();
                    NetworkPlayer networkPlayer = execution.GetComponent<NetworkPlayer>();
                    // Uses the dedicated identity when present, otherwise the spawned network
                    // owner; 0 means no match. A player not found yet stays queued for the next
                    // Update.
                    ulong id = identity != null ? identity.ClientId : networkPlayer != null && networkPlayer.IsSpawned ? AdvancePlayerId.FromNgo(networkPlayer.OwnerClientId) : 0;
                    if (id != playerId) continue;
                    Vector3 point = new Vector3(message.X, message.Y, message.Z);
                    ClearHands(execution.gameObject);
                    RemoteTransformInterpolator buffer = execution.GetComponent<RemoteTransformInterpolator>();
                    buffer?.ResetBuffer(); // discard the tombstone history before activating the revival anchor
                    execution.ReviveAt(point);
                    // Marks the seat as respawned in the local session so it agrees with the
                    // authority.
                    PlayerSessionManager.Resolve()?.Respawn(message.Seat);
                    execution.GetComponent<PlayerMovement>()?.Teleport(point);
                    // Reset, then publish one exact authoritative revival pose before normal extrapolation resumes.
                    buffer?.Push(message.CompletedAt, point, execution.transform.eulerAngles.y, Vector3.zero, 0);
                    // Removed only once applied, then the search ends for this player.
                    presentations.Remove(playerId);
                    break;
                }
            }
        }

        /// <summary>
        /// Empties whatever the revived player held, its tool, carried road tiles and loot, and is
        /// used by both the authority and the client paths.
        /// </summary>
        static void ClearHands(GameObject actor)
        {
            ResourceGatherer gatherer = actor.GetComponent<ResourceGatherer>();
            if (gatherer != null) gatherer.HeldTool = ToolType.None;
            actor.GetComponent<PlayerRoadTileCarry>()?.DropAll();
            actor.GetComponent<PlayerLootCarry>()?.Clear();
        }
    }
}
