/*
 * Wraps a text-mode MessageWebSocket so that incoming messages, read errors and the close
 * notification, which arrive as events, become results in a queue that callers pull with
 * ReceiveAsync. Instances come only from ConnectAsync, which builds the socket, connects it, and
 * disposes it again if connecting fails. Sends go through one DataWriter bound to the socket's
 * output stream. After Dispose, a volatile flag makes both event handlers return without queueing
 * anything.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using DravoNia.Logging;

namespace DravoNia.Foundation
{
    public sealed class QueuedWebSocket : IDisposable
    {
        private volatile bool _isDisposed = false;

        private readonly MessageWebSocket _webSocket;
        private readonly DataWriter _writer;
        private readonly AsyncWaitableQueue<QueuedWebSocketReceiveResult> _receivedQueue;

        private QueuedWebSocket()
        {
            _webSocket = new MessageWebSocket();
            // Utf8 makes outgoing messages text frames; binary messages can still arrive and are
            // dropped in WebSocketReceived.
            _webSocket.Control.MessageType = SocketMessageType.Utf8;
            _receivedQueue = new AsyncWaitableQueue<QueuedWebSocketReceiveResult>();

            var writer = new DataWriter(_webSocket.OutputStream);
            writer.UnicodeEncoding = UnicodeEncoding.Utf8;
            _writer = writer;

            // The handlers are attached before connecting, so events raised once the connection is
            // open are not missed.
            _webSocket.MessageReceived += WebSocketReceived;
            _webSocket.Closed += WebSocketClosed;
        }

        public async Task SendAsync(string message, CancellationToken cancellationToken)
        {
            _writer.WriteString(message);
            // WriteString only fills the writer's buffer; StoreAsync pushes that buffer to the
            // socket, and AsTask lets the token cancel the wait.
            await _writer.StoreAsync().AsTask(cancellationToken);
        }

        public async Task<WaitResult<QueuedWebSocketReceiveResult>> ReceiveAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            // The timeout and token go to the queue unchanged; the result comes straight from the
            // queue's dequeue.
            return await _receivedQueue.DequeueAsync(millisecondsTimeout, cancellationToken);
        }

        private async Task InitializeAsync(Uri uri, CancellationToken cancellationToken)
        {
            // 接続する
            await _webSocket.ConnectAsync(uri).AsTask(cancellationToken);
        }

        private void WebSocketClosed(IWebSocket sender, WebSocketClosedEventArgs args)
        {
            if (_isDisposed) { return; }

            Log.InfoFormat(Log.Current(), "WebSocket closed. Code={0}, Reason={1}", args.Code, args.Reason);

            // The shared Close value is queued so that a receiver waiting on the queue learns the
            // connection ended.
            _receivedQueue.Enqueue(QueuedWebSocketReceiveResult.Close);
        }

        private string ReadReceivedText(MessageWebSocketMessageReceivedEventArgs args)
        {
            using (var reader = args.GetDataReader())
            {
                reader.UnicodeEncoding = UnicodeEncoding.Utf8;
                // Reads the whole buffered message as one UTF-8 string; the using block disposes
                // the reader afterwards.
                var message = reader.ReadString(reader.UnconsumedBufferLength);
                Log.Debug(message);
                return message;
            }
        }

        private void WebSocketReceived(MessageWebSocket sender, MessageWebSocketMessageReceivedEventArgs args)
        {
            if (_isDisposed) { return; }

            if (args.MessageType == SocketMessageType.Binary)
            {
                Log.Warn("WebSocket binary message received.");
                return;
            }

            string text;
            try
            {
                // A read failure is not thrown out of the event handler but queued as an Error
                // result, so the receiver sees it on its next ReceiveAsync.
                text = ReadReceivedText(args);
            }
            catch (Exception e)
            {
                Log.Warn(e);
                _receivedQueue.Enqueue(QueuedWebSocketReceiveResult.AsError(e));
                return;
            }

            _receivedQueue.Enqueue(QueuedWebSocketReceiveResult.AsText(text));
        }

        public void Dispose()
        {
            // 二重 Dispose をしても害は出ないから大丈夫。
            if (_isDisposed) { return; }

            // Set before the socket is closed, so events raised during teardown are ignored
            // instead of queued.
            _isDisposed = true;

            try
            {
                // Detaching first stops the writer's disposal from closing the socket's output
                // stream before Close below; each step has its own catch so a failure is logged
                // and the later steps still run.
                _writer.DetachStream();
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }

            try
            {
                _writer.Dispose();
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }

            try
            {
                // 1000 is the normal-closure status code in the WebSocket protocol.
                _webSocket.Close(1000, "Closed due to user request.");
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }

            try
            {
                _webSocket.Dispose();
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        public static async Task<QueuedWebSocket> ConnectAsync(Uri uri, CancellationToken cancellationToken)
        {
            var connection = new QueuedWebSocket();
            try
            {
                await connection.InitializeAsync(uri, cancellationToken);
            }
            catch (Exception)
            {
                // The half-built instance is disposed before the exception is rethrown, so the
                // caller never receives a socket that failed to connect.
                connection.Dispose();
                throw;
            }
            return connection;
        }
    }
}
