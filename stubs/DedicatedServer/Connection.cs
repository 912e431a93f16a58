// Stand-in for the game's dedicated server: one client's WebSocket with an ordered send queue.
using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using CallaDex.Network.Proto;
using Google.Protobuf;

namespace CallaDex.DedicatedServerStandIn
{
    sealed class Connection
    {
        readonly StandInServer server;
        readonly TcpClient client;
        readonly Channel<byte[]> outgoing = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
        uint seq;
        int closed;
        Task writer = Task.CompletedTask;

        public Connection(StandInServer server, WebSocket socket, TcpClient client)
        {
            this.server = server;
            this.client = client;
            Socket = socket;
        }

        public WebSocket Socket { get; }
        /// <summary>The seat this socket speaks for; null before the welcome and after leaving.</summary>
        public Member Member { get; set; }
        public bool Closing { get; private set; }

        public void StartWriter() => writer = Task.Run(WriteLoopAsync);

        // One Envelope per binary message, numbered per connection like the client does.
        public void Send(Envelope envelope)
        {
            if (Closing) return;
            envelope.Seq = ++seq;
            envelope.Reliable = true;
            outgoing.Writer.TryWrite(envelope.ToByteArray());
        }

        /// <summary>Sends what is queued, then closes the socket.</summary>
        public void CloseAfterFlush()
        {
            Closing = true;
            outgoing.Writer.TryComplete();
        }

        public void Close()
        {
            CloseAfterFlush();
            if (Interlocked.Exchange(ref closed, 1) == 1) return;
            _ = Task.Run(async () =>
            {
                // The writer flushes the last envelopes (a Reject, a Disconnect) first.
                await Task.WhenAny(writer, Task.Delay(1000)).ConfigureAwait(false);
                try
                {
                    if (Socket.State == WebSocketState.Open || Socket.State == WebSocketState.CloseReceived)
                    {
                        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                        await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token).ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                }
                Socket.Dispose();
                client.Close();
            });
        }

        /// <summary>Ends the TCP link at once, with no close handshake.</summary>
        public void Abort()
        {
            Socket.Abort();
            client.Close();
        }

        async Task WriteLoopAsync()
        {
            try
            {
                await foreach (var bytes in outgoing.Reader.ReadAllAsync().ConfigureAwait(false))
                {
                    if (Socket.State != WebSocketState.Open) break;
                    await Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None).ConfigureAwait(false);
                }
            }
            catch (Exception failure) when (failure is WebSocketException || failure is ObjectDisposedException || failure is System.IO.IOException)
            {
                server.Write($"send failed: {failure.Message}");
            }
            if (Closing) Close();
        }
    }
}
