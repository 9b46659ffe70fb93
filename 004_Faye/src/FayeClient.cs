using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using DravoNia.Foundation;


namespace Faye
{

	/// <summary>
	/// Bayeux client over a web socket. The caller drives it: ConnectAsync handshakes and connects,
	/// ReceiveAsync returns the received messages and HandleReceivedDataAsync runs each one through
	/// the message handler. Sends are not synchronized, so calls must not overlap.
	/// </summary>
	public sealed class FayeClient : IDisposable
	{
		// MARK: - Private Read-Only Instance Fields

		private readonly QueuedWebSocket _webSocket;
		private readonly FayeMessageHandler _messageHandler;


		// MARK: - Private Instance Fields

		private long _messageId;
		private volatile bool _isHandshakeReceived;
		private FayeMessageEvent _receivedChannelMessage;


		// MARK: - Construction

		private FayeClient(QueuedWebSocket webSocket)
		{
			this._webSocket = webSocket;
			this._messageHandler = new FayeMessageHandler {
				OnHandshakeMessageReceivedAsync = this.OnHandshakeMessageReceivedAsync,
				OnConnectMessageReceivedAsync = OnConnectMessageReceivedAsync,
				OnSubscribeMessageReceivedAsync = OnSubscribeMessageReceivedAsync,
				OnChannelMessageReceivedAsync = this.OnChannelMessageReceivedAsync,
			};
		}


		/// <summary>
		/// Opens the web socket, handshakes and sends the first connect. Returns once the handshake
		/// reply has arrived; a refused handshake throws FayeConnectionException.
		/// </summary>
		public static async Task<FayeClient> ConnectAsync(Uri notificationUri, CancellationToken cancellationToken)
		{
			var client = new FayeClient(await QueuedWebSocket.ConnectAsync(notificationUri, cancellationToken));
			try {
				var handshake = new JsonObject {
					["version"] = JsonValue.CreateStringValue("1.0"),
					["supportedConnectionTypes"] = new JsonArray { JsonValue.CreateStringValue("websocket") },
				};
				await client.SendAsync("/meta/handshake", handshake, cancellationToken);

				// Nothing else reads the socket yet, so the replies are handled here until the
				// handshake one arrives; its handler sends the connect.
				while (!client._isHandshakeReceived) {
					foreach (var message in await client.ReceiveAsync(cancellationToken)) {
						await client.HandleReceivedDataAsync(message, cancellationToken);
					}
				}
				await client._messageHandler.WaitForConnected(cancellationToken);
			} catch {
				client.Dispose();
				throw;
			}
			return client;
		}


		// MARK: - IDisposable

		public void Dispose()
		{
			this._webSocket.Dispose();
			this._messageHandler.Dispose();
		}


		// MARK: - Public Instance Properties

		/// <summary>
		/// The server's advised connect timeout, in seconds.
		/// </summary>
		public double KeepAliveIntervalSeconds
		{
			get
			{
				return this._messageHandler.KeepAliveIntervalSeconds;
			}
		}


		// MARK: - Public Instance Methods

		/// <summary>
		/// Sends the subscription. A refusal arrives later and is thrown by HandleReceivedDataAsync
		/// as FayeChannelException.
		/// </summary>
		public Task SubscribeAsync(string channel, CancellationToken cancellationToken)
		{
			var message = new JsonObject { ["subscription"] = JsonValue.CreateStringValue(channel) };
			return this.SendAsync("/meta/subscribe", message, cancellationToken);
		}


		public Task UnsubscribeAsync(string channel, CancellationToken cancellationToken)
		{
			var message = new JsonObject { ["subscription"] = JsonValue.CreateStringValue(channel) };
			return this.SendAsync("/meta/unsubscribe", message, cancellationToken);
		}


