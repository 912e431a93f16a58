// Stand-in for the game's dedicated server: WebSocket listener on 127.0.0.1, one binary message = one Envelope.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CallaDex.Network.Proto;

namespace CallaDex.DedicatedServerStandIn
{
    /// <summary>
    /// Accepts WebSocket connections at ws://127.0.0.1:port/ws and runs the rooms. Usable from a
    /// console (Program) or in-process from tests through Start/Stop.
    /// </summary>
    public sealed class StandInServer
    {
        public const uint ProtocolVersion = 1;
        public const string Path = "/ws";
        const int MaxMessageBytes = 256 * 1024;
        const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        readonly object gate = new object();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>(StringComparer.Ordinal);
        readonly List<Connection> connections = new List<Connection>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Random random = new Random();
        ulong nextClientId = 1;
        TcpListener listener;
        CancellationTokenSource lifetime;
        Task acceptLoop;
        int stopping;

        /// <summary>The port actually bound (Start(0) picks a free one).</summary>
        public int Port { get; private set; }
        public string Url => $"ws://127.0.0.1:{Port}{Path}";
        /// <summary>When set, a hello with another data version is rejected with DATA_VERSION_MISMATCH.</summary>
        public string DataVersion { get; set; }
        public uint PingIntervalMs { get; set; } = 5000;
        public int MaxPlayers { get; set; } = 4;
        /// <summary>Seconds a dropped member's seat is kept during a run for a resume.</summary>
        public double ResumeSeconds { get; set; } = 40;
        public TextWriter Log { get; set; }

        /// <summary>Server clock in seconds, sent in Pong and ServerWelcome.</summary>
        public double Now => clock.Elapsed.TotalSeconds;

        public void Start(int port)
        {
            if (listener != null) throw new InvalidOperationException("already started");
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            lifetime = new CancellationTokenSource();
            acceptLoop = AcceptLoopAsync(lifetime.Token);
            Write($"listening on {Url}");
        }

        public void Stop()
        {
            if (Interlocked.Exchange(ref stopping, 1) == 1 || listener == null) return;
            lifetime.Cancel();
            listener.Stop();
            List<Connection> open;
            lock (gate)
            {
                open = new List<Connection>(connections);
                connections.Clear();
                rooms.Clear();
            }
            foreach (var connection in open)
            {
                connection.Send(new Envelope { Disconnect = new Disconnect { Reason = DisconnectReason.ServerShutdown } });
                connection.Close();
            }
            try { acceptLoop?.Wait(TimeSpan.FromSeconds(2)); } catch (AggregateException) { }
            listener = null;
            stopping = 0;
            Write("stopped");
        }

        /// <summary>Codes of the rooms that are open now.</summary>
        public IReadOnlyList<string> RoomCodes
        {
            get { lock (gate) return new List<string>(rooms.Keys); }
        }

        /// <summary>
        /// Sends an envelope to one seated client, as the game's server does with the blocks this
        /// stand-in does not make itself (stage, world, shop, run state), given as its wire bytes.
        /// False if nobody has that seat.
        /// </summary>
        public bool SendTo(ulong clientId, byte[] message)
        {
            var envelope = Envelope.Parser.ParseFrom(message);
            lock (gate)
            {
                var connection = connections.Find(c => c.Member != null && c.Member.ClientId == clientId);
                connection?.Send(envelope);
                return connection != null;
            }
        }

        /// <summary>Cuts a client's socket without a Disconnect, as a lost link does.</summary>
        public bool Drop(ulong clientId)
        {
            Connection connection;
            lock (gate) connection = connections.Find(c => c.Member != null && c.Member.ClientId == clientId);
            connection?.Abort();
            return connection != null;
        }

        internal void Write(string line)
        {
            var log = Log;
            if (log == null) return;
            lock (log) log.WriteLine($"[server {Now,8:F2}] {line}");
        }

