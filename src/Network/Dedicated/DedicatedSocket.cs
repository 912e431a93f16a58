/*
 * Wraps one ClientWebSocket for a single connection. ConnectAsync opens the socket and starts two
 * background loops that share the lifetime token. The receive loop joins frames into whole binary
 * messages of at most 256 KiB and raises OnBytes for each one. The write loop sends whatever Send
 * has queued, each payload as one binary message. A failed connect, a peer close, an oversize
 * message, a read or write error and CloseAsync all report through RaiseClosed, which passes on
 * only the first reason. An instance connects once.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// One client-to-dedicated-server WebSocket, stripped to what it needs:
    /// connect, hand over whole messages, surface closure.
    /// </summary>
    public sealed class DedicatedSocket : IDisposable
    {
        /// <summary>
        /// A message may span many 8 KiB reads. Example: 32 full reads make 262,144 bytes, exactly
        /// the cap, and one more byte ends the connection.
        /// </summary>
        private const int ReceiveChunkBytes = 8 * 1024;
        private const int MaxMessageBytes = 256 * 1024;

        private readonly ConcurrentQueue<byte[]> outgoing = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Released once per queued payload; the write loop drains the whole queue on each wake, so
        /// later wakes may find it empty.
        /// </summary>
        private readonly SemaphoreSlim outgoingSignal = new SemaphoreSlim(0);
        private ClientWebSocket socket;
        private CancellationTokenSource lifetime;
        /// <summary>
        /// Set to 1 by the first RaiseClosed; later calls see the 1 and return.
        /// </summary>
        private int closedOnce;

        /// <summary>One complete protocol message. Called from a worker thread;
        /// the consumer owns the hop onto the main thread.</summary>
        public event Action<byte[]> OnBytes;

        /// <summary>The reason the endpoint gave, or empty on a clean close.
        /// Called from a worker thread.</summary>
        public event Action<string> OnClosed;

        public bool IsOpen { get { return socket != null && socket.State == WebSocketState.Open; } }

        /// <summary>Completes once the socket is open and the pumps are
        /// running. Throws whatever made it fail; the caller tears down.</summary>
        public async Task ConnectAsync(Uri uri, CancellationToken token)
        {
            // Reuse is refused; a closed connection needs a new instance.
            if (socket != null) throw new InvalidOperationException("이미 쓰인 소켓이다. 새로 만들어 쓴다.");
            socket = new ClientWebSocket();
            lifetime = new CancellationTokenSource();
            try
            {
                await socket.ConnectAsync(uri, token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The reason depends on whether the caller's token was cancelled, which the
                // message treats as a timeout; the exception is still rethrown to the caller.
                RaiseClosed(token.IsCancellationRequested ? "제한 시간 안에 서버에 붙지 못했다." : "서버에 붙지 못했다: " + ex.Message);
                throw;
            }
            // The loops run on the lifetime token, not the connect token, so cancelling the
            // connect token afterwards does not stop them; they are started and not awaited.
            var running = lifetime.Token;
            Task.Run(() => ReceiveLoopAsync(running));
            Task.Run(() => WriteLoopAsync(running));
        }

        /// <summary>Queued, not blocking, so sending does not stall the frame.
        /// Dropped once the socket is closing.</summary>
        public void Send(byte[] payload)
        {
            // Null or empty payloads are dropped silently, as is any send before connect or after
            // the lifetime is cancelled.
            if (payload == null || payload.Length == 0) return;
            if (lifetime == null || lifetime.IsCancellationRequested) return;
            outgoing.Enqueue(payload);
            outgoingSignal.Release();
        }

        /// <summary>Lets what is already queued reach the wire, asks the peer
        /// to close, then stops. Bounded so a slow network cannot hold an
        /// application quit.</summary>
        public async Task CloseAsync(TimeSpan flushBudget)
        {
            var current = socket;
            if (current == null) return;
            try
            {
                // Waits up to the budget for the queue to empty, then gives the close handshake a
                // fresh budget, so the call can take about twice the budget.
                await DrainOutgoingAsync(flushBudget).ConfigureAwait(false);
                if (current.State == WebSocketState.Open)
                {
                    using (var closing = new CancellationTokenSource(flushBudget))
                    {
                        await current.CloseOutputAsync(WebSocketCloseStatus.NormalClosure,
                            string.Empty, closing.Token).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
                // Leaving anyway.
            }
            finally
            {
                // Raised before cancelling, so an empty reason reaches listeners unless another
                // path reported first; cancelling then stops both loops, and their own later
                // reports are ignored.
                RaiseClosed(string.Empty);
                if (lifetime != null) lifetime.Cancel();
            }
        }

        public void Dispose()
        {
            // Cancels before disposing so the loops see cancellation; a later Send finds no
            // lifetime and drops its payload.
            if (lifetime != null)
            {
                lifetime.Cancel();
                lifetime.Dispose();
                lifetime = null;
            }
            if (socket != null)
            {
                socket.Dispose();
                socket = null;
            }
            outgoingSignal.Dispose();
        }

        private async Task DrainOutgoingAsync(TimeSpan budget)
        {
            var deadline = DateTime.UtcNow + budget;
            // Polls every 5 ms and watches only the queue, so a payload already dequeued may still
            // be inside SendAsync when this returns.
            while (!outgoing.IsEmpty && DateTime.UtcNow < deadline)
            {
                await Task.Delay(5).ConfigureAwait(false);
            }
        }

        private async Task ReceiveLoopAsync(CancellationToken token)
        {
            var buffer = new byte[ReceiveChunkBytes];
            var assembly = new MemoryStream();
            var reason = string.Empty;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var step = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token).ConfigureAwait(false);
                    if (step.MessageType == WebSocketMessageType.Close)
                    {
                        reason = DescribeClose(step);
                        break;
                    }
                    if (step.MessageType != WebSocketMessageType.Binary)
                    {
                        // Not a binary frame: drop what was assembled so far.
                        assembly.SetLength(0);
                        continue;
                    }
                    // Checked before writing, so the assembled message never grows past
                    // MaxMessageBytes.
                    if (assembly.Length + step.Count > MaxMessageBytes)
                    {
                        reason = string.Format("서버가 보낸 메시지가 상한({0}바이트)을 넘었다.", MaxMessageBytes);
                        break;
                    }
                    assembly.Write(buffer, 0, step.Count);
                    if (step.EndOfMessage)
                    {
                        var payload = assembly.ToArray();
                        assembly.SetLength(0);
                        // OnBytes runs on this loop's thread, so the next read waits until every
                        // handler has returned.
                        if (OnBytes != null) OnBytes(payload);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Our own shutdown.
            }
            catch (Exception ex)
            {
                // Any other failure supplies its message as the reason; cancellation leaves the
                // reason empty, which reports as a clean close.
                reason = ex.Message;
            }
            finally
            {
                assembly.Dispose();
                RaiseClosed(reason);
            }
        }

        private async Task WriteLoopAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Blocks until Send signals; cancellation throws here and ends the loop
                    // quietly.
                    await outgoingSignal.WaitAsync(token).ConfigureAwait(false);
                    byte[] payload;
                    while (outgoing.TryDequeue(out payload))
                    {
                        await socket.SendAsync(new ArraySegment<byte>(payload), WebSocketMessageType.Binary,
                            endOfMessage: true, cancellationToken: token).ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Our own shutdown.
            }
            catch (Exception ex)
            {
                // A send failure reports closure but does not cancel the lifetime, so the receive
                // loop keeps reading.
                RaiseClosed(ex.Message);
            }
        }

        private static string DescribeClose(WebSocketReceiveResult result)
        {
            // A normal closure is clean and gives an empty reason; otherwise the peer's
            // description is preferred over a message built from the status code.
            if (result.CloseStatus == WebSocketCloseStatus.NormalClosure) return string.Empty;
            if (!string.IsNullOrEmpty(result.CloseStatusDescription)) return result.CloseStatusDescription;
            return string.Format("서버가 연결을 닫았다({0}).", result.CloseStatus);
        }

        private void RaiseClosed(string reason)
        {
            // Exchange lets the first caller on any thread win, and a null reason becomes empty.
            if (Interlocked.Exchange(ref closedOnce, 1) != 0) return;
            if (OnClosed != null) OnClosed(reason ?? string.Empty);
        }
    }
}