		/// <summary>
		/// Sends a connect, unless no successful connect reply came within two intervals: then the
		/// connection counts as lost and FayeConnectionException is thrown.
		/// </summary>
		public Task KeepAliveAsync(CancellationToken cancellationToken)
		{
			if (!this._messageHandler.CheckAlive()) {
				throw new FayeConnectionException("Keep-alive timed out.");
			}
			return this.SendConnectAsync(cancellationToken);
		}


		public Task DisconnectAsync(CancellationToken cancellationToken)
		{
			return this.SendAsync("/meta/disconnect", new JsonObject(), cancellationToken);
		}


		/// <summary>
		/// Waits for the next web socket message and returns the Bayeux messages it holds. A closed
		/// or failed socket throws FayeConnectionException.
		/// </summary>
		public async Task<IEnumerable<IJsonValue>> ReceiveAsync(CancellationToken cancellationToken)
		{
			var received = (await this._webSocket.ReceiveAsync(-1, cancellationToken)).Value;
			switch (received.MessageType) {
				case QueuedWebSocketMessageType.Close:
					throw new FayeConnectionException("The connection was closed.");

				case QueuedWebSocketMessageType.Error:
					throw new FayeConnectionException("Failed to receive.", received.Error);
			}

			var json = JsonValue.Parse(received.Text);
			if (json.ValueType == JsonValueType.Array) {
				return json.GetArray();
			}
			return new IJsonValue[] { json };
		}


		/// <summary>
		/// Runs one received message through the message handler. Returns the channel message, or
		/// an empty event for meta messages and channels that are not subscribed.
		/// </summary>
		public async Task<FayeMessageEvent> HandleReceivedDataAsync(IJsonValue message, CancellationToken cancellationToken)
		{
			this._receivedChannelMessage = null;
			await this._messageHandler.HandleReveivedMessageAsync(message, cancellationToken);

			var received = this._receivedChannelMessage ?? new FayeMessageEvent(null, null);
			this._receivedChannelMessage = null;
			return received;
		}


		// MARK: - Private Instance Methods

		private Task SendConnectAsync(CancellationToken cancellationToken)
		{
			var message = new JsonObject { ["connectionType"] = JsonValue.CreateStringValue("websocket") };
			return this.SendAsync("/meta/connect", message, cancellationToken);
		}


		/// <summary>
		/// Adds channel, id and (once handshaken) clientId, and sends the message as a one-element
		/// array.
		/// </summary>
		private Task SendAsync(string channel, JsonObject message, CancellationToken cancellationToken)
		{
			message["channel"] = JsonValue.CreateStringValue(channel);
			message["id"] = JsonValue.CreateStringValue(Interlocked.Increment(ref this._messageId).ToString(CultureInfo.InvariantCulture));
			var clientId = this._messageHandler.ClientId;
			if (clientId != null) {
				message["clientId"] = JsonValue.CreateStringValue(clientId);
			}
			return this._webSocket.SendAsync(new JsonArray { message }.Stringify(), cancellationToken);
		}


		private async Task OnHandshakeMessageReceivedAsync(FayeHandshakeMessageArgs args, CancellationToken cancellationToken)
		{
			this._isHandshakeReceived = true;
			if (args.IsSucceeded) {
				await this.SendConnectAsync(cancellationToken);
			}
		}


		private Task OnChannelMessageReceivedAsync(FayeChannelMessageArgs args, CancellationToken cancellationToken)
		{
			this._receivedChannelMessage = new FayeMessageEvent(args.Channel, args.Data);
			return Task.CompletedTask;
		}


		// MARK: - Private Static Methods

		private static Task OnConnectMessageReceivedAsync(FayeConnectionMessageArgs args, CancellationToken cancellationToken)
		{
			if (!args.IsSucceeded) {
				throw new FayeConnectionException("Connect was refused.");
			}
			return Task.CompletedTask;
		}


		private static Task OnSubscribeMessageReceivedAsync(FayeSubscriptionMessageArgs args, CancellationToken cancellationToken)
		{
			if (!args.IsSucceeded) {
				throw new FayeChannelException(args.Subscription);
			}
			return Task.CompletedTask;
		}
	}

}