        async Task AcceptLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(token).ConfigureAwait(false);
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }
                _ = Task.Run(() => ServeAsync(client, token));
            }
        }

        async Task ServeAsync(TcpClient client, CancellationToken token)
        {
            client.NoDelay = true;
            var stream = client.GetStream();
            WebSocket socket;
            try
            {
                if (!await HandshakeAsync(stream, token).ConfigureAwait(false))
                {
                    client.Close();
                    return;
                }
                socket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions
                {
                    IsServer = true,
                    KeepAliveInterval = TimeSpan.FromSeconds(30)
                });
            }
            catch (Exception failure) when (failure is IOException || failure is OperationCanceledException || failure is SocketException)
            {
                client.Close();
                return;
            }

            var connection = new Connection(this, socket, client);
            lock (gate) connections.Add(connection);
            connection.StartWriter();
            try
            {
                await ReceiveLoopAsync(connection, token).ConfigureAwait(false);
            }
            catch (Exception failure) when (failure is IOException || failure is WebSocketException || failure is OperationCanceledException || failure is ObjectDisposedException)
            {
            }
            lock (gate)
            {
                connections.Remove(connection);
                Dropped(connection);
            }
            connection.Close();
        }

        // Reads the HTTP upgrade request byte by byte (so no frame byte is swallowed) and answers 101.
        static async Task<bool> HandshakeAsync(NetworkStream stream, CancellationToken token)
        {
            var header = new StringBuilder();
            var one = new byte[1];
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(10));
                while (header.Length < 8192)
                {
                    if (await stream.ReadAsync(one, 0, 1, timeout.Token).ConfigureAwait(false) != 1) return false;
                    header.Append((char)one[0]);
                    if (header.Length >= 4 && header.ToString(header.Length - 4, 4) == "\r\n\r\n") break;
                }
            }
            var lines = header.ToString().Split("\r\n");
            var request = lines[0].Split(' ');
            string key = null;
            bool upgrade = false;
            foreach (var line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                var name = line.Substring(0, colon).Trim();
                var value = line.Substring(colon + 1).Trim();
                if (name.Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase)) key = value;
                if (name.Equals("Upgrade", StringComparison.OrdinalIgnoreCase) && value.Equals("websocket", StringComparison.OrdinalIgnoreCase)) upgrade = true;
            }
            string path = request.Length >= 2 ? request[1].Split('?')[0] : string.Empty;
            string response;
            bool ok = request[0] == "GET" && path == Path && upgrade && !string.IsNullOrEmpty(key);
            if (ok)
            {
                var accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + HandshakeGuid)));
                response = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                           $"Sec-WebSocket-Accept: {accept}\r\n\r\n";
            }
            else
            {
                response = path == Path
                    ? "HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                    : "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
            }
            var bytes = Encoding.ASCII.GetBytes(response);
            await stream.WriteAsync(bytes, 0, bytes.Length, token).ConfigureAwait(false);
            return ok;
        }

        async Task ReceiveLoopAsync(Connection connection, CancellationToken token)
        {
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            while (connection.Socket.State == WebSocketState.Open && !token.IsCancellationRequested)
            {
                var result = await connection.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), token).ConfigureAwait(false);
                if (result.MessageType == WebSocketMessageType.Close) return;
                message.Write(buffer, 0, result.Count);
                if (message.Length > MaxMessageBytes)
                {
                    Write("message over 256 KiB, closing");
                    return;
                }
                if (!result.EndOfMessage) continue;
                var bytes = message.ToArray();
                message.SetLength(0);
                // Text frames are not part of the protocol.
                if (result.MessageType != WebSocketMessageType.Binary) continue;
                Envelope envelope;
                try
                {
                    envelope = Envelope.Parser.ParseFrom(bytes);
                }
                catch (Google.Protobuf.InvalidProtocolBufferException failure)
                {
                    Write($"unreadable envelope ({bytes.Length} bytes): {failure.Message}");
                    continue;
                }
                lock (gate)
                {
                    Handle(connection, envelope);
                }
                if (connection.Closing) return;
            }
        }

        // ─── protocol (runs under gate) ───

        void Handle(Connection connection, Envelope envelope)
        {
            switch (envelope.PayloadCase)
            {
                case Envelope.PayloadOneofCase.ClientHello:
                    if (connection.Member == null) Hello(connection, envelope.ClientHello);
                    return;
                case Envelope.PayloadOneofCase.Ping:
                    connection.Send(new Envelope
                    {
                        Pong = new Pong
                        {
                            Id = envelope.Ping.Id,
                            PingSenderTimeSeconds = envelope.Ping.SenderTimeSeconds,
                            ResponderTimeSeconds = Now
                        }
                    });
                    // A new seat gets its scene after the client's first ping, which it sends once it has taken
                    // the welcome: its menu hands the session off and loads the waiting room itself in that
                    // frame, so the directive finds the scene pending or showing.
                    var seated = connection.Member;
                    if (seated != null && !seated.SceneSent)
                    {
                        seated.SceneSent = true;
                        connection.Send(seated.Room.LoadSceneEnvelope());
                    }
                    return;
                case Envelope.PayloadOneofCase.Pong:
                    return;
            }

            var member = connection.Member;
            if (member == null)
            {
                Write($"{envelope.PayloadCase} before the hello, ignored");
                return;
            }
            var room = member.Room;
            switch (envelope.PayloadCase)
            {
                case Envelope.PayloadOneofCase.Disconnect:
                    Write($"client {member.ClientId} left ({envelope.Disconnect.Reason})");
                    connection.Member = null;
                    room.Remove(member, ChatNotice.Left);
                    connection.CloseAfterFlush();
                    DropIfEmpty(room);
                    return;
                case Envelope.PayloadOneofCase.SceneReady:
                    member.SceneId = envelope.SceneReady.SceneId;
                    member.SceneGeneration = envelope.SceneReady.Generation;
                    Write($"client {member.ClientId} ready in scene {envelope.SceneReady.SceneId} (generation {envelope.SceneReady.Generation})");
                    return;
                case Envelope.PayloadOneofCase.SceneFailed:
                    Write($"client {member.ClientId} failed scene {envelope.SceneFailed.SceneId} (generation {envelope.SceneFailed.Generation}): {envelope.SceneFailed.Detail}");
                    return;
                default:
                    if (!room.Handle(member, envelope))
                        Write($"{envelope.PayloadCase} from client {member.ClientId} not handled by the stand-in");
                    return;
            }
        }

        void Hello(Connection connection, ClientHello hello)
        {
            if (hello.ProtocolVersion != ProtocolVersion)
            {
                Reject(connection, RejectReason.ProtocolVersionMismatch, $"server protocol {ProtocolVersion}, client {hello.ProtocolVersion}");
                return;
            }
            if (DataVersion != null && !string.Equals(DataVersion, hello.DataVersion, StringComparison.Ordinal))
            {
                Reject(connection, RejectReason.DataVersionMismatch, $"server data {DataVersion}, client {hello.DataVersion}");
                return;
            }

            var code = (hello.RoomCode ?? string.Empty).Trim().ToUpperInvariant();
            if (!string.IsNullOrEmpty(hello.ResumeToken))
            {
                if (!rooms.TryGetValue(code, out var resumed) || !resumed.TryResume(hello.ResumeToken, connection, out var back))
                {
                    Reject(connection, RejectReason.RoomNotFound, "no seat for that resume token");
                    return;
                }
                Write($"client {back.ClientId} resumed in room {code}");
                Welcome(connection, back);
                connection.Send(resumed.LoadSceneEnvelope());
                return;
            }

            Room room;
            switch (hello.Intent)
            {
                case JoinIntent.Create:
                    room = new Room(this, NewRoomCode(), MaxPlayers);
                    rooms.Add(room.Code, room);
                    Write($"room {room.Code} created");
                    break;
                case JoinIntent.Join:
                    if (!rooms.TryGetValue(code, out room))
                    {
                        Reject(connection, RejectReason.RoomNotFound, $"no room {code}");
                        return;
                    }
                    if (room.Phase != RoomPhase.Waiting)
                    {
                        Reject(connection, RejectReason.GameInProgress, $"room {code} is in game");
                        return;
                    }
                    if (room.Count >= room.MaxPlayers)
                    {
                        Reject(connection, RejectReason.RoomFull, $"room {code} is full");
                        return;
                    }
                    break;
                default:
                    Reject(connection, RejectReason.Unspecified, "hello without an intent");
                    return;
            }

            var member = room.Add(nextClientId++, hello.DisplayName, NewToken(), connection);
            Write($"client {member.ClientId} ({member.DisplayName}) joined room {room.Code} at seat {member.Seat}");
            Welcome(connection, member);
            room.AnnounceJoin(member);
        }

        void Welcome(Connection connection, Member member)
        {
            var room = member.Room;
            connection.Member = member;
            connection.Send(new Envelope
            {
                ServerWelcome = new ServerWelcome
                {
                    ClientId = member.ClientId,
                    RoomCode = room.Code,
                    Room = room.Snapshot(),
                    SceneId = room.SceneId,
                    ProtocolVersion = ProtocolVersion,
                    ServerTimeSeconds = Now,
                    PingIntervalMs = PingIntervalMs,
                    MaxPlayers = (uint)room.MaxPlayers,
                    ResumeToken = member.ResumeToken
                }
            });
        }

        void Reject(Connection connection, RejectReason reason, string detail)
        {
            Write($"reject {reason}: {detail}");
            connection.Send(new Envelope { Reject = new Reject { Reason = reason, Detail = detail } });
            connection.CloseAfterFlush();
        }

        // A socket that ended without a Disconnect envelope: the seat is kept for a resume during a run.
        void Dropped(Connection connection)
        {
            var member = connection.Member;
            if (member == null || member.Connection != connection) return;
            connection.Member = null;
            var room = member.Room;
            if (room.Phase == RoomPhase.InGame && ResumeSeconds > 0)
            {
                Write($"client {member.ClientId} dropped; seat kept {ResumeSeconds:F0} s for a resume");
                member.Connection = null;
                _ = ExpireSeatAsync(member);
                return;
            }
            Write($"client {member.ClientId} dropped");
            room.Remove(member, ChatNotice.Left);
            DropIfEmpty(room);
        }

        async Task ExpireSeatAsync(Member member)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(ResumeSeconds), lifetime.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            lock (gate)
            {
                if (member.Connection != null || !member.Room.Contains(member)) return;
                Write($"client {member.ClientId} did not resume");
                member.Room.Remove(member, ChatNotice.Left);
                DropIfEmpty(member.Room);
            }
        }

        void DropIfEmpty(Room room)
        {
            if (room.Count > 0 || !rooms.Remove(room.Code)) return;
            Write($"room {room.Code} closed");
        }

        string NewRoomCode()
        {
            const string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            while (true)
            {
                var code = new char[6];
                for (int i = 0; i < code.Length; i++) code[i] = alphabet[random.Next(alphabet.Length)];
                var text = new string(code);
                if (!rooms.ContainsKey(text)) return text;
            }
        }

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    }
}
