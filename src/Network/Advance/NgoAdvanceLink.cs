/*
 * Carries protobuf Envelope messages between the host and clients over one Netcode for GameObjects
 * named message. Start registers the handler; on the server it also creates the AdvanceAuthority
 * and hooks the connect and disconnect callbacks. Stop undoes all of this. Clients send requests
 * with SendToAuthority, and the host raises them as RequestReceived. The host pushes authority
 * state with Broadcast and SendTo, and receivers apply it to Session before raising Received. Each
 * remote client first gets a catch-up set from Welcome, once per connection, and the static
 * Listening map lets other code find the active link for a NetworkManager.
 */
using System;
using System.Collections.Generic;
using CallaDex.BattleRules.Runtime;
using CallaDex.Core;
using CallaDex.Network.Proto;
using Google.Protobuf;
using CallaDex.QA.Runtime;
using Unity.Collections;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace CallaDex.Network.Advance
{
    public sealed class NgoAdvanceLink : IAdvanceLink
    {
        public const string MessageName = "dravivan.advance";
        /// <summary>
        /// Sequenced delivery keeps Welcome's documents ahead of the envelope sent right after
        /// them, and fragmentation allows envelopes larger than one packet.
        /// </summary>
        public const NetworkDelivery Delivery = NetworkDelivery.ReliableFragmentedSequenced;
        public static void ConfigureTransport(UnityTransport transport)
        {
            if (transport != null)
            {
                // Only raises the queue size to at least 512; a larger existing setting is kept.
                transport.MaxPacketQueueSize = Math.Max(transport.MaxPacketQueueSize, 512);
            }
        }

        readonly NetworkManager netcode;
        readonly List<ulong> targets = new List<ulong>();
        /// <summary>
        /// Client ids that have already had their catch-up documents; cleared on disconnect and on
        /// Stop.
        /// </summary>
        readonly HashSet<ulong> welcomed = new HashSet<ulong>();
        /// <summary>
        /// One link per NetworkManager; a later Start on the same manager replaces the entry.
        /// </summary>
        static readonly Dictionary<NetworkManager, NgoAdvanceLink> Listening = new Dictionary<NetworkManager, NgoAdvanceLink>();

        CustomMessagingManager registeredOn;
        bool started;
        /// <summary>
        /// Static, so the warning about broadcasting from a client is logged once per process, not
        /// once per link.
        /// </summary>
        static bool warnedBroadcastFromClient;

        /// <summary>결과·지속 효과를 저장한 런 문서.</summary>
        public AdvanceSession Session { get; } = new AdvanceSession();

        public NgoAdvanceLink(NetworkManager netcode)
        {
            if (netcode == null) throw new ArgumentNullException(nameof(netcode));
            this.netcode = netcode;
        }

        /// <summary>
        /// 참가자에게 <c>AdvanceRunState</c> 를 보낼 때 참가자 번호와 문서 버전을 알린다.
        /// </summary>
        public event Action<ulong, uint> RunStateSent;

        void NoteRunState(ulong clientId, Envelope envelope)
        {
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.RunState)
            {
                RunStateSent?.Invoke(AdvancePlayerId.FromNgo(clientId), envelope.RunState.Version);
            }
        }

        /// <summary>이 NetworkManager 에서 듣고 있는 활성 링크를 돌려준다. 없으면 null.</summary>
        public static NgoAdvanceLink For(NetworkManager netcode)
        {
            // Returns null when the registered link has been stopped or the manager is no longer
            // listening.
            return netcode != null && Listening.TryGetValue(netcode, out NgoAdvanceLink link) && link.IsActive ? link : null;
        }

        // Domain Reload 가 꺼져 있으면 정적 목록이 이전 실행에서 남으므로 지운다.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetListening()
        {
            Listening.Clear();
        }

        /// <summary>메시지를 듣기 시작한다.</summary>
        public bool Start()
        {
            // Calling again after a successful start does nothing.
            if (started) return true;
            var manager = netcode.CustomMessagingManager;
            // Before netcode has started there is no messaging manager, so this returns false and
            // Start can be tried again later.
            if (manager == null)
            {
                Debug.LogWarning($"{nameof(NgoAdvanceLink)}: NGO 가 아직 시작되지 않아 고도화 메시지를 들을 수 없다.");
                return false;
            }
            manager.RegisterNamedMessageHandler(MessageName, HandleNamedMessage);
            registeredOn = manager;
            started = true;
            Listening[netcode] = this;
            if (netcode.IsServer)
            {
                // Only the server gets an Authority, and the lambda reads server time each time
                // the authority asks for it.
                Authority = new AdvanceAuthority(this, () => SimulationTime.Server(netcode.ServerTime.Time));
                netcode.OnClientConnectedCallback += HandleClientConnected;
                netcode.OnClientDisconnectCallback += HandleClientDisconnected;
            }
            return true;
        }

        public void Stop()
        {
            if (!started) return;
            started = false;
            // Removes the registry entry only if it still points at this link, so a newer link on
            // the same manager stays findable.
            if (Listening.TryGetValue(netcode, out NgoAdvanceLink owner) && ReferenceEquals(owner, this))
            {
                Listening.Remove(netcode);
            }
            // Removing handlers that were never added, as on a client, has no effect.
            netcode.OnClientConnectedCallback -= HandleClientConnected;
            netcode.OnClientDisconnectCallback -= HandleClientDisconnected;
            registeredOn?.UnregisterNamedMessageHandler(MessageName);
            registeredOn = null;
            Authority = null;
            welcomed.Clear();
            // Session is cleared too, so a restarted link begins with no stored documents.
            Session.Clear();
        }

        public bool IsActive => started && netcode != null && netcode.IsListening;
        public bool IsAuthority => netcode != null && netcode.IsServer;
        /// <summary>
        /// Returns 0 when the link is not active.
        /// </summary>
        public ulong LocalPlayerId => IsActive ? AdvancePlayerId.FromNgo(netcode.LocalClientId) : 0;
        public AdvanceAuthority Authority { get; private set; }

        /// <summary>호스트에서 참가자의 요청을 보낸 사람 번호와 함께 알린다.</summary>
        public event Action<ulong, Envelope> RequestReceived;

        /// <summary>호스트가 보낸 권위 상태만 날아온다.</summary>
        public event Action<Envelope> Received;

        public void SendToAuthority(Envelope envelope)
        {
            if (envelope == null || !IsActive) return;
            if (IsAuthority)
            {
                // On the host, its own request skips the network and is tagged with the current QA
                // epoch, which a remote request would carry in its message.
                DeliverRequest(AdvancePlayerId.FromNgo(netcode.LocalClientId), envelope, QaGameplayGate.Epoch(netcode));
            }
            else
            {
                // A client's request goes only to the server; the host answers through Broadcast
                // or SendTo.
                Send(NetworkManager.ServerClientId, envelope);
            }
        }

        public void Broadcast(Envelope envelope)
        {
            if (envelope == null || !IsActive) return;
            if (!IsAuthority)
            {
                if (!warnedBroadcastFromClient)
                {
                    warnedBroadcastFromClient = true;
                    Debug.LogWarning($"{nameof(NgoAdvanceLink)}: 참가자는 고도화 상태를 방송하지 않는다({envelope.PayloadCase}). 호스트만 보낸다.");
                }
                return;
            }
            targets.Clear();
            // The host's own id is skipped here and served by Deliver below; the target list is
            // reused across calls.
            foreach (ulong clientId in netcode.ConnectedClientsIds)
            {
                if (clientId != netcode.LocalClientId)
                {
                    // A client not yet welcomed gets its catch-up documents before this envelope,
                    // so they reach it first.
                    Welcome(clientId, envelope);
                    NoteRunState(clientId, envelope);
                    targets.Add(clientId);
                }
            }
            if (targets.Count > 0)
            {
                Send(targets, envelope);
            }
            NoteRunState(netcode.LocalClientId, envelope);
            // Local delivery runs after the remote sends and goes through the same Session checks
            // as on a client.
            Deliver(envelope); // 호스트 자신에게도 닿게 한다
        }

        public void SendTo(ulong playerId, Envelope envelope)
        {
            if (envelope == null || !IsActive || !IsAuthority) return;
            // Ids that do not map to a netcode client are dropped without a message.
            if (!AdvancePlayerId.TryToNgo(playerId, out ulong ngoId)) return;
            if (ngoId == netcode.LocalClientId)
            {
                NoteRunState(ngoId, envelope);
                Deliver(envelope);
            }
            else
            {
                // 지연 입장 참가자는 연결 시점에 현재 문서를 받지 못했을 수 있다. 첫 대상 전송 직전에
                // 기준 문서를 먼저 보낸다.
                Welcome(ngoId, envelope);
                NoteRunState(ngoId, envelope);
                Send(ngoId, envelope);
            }
        }

        void HandleClientConnected(ulong clientId)
        {
            if (clientId == netcode.LocalClientId) return;
            // 새 참가자에게 현재 권위 상태를 보낸다.
            Welcome(clientId, null);
        }

        void HandleClientDisconnected(ulong clientId)
        {
            // Forgetting the id lets the same id get a fresh catch-up set if it connects again.
            welcomed.Remove(clientId);
            Authority?.ForgetMovementBuffs(AdvancePlayerId.FromNgo(clientId));
        }

        void Welcome(ulong clientId, Envelope next)
        {
            // 클라이언트마다 한 번만 보낸다. 곧 보낼 문서가 런 문서 자체면 그 문서를 먼저 보낸다.
            if (!welcomed.Add(clientId)) return;
            // The run document goes first, so the client has the run before the state below,
            // which it takes only within a run.
            bool nextIsRunState = next != null && next.PayloadCase == Envelope.PayloadOneofCase.RunState;
            // When the envelope about to go out is itself a run state, it serves as the run
            // document; otherwise the authority's current run state is used. Nothing is sent if
            // there is none.
            var document = nextIsRunState ? next : Authority?.CurrentRunState();
            if (document != null)
            {
                NoteRunState(clientId, document);
                Send(clientId, document);
            }

            // Progress, bombs, movement buffs and king mood effects follow the run document in
            // this order, and each is skipped when null.
            if (Session.ChallengeProgress != null)
            {
                Send(clientId, new Envelope { ChallengeProgress = Session.ChallengeProgress.Clone() });
            }

            var bombs = Authority?.CurrentBombs();
            if (bombs != null)
            {
                Send(clientId, bombs);
            }

            var movementBuffs = Authority?.CurrentMovementBuffs();
            if (movementBuffs != null)
            {
                Send(clientId, movementBuffs);
            }

            var kingMoodEffects = Authority?.CurrentKingMoodEffects();
            if (kingMoodEffects != null)
            {
                Send(clientId, kingMoodEffects);
            }
        }

        void HandleNamedMessage(ulong senderClientId, FastBufferReader reader)
        {
            Envelope envelope;
            ulong qaEpoch = 0UL;
            try
            {
                // QA 실행에서 참가자가 보낸 요청은 앞에 QA 세대를 싣는다.
                if (RuntimeLaunch.IsQa && IsAuthority)
                {
                    // The epoch prefix is read only by a host in a QA run. This matches Send,
                    // which writes it only from clients in a QA run.
                    reader.ReadValueSafe(out qaEpoch, default(FastBufferWriter.ForPrimitives));
                }
                // The envelope bytes carry their own length prefix, and any read or parse failure
                // drops the message with a warning.
                reader.ReadValueSafe(out byte[] bytes, default(FastBufferWriter.ForPrimitives));
                envelope = Envelope.Parser.ParseFrom(bytes);
            }
            catch (Exception exception)
            {
                Debug.LogWarning($"{nameof(NgoAdvanceLink)}: {senderClientId} 가 보낸 고도화 봉투를 읽지 못해 버린다 — {exception.Message}");
                return;
            }
            if (IsAuthority)
            {
                // On the host, every inbound message is treated as a request from its sender, and
                // DeliverRequest filters out other payload kinds.
                DeliverRequest(AdvancePlayerId.FromNgo(senderClientId), envelope, qaEpoch);
                return;
            }
            // 권위 상태 인바운드는 서버 송신자만 받아들인다.
            if (senderClientId != NetworkManager.ServerClientId) return;
            Deliver(envelope);
        }

        void DeliverRequest(ulong senderPlayerId, Envelope envelope, ulong qaEpoch = 0UL)
        {
            // Payload kinds that are not requests are ignored.
            if (!AdvancePayloads.IsRequest(envelope.PayloadCase)) return;
            // In QA runs every request except ChallengeChunkReady must pass the QA gate for its
            // epoch.
            if (RuntimeLaunch.IsQa
                && envelope.PayloadCase != Envelope.PayloadOneofCase.ChallengeChunkReady)
            {
                bool ownAuthority = senderPlayerId == AdvancePlayerId.FromNgo(netcode.LocalClientId);
                if (!QaGameplayGate.Accept(netcode, qaEpoch, ownAuthority)) return;
            }
            try
            {
                // An exception from a subscriber is logged instead of escaping into the netcode
                // callback. Subscribers after the one that threw are skipped for this envelope.
                RequestReceived?.Invoke(senderPlayerId, envelope);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        void Deliver(Envelope envelope)
        {
            // Only authority payload kinds are applied or raised.
            if (!AdvancePayloads.IsFromAuthority(envelope.PayloadCase)) return;
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.RunState)
            {
                // The run state is applied without checking a result and is always raised. The
                // next four kinds are raised only if Session accepts them.
                Session.Apply(envelope.RunState);
            }
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.ChallengeProgress
                && !Session.ApplyChallengeProgress(envelope.ChallengeProgress))
            {
                return; // 적용되지 않은 진척은 알리지 않는다
            }
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.EffectsState
                && !Session.ApplyEffects(envelope.EffectsState))
            {
                return; // 적용되지 않은 지속 효과 문서는 알리지 않는다
            }
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.KingMoodEffects
                && !Session.ApplyKingMoodEffects(envelope.KingMoodEffects))
            {
                return; // 적용되지 않은 왕 기분 효과는 알리지 않는다
            }
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.PardonState
                && !Session.ApplyPardons(envelope.PardonState, SimulationTime.unscaledTimeAsDouble))
            {
                return; // 적용되지 않은 면제 상태는 알리지 않는다
            }
            try
            {
                Received?.Invoke(envelope);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        void Send(ulong clientId, Envelope envelope)
        {
            var manager = netcode.CustomMessagingManager;
            if (manager == null) return;
            var bytes = envelope.ToByteArray();
            // Leaves room for the envelope, its length prefix and the optional epoch.
            using (var writer = new FastBufferWriter(bytes.Length + sizeof(int) + sizeof(ulong), Allocator.Temp))
            {
                // QA 실행에서 참가자가 보내는 요청은 앞에 QA 세대를 붙인다.
                if (RuntimeLaunch.IsQa && !IsAuthority)
                {
                    ulong epoch = QaGameplayGate.Epoch(netcode);
                    writer.WriteValueSafe(epoch, default(FastBufferWriter.ForPrimitives));
                }
                writer.WriteValueSafe(bytes, default(FastBufferWriter.ForPrimitives));
                manager.SendNamedMessage(MessageName, clientId, writer, Delivery);
            }
        }

        void Send(IReadOnlyList<ulong> clientIds, Envelope envelope)
        {
            var manager = netcode.CustomMessagingManager;
            if (manager == null) return;
            var bytes = envelope.ToByteArray();
            // There is no room for an epoch, because this overload is only used by Broadcast,
            // which runs on the host.
            using (var writer = new FastBufferWriter(bytes.Length + sizeof(int), Allocator.Temp))
            {
                writer.WriteValueSafe(bytes, default(FastBufferWriter.ForPrimitives));
                manager.SendNamedMessage(MessageName, clientIds, writer, Delivery);
            }
        }
    }
}
