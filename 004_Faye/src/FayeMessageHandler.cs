/*
 * Parses Faye messages that arrive as WebSocket text, routes each one by its "channel" field to
 * optional async callbacks, and keeps connection state between calls. HandleReceivedMessageAsync
 * reads the UTF-8 payload and passes a single JSON object, or each element of an array, to
 * HandleReveivedMessageAsync, which picks a per-channel handler. The handshake handler stores the
 * client id and keep-alive interval, then signals the shared connection event that
 * WaitForConnected blocks on. Subscribe and unsubscribe replies maintain the set of channels that
 * later data messages are matched against. Clear resets state for reuse, and Dispose ends it for
 * good.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.Web;
using DravoNia.Foundation;
using DravoNia.Logging;


namespace Faye
{

	internal sealed class FayeMessageHandler : IDisposable
	{
		// MARK: - Private Read-Only Instance Fields

		private readonly object _syncRoot;
		/// <summary>
		/// Channel names are added on every subscribe reply and removed on unsubscribe; data
		/// messages on channels not in this set are logged and dropped.
		/// </summary>
		private readonly HashSet<string> _openSubscriptions;
		/// <summary>
		/// GetConnectionEvent hands out Share() of this under the lock, and callers dispose that
		/// share in a using block.
		/// </summary>
		private readonly IShared<FayeConnectionEvent> _connectionEvent;


		// MARK: - Private Instance Fields

		private volatile bool _isDisposed;
		private string _clientId;
		/// <summary>
		/// Stays 0 until a successful handshake, so CheckAlive returns false before then, because
		/// elapsed time is never below 0.
		/// </summary>
		private double _keepAliveIntervalSeconds;
		/// <summary>
		/// Refreshed by successful handshake and connect replies; CheckAlive measures from it.
		/// </summary>
		private DateTimeOffset _lastKeepAliveTimestamp;


		// MARK: - Public Instance Delegate Properties

		public Func<FayeHandshakeMessageArgs, CancellationToken, Task> OnHandshakeMessageReceivedAsync { get; set; }
		public Func<FayeConnectionMessageArgs, CancellationToken, Task> OnConnectMessageReceivedAsync { get; set; }
		public Func<FayeConnectionMessageArgs, CancellationToken, Task> OnDisconnectMessageReceivedAsync { get; set; }
		public Func<FayeSubscriptionMessageArgs, CancellationToken, Task> OnSubscribeMessageReceivedAsync { get; set; }
		public Func<FayeSubscriptionMessageArgs, CancellationToken, Task> OnUnsubscribeMessageReceivedAsync { get; set; }
		public Func<FayeChannelMessageArgs, CancellationToken, Task> OnChannelMessageReceivedAsync { get; set; }


		// MARK: - Construction

		public FayeMessageHandler()
		{
			this._syncRoot = new object();
			this._openSubscriptions = new HashSet<string>();
			this._connectionEvent = Shared.MakeShare(new FayeConnectionEvent());
		}


		// MARK: - IDisposable

		public void Dispose()
		{
			lock (this._syncRoot) {
				if (this._isDisposed) {
					return;
				}
				// The flag is set inside the lock, so any later GetConnectionEvent call throws
				// ObjectDisposedException instead of returning a disposed event.
				this._isDisposed = true;

				this._connectionEvent.Dispose();

				this._openSubscriptions.Clear();
				this._clientId = null;
			}
		}


		// MARK: - Public Instance Methods

		public void Clear()
		{
			lock (this._syncRoot) {
				if (this._isDisposed) {
					return;
				}

				// The event is reset rather than disposed, so a later handshake can signal it
				// again. The keep-alive interval and timestamp keep their old values.
				this._connectionEvent.Ref.Reset();

				this._openSubscriptions.Clear();
				this._clientId = null;
			}
		}


		// MARK: - Private Instance Methods

		private IShared<FayeConnectionEvent> GetConnectionEvent()
		{
			lock (this._syncRoot) {
				if (this._isDisposed) {
					throw new ObjectDisposedException("_connectionEvent");
				}
				// The disposed check and Share() happen under the same lock, so Dispose cannot run
				// between them.
				return this._connectionEvent.Share();
			}
		}


		// MARK: - Public Instance Methods

		public Task WaitForConnected(CancellationToken cancellationToken)
		{
			return Task.Run(() =>
				{
					using (var connectionEvent = this.GetConnectionEvent()) {
						// WaitAny returns the lowest index among signaled handles: 0 is
						// cancellation, 1 is handshake success, and 2 is failure.
						var waitHandles = new WaitHandle[] {
							cancellationToken.WaitHandle,
							connectionEvent.Ref.SucceededEvent,
							connectionEvent.Ref.FailedEvent,
						};

						// event のステータスはハンドシェイク成功非同期メッセージの受信ハンドラで設定される
						var index = WaitHandle.WaitAny(waitHandles);
						cancellationToken.ThrowIfCancellationRequested();	// 失敗は最後の条件でチェック

						// Once cancellation is ruled out, only index 1 counts as connected; index
						// 2 means the handshake failed or a socket read was aborted.
						if (index != 1) {
							throw new FayeConnectionException();
						}
					}
				},
				cancellationToken);
		}


		// MARK: - Public Instance Properties

		public string ClientId
		{
			get
			{
				return this._clientId;
			}
		}


		public double KeepAliveIntervalSeconds
		{
			get
			{
				return this._keepAliveIntervalSeconds;
			}
		}


		// MARK: - Private Static Methods

		private static string ReadReceivedString(MessageWebSocketMessageReceivedEventArgs args)
		{
			using (var reader = args.GetDataReader()) {
				reader.UnicodeEncoding = UnicodeEncoding.Utf8;
				// Reads the whole unconsumed buffer, so each WebSocket message is parsed as one
				// complete JSON text.
				var receivedString = reader.ReadString(reader.UnconsumedBufferLength);
				Log.Debug(receivedString);
				return receivedString;
			}
		}


		// MARK: - Public Instance Methods

		public async Task HandleReceivedMessageAsync(MessageWebSocketMessageReceivedEventArgs args, CancellationToken cancellationToken)
		{
			string receivedString;
			using (var connectionEvent = this.GetConnectionEvent()) {
				try {
					receivedString = ReadReceivedString(args);
				} catch (Exception e) {
					// Only ConnectionAborted also sets FailedEvent, which wakes WaitForConnected
					// with an error; any other read error is just rethrown.
					var status = WebSocketError.GetStatus(e.GetBaseException().HResult);

					switch (status) {
						case WebErrorStatus.ConnectionAborted:
							connectionEvent.Ref.FailedEvent.Set();
							break;
					}

					throw;
				}
			}

			// A reply may batch several messages in one array; they are awaited one at a time, in
			// order. Top-level values that are neither array nor object are ignored.
			var json = JsonValue.Parse(receivedString);
			if (json.ValueType == JsonValueType.Array) {
				var array = json.GetArray();
				foreach (var item in array) {
					await HandleReveivedMessageAsync(item, cancellationToken);
				}
			} else if (json.ValueType == JsonValueType.Object) {
				await HandleReveivedMessageAsync(json, cancellationToken);
			}
		}


		// MARK: - Private Instance Methods

		public async Task HandleReveivedMessageAsync(IJsonValue json, CancellationToken cancellationToken)
		{
			// Array elements that are not objects are skipped without a log.
			if (json.ValueType != JsonValueType.Object) {
				return;
			}
			var message = json.GetObject();
			var channel = message["channel"].SafeGetString();

			switch (channel) {
				case "/meta/handshake":
					await HandleHandshakeMessageAsync(message, cancellationToken);
					break;

				case "/meta/connect":
					await HandleConnectMessageAsync(message, cancellationToken);
					break;

				case "/meta/disconnect":
					await HandleDisconnectMessageAsync(message, cancellationToken);
					break;

				case "/meta/subscribe":
					await HandleSubscribeMessageAsync(message, cancellationToken);
					break;

				case "/meta/unsubscribe":
					await HandleUnsubscribeMessageAsync(message, cancellationToken);
					break;

				default:
					// Only channels recorded by an earlier subscribe reply reach
					// OnChannelMessageReceivedAsync.
					if (this._openSubscriptions.Contains(channel)) {
						await HandleChannelMessageAsync(message, cancellationToken);
					} else {
						Log.Warn("[Faye] Unknown channel.");
					}
					break;
			}
		}


		private async Task HandleChannelMessageAsync(JsonObject message, CancellationToken cancellationToken)
		{
			var channel = message["channel"].SafeGetString();
			var data = message["data"];

			var func = this.OnChannelMessageReceivedAsync;
			if (func != null) {
				await func(new FayeChannelMessageArgs(channel, data), cancellationToken);
			}
		}


		private async Task HandleUnsubscribeMessageAsync(JsonObject message, CancellationToken cancellationToken)
		{
			var subscription = message["subscription"].SafeGetString();
			this._openSubscriptions.Remove(subscription);

			var func = this.OnUnsubscribeMessageReceivedAsync;
			if (func != null) {
				await func(new FayeSubscriptionMessageArgs(true, subscription), cancellationToken);
			}
		}


		private async Task HandleSubscribeMessageAsync(JsonObject message, CancellationToken cancellationToken)
		{
			var successful = message["successful"].GetBoolean();
			var subscription = message["subscription"].SafeGetString();

			// The channel is recorded even when "successful" is false.
			this._openSubscriptions.Add(subscription);

			var func = this.OnSubscribeMessageReceivedAsync;
			if (func != null) {
				await func(new FayeSubscriptionMessageArgs(successful, subscription), cancellationToken);
			}
		}


		private async Task HandleDisconnectMessageAsync(JsonObject message, CancellationToken cancellationToken)
		{
			var successful = message["successful"].GetBoolean();

			try {
				var func = this.OnDisconnectMessageReceivedAsync;
				if (func != null) {
					await func(new FayeConnectionMessageArgs(successful, this._clientId), cancellationToken);
				}
			} finally {
				// Clear runs after the callback so the callback still sees the client id that
				// Clear sets to null. Being in finally, the reset also happens when the callback
				// throws.
				if (successful) {
					this.Clear();
				}
			}
		}


		private async Task HandleConnectMessageAsync(JsonObject message, CancellationToken cancellationToken)
		{
			var successful = message["successful"].GetBoolean();
			if (successful) {
				this._lastKeepAliveTimestamp = DateTimeOffset.Now;
			}

			var func = this.OnConnectMessageReceivedAsync;
			if (func != null) {
				await func(new FayeConnectionMessageArgs(successful, this._clientId), cancellationToken);
			}
		}


		private async Task HandleHandshakeMessageAsync(JsonObject message, CancellationToken cancellationToken)
		{
			using (var connectionEvent = this.GetConnectionEvent()) {
				var successful = message.SafeGetNamedBoolean("successful");
				if (successful) {
					this._clientId = message.SafeGetNamedString("clientId");
					var advice = message.SafeGetNamedObject("advice");
					// The advice timeout is in milliseconds: 30000 gives 30 seconds here, and
					// CheckAlive then tolerates up to 60 seconds of silence.
					this._keepAliveIntervalSeconds = advice.SafeGetNamedNumber("timeout") / 1000;
					this._lastKeepAliveTimestamp = DateTimeOffset.Now;
				}

				// The event is set only after the callback finishes, so WaitForConnected resumes
				// with the callback's work already done.
				try {
					var func = this.OnHandshakeMessageReceivedAsync;
					if (func != null) {
						await func(new FayeHandshakeMessageArgs(successful, this._clientId), cancellationToken);
					}
					if (successful) {
						connectionEvent.Ref.SucceededEvent.Set();
					} else {
						connectionEvent.Ref.FailedEvent.Set();
					}
				} catch (Exception e) {
					Log.Warn(e);
					this._clientId = null;
					connectionEvent.Ref.FailedEvent.Set();
				}
			}
		}


		public bool CheckAlive()
		{
			var now = DateTimeOffset.Now;
			var elapsed = now - this._lastKeepAliveTimestamp;
			// The connection gets twice the interval. With a 30-second interval, a keep-alive 45
			// seconds ago gives 45 < 60 and returns true, while 61 seconds returns false.
			return elapsed.TotalSeconds < this._keepAliveIntervalSeconds * 2;
		}
	}

}
