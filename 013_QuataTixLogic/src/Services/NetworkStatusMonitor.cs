/*
 * Tracks whether the device has a connected network profile and keeps a cached online flag, two
 * manual-reset wait handles and two async reset events in step with it. Both the constructor and
 * the OS network-change callback push a request to a single-task agent. That agent runs
 * OnUpdateRequested, which queries connection profiles and passes the result to SetAvailable.
 * SetAvailable toggles the events and publishes NetworkStatusChangedEvent and BackgroundTaskEvent
 * only when the flag actually flips. Callers either read the cached flag, force a re-check through
 * CheckStatusAsync, or await one of the events.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Events.Services;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.Networking.Connectivity;

namespace QuataTix.Logic.Services
{
	/// <summary>
	/// ネットワークステータスを監視し、パブリッシュします。
	/// </summary>
	public sealed class NetworkStatusMonitor : IAsyncDisposable, INetworkStatusMonitor
	{
		#region field
		/// <summary>
		/// Set once by DisposeAsync; OnUpdateRequested reads it so requests still queued after
		/// disposal neither query nor publish.
		/// </summary>
		private bool _isDisposed;
		private readonly IResourceLoader _resourceLoader;
		private readonly NotificationAcceralator _notificationAcceralator;
		private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;
		private readonly AsyncManualResetEvent _asyncAvailableEvent;
		private readonly AsyncManualResetEvent _asyncDisableEvent;
		private readonly ManualResetEvent _availableEvent;
		private readonly ManualResetEvent _disableEvent;
		private readonly BackgroundTaskEvent _backgroundTaskEvent;
		private readonly SubscriptionToken _querySubscriptionToken;
		/// <summary>
		/// Written by the agent's callback and read from the background-thread query handler and
		/// outside callers, so reads must see the latest write without locking.
		/// </summary>
		private volatile bool _isAvailable;
		/// <summary>
		/// Every status check goes through this agent, so profile lookups and SetAvailable are
		/// serialized through one object rather than raced from several callbacks.
		/// </summary>
		private readonly SingleTaskAgent<Payload> _updater;
		#endregion
		#region constructor
		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public NetworkStatusMonitor(IEventAggregator eventAggregator, IResourceLoader resourceLoader, NotificationAcceralator notificationAcceralator)
		{
			_resourceLoader = resourceLoader;
			_notificationAcceralator = notificationAcceralator;
			_networkStatusChangedEvent = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
			_backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
			// The token is kept so DisposeAsync can unsubscribe this handler.
			_querySubscriptionToken = eventAggregator.GetEvent<NetworkTaskStatusQueryEvent>().Subscribe(
				OnNetworkMonitorTaskStatusQuery, ThreadOption.BackgroundThread);

			// The initial state is offline: the disable handles start set and the available
			// handles start reset, matching _isAvailable's default of false.
			_availableEvent = new ManualResetEvent(false);
			_disableEvent = new ManualResetEvent(true);
			_asyncAvailableEvent = new AsyncManualResetEvent();
			_asyncDisableEvent = new AsyncManualResetEvent();
			_asyncDisableEvent.Set();

			_updater = new SingleTaskAgent<Payload>(OnUpdateRequested, OnUpdateError);
			NetworkInformation.NetworkStatusChanged += NetworkInformation_NetworkStatusChanged;
			// The first check runs at construction; if it finds no connection, nothing is
			// published because the flag already reads false.
			_updater.Push(Payload.Empty);
		}

		/// <summary>
		/// Answers the query from the cached flag without re-checking the network.
		/// </summary>
		private void OnNetworkMonitorTaskStatusQuery(Payload obj)
		{
			_backgroundTaskEvent.Publish(
				new NetworkTaskEventData(_isAvailable));
		}

		private void OnUpdateError(Exception exception)
		{
			Log.Warn(exception);
		}
		#endregion

		#region private
		private async Task OnUpdateRequested(Guid session, Payload order, CancellationToken cancellationToken)
		{
			if (_isDisposed)
				// 解放後は通知しない
				return;

			var result = await CheckAsync(cancellationToken);
			SetAvailable(result);
		}

		/// <summary>
		/// Any connected profile counts as online, and Wi-Fi is reported if at least one of them is
		/// WLAN. For example, connected Ethernet plus WLAN gives (true, true), and no connected
		/// profile gives NotAvailable.
		/// </summary>
		private async Task<ConnectionStatus> CheckAsync(CancellationToken cancellationToken)
		{
			// オンライン状態で検索
			var filter = new ConnectionProfileFilter();
			filter.IsConnected = true;
			var results = await NetworkInformation.FindConnectionProfilesAsync(filter).AsTask(cancellationToken);
			if (results.Count > 0)
			{
				bool isWifi = results.Any(entry => entry.IsWlanConnectionProfile);
				return new ConnectionStatus(true, isWifi);
			}
			return ConnectionStatus.NotAvailable;
		}

		private void SetAvailable(ConnectionStatus status)
		{
			Log.InfoFormat("[NetworkStatus]IsAvailable={0}, IsWifiConnected={1}", status.IsAvailable, status.IsWifiConnected);

			// The Wi-Fi state is forwarded before the no-change check, so a switch between Wi-Fi
			// and another link still reaches the accelerator when availability stays the same.
			_notificationAcceralator.SetWifiAvailable(status.IsWifiConnected);
			// 状態の変更がない場合は処理をスキップします
			if (_isAvailable == status.IsAvailable)
				return;

			_isAvailable = status.IsAvailable;

			// Each branch resets the opposite pair before setting its own, so the available and
			// disable handles are never both set at once.
			if (_isAvailable)
			{
				_disableEvent.Reset();
				_asyncDisableEvent.Reset();
				_availableEvent.Set();
				_asyncAvailableEvent.Set();
			}
			else
			{
				_asyncAvailableEvent.Reset();
				_availableEvent.Reset();
				_asyncDisableEvent.Set();
				_disableEvent.Set();
			}

			// Events go out only after the handles are updated, so a subscriber that waits on or
			// reads them sees the new state.
			_networkStatusChangedEvent.Publish(_isAvailable);
			_backgroundTaskEvent.Publish(
				new NetworkTaskEventData(_isAvailable));
		}
		#endregion

		#region properties
		/// <summary>
		/// 活性状態を取得します。
		/// </summary>
		public WaitHandle AvailableEvent
		{
			get { return _availableEvent; }
		}
		/// <summary>
		/// 非活性状態を取得します。
		/// </summary>
		public WaitHandle DisableEvent
		{
			get { return _disableEvent; }
		}

		/// <summary>
		/// オンライン状態かどうかを返します。(再チェックが行われません)
		/// </summary>
		public bool IsAvailable
		{
			get { return _isAvailable; }
		}
		#endregion
		#region INetworkStatusMonitor

		/// <summary>
		/// 接続状態を再チェックし、オンラインだったかどうかを返します。
		/// </summary>
		public async Task<bool> CheckStatusAsync()
		{
			// The flag is read only after FlushAsync completes, so it reflects the check that was
			// just requested.
			_updater.ClearPush(Payload.Empty);
			await _updater.FlushAsync();
			return _isAvailable;
		}

		/// <summary>
		/// オンライン状態になるまで待機
		/// </summary>
		public async Task WaitAvailableAsync(CancellationToken cancellationToken)
		{
			await _asyncAvailableEvent.WaitAsync(cancellationToken);
		}

		/// <summary>
		/// オンライン状態になるまで待機
		/// </summary>
		public async Task<bool> WaitAvailableAsync(int millisecondsTimeout, CancellationToken cancellationToken)
		{
			return await _asyncAvailableEvent.WaitAsync(millisecondsTimeout, cancellationToken);
		}

		/// <summary>
		/// 非活性状態になるまで待機
		/// </summary>
		public async Task WaitDisableAsync(CancellationToken cancellationToken)
		{
			await _asyncDisableEvent.WaitAsync(cancellationToken);
		}

		/// <summary>
		/// 非活性状態になるまで待機
		/// </summary>
		public async Task<bool> WaitDisableAsync(int millisecondsTimeout, CancellationToken cancellationToken)
		{
			return await _asyncDisableEvent.WaitAsync(millisecondsTimeout, cancellationToken);
		}

		/// <summary>
		/// Uses the cached flag without re-checking, and throws a plain Exception with the
		/// localized offline message.
		/// </summary>
		public void EnsureOnline()
		{
			if (IsAvailable)
				return;
			throw new Exception(
				_resourceLoader.GetString("Code_OfflineError"));
		}
		#endregion

		#region event handler
		/// <summary>
		/// ネットワークの状態が変化した時に呼ばれます。
		/// </summary>
		/// <param name="sender"></param>
		private void NetworkInformation_NetworkStatusChanged(object sender)
		{
			// 処理をUIスレッドへ移行
			UIThreadDispatcher.Dispatch(() => _updater.ClearPush(Payload.Empty));
		}
		#endregion

		#region IAsyncDisposable
		/// <summary>
		/// 非同期でリソースを解放します。
		/// </summary>
		public async Task DisposeAsync()
		{
			if (_isDisposed)
				return;
			// The flag is set before unsubscribing and cancelling, so any update the agent still
			// runs returns early.
			_isDisposed = true;
			// ネットワークの監視を停止
			NetworkInformation.NetworkStatusChanged -= NetworkInformation_NetworkStatusChanged;
			// Cancellation is expected to end the pending flush with OperationCanceledException,
			// which is swallowed below; other failures are only logged.
			_updater.Cancel();
			try
			{
				await _updater.FlushAsync();
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception exception)
			{
				Log.Warn(exception);
			}
			// The query subscription is released last, after the agent has stopped.
			_availableEvent.Dispose();
			_disableEvent.Dispose();
			_querySubscriptionToken.Dispose();
		}
		#endregion

		#region struct ConnectionStatus

		/// <summary>
		/// Result of one profile query: online status plus whether a WLAN profile was among the
		/// connected ones.
		/// </summary>
		private struct ConnectionStatus
		{
			public static readonly ConnectionStatus NotAvailable = new ConnectionStatus(false, false);

			public ConnectionStatus(bool isAvailable, bool isWifiConnected)
				: this()
			{
				IsAvailable = isAvailable;
				IsWifiConnected = isWifiConnected;
			}

			/// <summary>
			/// オンラインかどうか
			/// </summary>
			public bool IsAvailable { get; private set; }

			/// <summary>
			/// wifi経由かどうか
			/// </summary>
			public bool IsWifiConnected { get; private set; }
		}
		#endregion
	}
}
