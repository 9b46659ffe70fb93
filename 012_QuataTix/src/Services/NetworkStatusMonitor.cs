/*
 * Tracks whether the device has any connected network profile and whether one of them is Wi-Fi,
 * and exposes the result as a flag, blocking wait handles, awaitable events and Prism events.
 * Every check runs through one TaskQueue. The constructor posts the first check, each system
 * network-change notification posts another from the UI thread, and CheckStatusAsync posts one and
 * awaits the queue's flush. Each check ends in SetAvailable, which changes the handles and
 * publishes only when availability flips. DisposeAsync unhooks the system event, cancels and
 * drains the queue, then releases the handles.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.Connectivity;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Events;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Events.Services;
using Prism.Events;
using Prism.Windows.AppModel;

namespace QuataTix.Services
{
    public sealed class NetworkStatusMonitor : IAsyncDisposable, INetworkStatusMonitor
    {
        private bool _isDisposed;
        private readonly IResourceLoader _resourceLoader;
        private readonly NotificationAcceralator _notificationAcceralator;
        private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;
        /// <summary>
        /// The available and disable pairs are kept as opposites: whenever one is set, the other is
        /// reset.
        /// </summary>
        private readonly AsyncManualResetEvent _asyncAvailableEvent;
        private readonly AsyncManualResetEvent _asyncDisableEvent; 
        private readonly ManualResetEvent _availableEvent;
        private readonly ManualResetEvent _disableEvent;
        private readonly BackgroundTaskEvent _backgroundTaskEvent;
        private readonly SubscriptionToken _querySubscriptionToken;
        /// <summary>
        /// Volatile because it is written by queued checks and read by callers and by the
        /// background-thread query handler.
        /// </summary>
        private volatile bool _isAvailable;
        private readonly TaskQueue _updater;
 
        public NetworkStatusMonitor(IEventAggregator eventAggregator, IResourceLoader resourceLoader, NotificationAcceralator notificationAcceralator)
        {
            _resourceLoader = resourceLoader;
            _notificationAcceralator = notificationAcceralator;
            _networkStatusChangedEvent = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
            _backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
            // Lets background tasks ask for the current state at any time instead of waiting for a
            // change; the handler replies with the flag as it stands.
            _querySubscriptionToken = eventAggregator.GetEvent<NetworkTaskStatusQueryEvent>().Subscribe(OnNetworkMonitorTaskStatusQuery, ThreadOption.BackgroundThread);
            _availableEvent = new ManualResetEvent(false);
            // The starting state is offline, matching _isAvailable being false, so the disable
            // handles start set.
            _disableEvent = new ManualResetEvent(true);
            _asyncAvailableEvent = new AsyncManualResetEvent();
            _asyncDisableEvent = new AsyncManualResetEvent();
            _asyncDisableEvent.Set();
            _updater = new TaskQueue();

            NetworkInformation.NetworkStatusChanged += NetworkInformation_NetworkStatusChanged;
            // This first check establishes the real state; callers that wait before it finishes
            // see offline.
            _updater.Post(OnUpdateRequested, OnUpdateCompleted);
        }

        void OnNetworkMonitorTaskStatusQuery(Payload obj)
        {
            _backgroundTaskEvent.Publish(new NetworkTaskEventData(_isAvailable));
        }

        void OnUpdateCompleted(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                Log.Warn(args.Exception);
            }
        }

        async Task OnUpdateRequested(CancellationToken cancellationToken)
        {
            // Skips a check that was still queued when disposal began.
            if (_isDisposed) { return; }
            var status = await CheckAsync(cancellationToken);
            SetAvailable(status);
        }

        private struct ConnectionStatus
        {
            public static readonly ConnectionStatus NotAvailable = new ConnectionStatus(false, false);

            public ConnectionStatus(bool isAvailable, bool isWifiConnected)
                : this()
            {

                IsAvailable = isAvailable;
                IsWifiConnected = isWifiConnected;
            }

            public bool IsAvailable { get; }

            public bool IsWifiConnected { get; }
        }
        private async Task<ConnectionStatus> CheckAsync(CancellationToken cancellationToken)
        {
            var filter = new ConnectionProfileFilter();
            filter.IsConnected = true;
            var profiles = await NetworkInformation.FindConnectionProfilesAsync(filter).AsTask(cancellationToken);
            // Any connected profile counts as available. For example, a single mobile-data profile
            // gives (true, false).
            if (profiles.Count > 0)
            {
                // Only a WLAN profile counts as Wi-Fi; a mobile-data (WWAN) link does not.
                var isWiFi = profiles.Any(entry => entry.IsWlanConnectionProfile);
                return new ConnectionStatus(true, isWiFi);
            }
            else
            {
                return ConnectionStatus.NotAvailable;
            }
        }

        private void SetAvailable(ConnectionStatus status)
        {
            Log.Current().InfoFormat("[NetworkStatus]IsAvailable={0}, IsWifiConnected={1}", status.IsAvailable, status.IsWifiConnected);
            // This runs before the unchanged-state return, so the Wi-Fi flag is refreshed on every
            // check.
            _notificationAcceralator.SetWifiAvailable(status.IsWifiConnected);
            // Nothing is published unless availability flips. A first check that finds no
            // connection therefore publishes nothing, because the flag already starts false.
            if (_isAvailable == status.IsAvailable) { return; }

            _isAvailable = status.IsAvailable;
			
            // In both branches the opposite pair is reset before the matching pair is set, and the
            // events are published only after all four handles reflect the new state.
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
            _networkStatusChangedEvent.Publish(_isAvailable);
            _backgroundTaskEvent.Publish(new NetworkTaskEventData(_isAvailable));
        }
        public WaitHandle AvailableEvent
        {
            get { return _availableEvent; }
        }

        public WaitHandle DisableEvent
        {
            get { return _disableEvent; }
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
        }

        public async Task<bool> CheckStatusAsync()
        {
            // Uses the same queue as change notifications, so this check never runs alongside
            // another one; the flag is read only after the flush completes.
            _updater.ClearPost(OnUpdateRequested, OnUpdateCompleted);
            await _updater.FlushAsync();
            return _isAvailable;
        }

        public async Task WaitAvailableAsync(CancellationToken cancellationToken)
        {
            await _asyncAvailableEvent.WaitAsync(cancellationToken);
        }
        /// <summary>
        /// Both timed waits return the awaitable event's own result, so callers can tell a timeout
        /// apart from a signal.
        /// </summary>
        public async Task<bool> WaitAvailableAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            return await _asyncAvailableEvent.WaitAsync(millisecondsTimeout, cancellationToken);
        }
        
        public async Task WaitDisableAsync(CancellationToken cancellationToken)
        {
            await _asyncDisableEvent.WaitAsync(cancellationToken);
        }

        public async Task<bool> WaitDisableAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            return  await _asyncDisableEvent.WaitAsync(millisecondsTimeout, cancellationToken);
        }

        public void EnsureOnline()
        {
            if (IsAvailable)
            {
                return;
            }
            // Text comes from the resource key, so the message follows the app's localized
            // strings.
            throw new Exception(_resourceLoader.GetString("Code_OfflineError"));
        }

        void NetworkInformation_NetworkStatusChanged(object sender)
        {
            // The handler does no work itself; it only hands the post to the UI thread dispatcher.
            UIThreadDispatcher.Post(() => 
            {
                _updater.ClearPost(OnUpdateRequested, OnUpdateCompleted);
            });
        }

        public async Task DisposeAsync()
        {
            if (_isDisposed) { return; }
            _isDisposed = true;
            // Unhooking first stops new checks from being posted while the queue drains.
            NetworkInformation.NetworkStatusChanged -= NetworkInformation_NetworkStatusChanged;
            _updater.CancelAll();
            // Cancellation is the expected outcome after CancelAll, so it is swallowed; any other
            // failure is only logged, so disposal still completes.
            try
            {
                await _updater.FlushAsync();
            }
            catch(OperationCanceledException)
            {
            }
            catch(Exception ex)
            {
                Log.Warn(ex);
            }
            // The wait handles are disposed only after the flush, because a running check's
            // SetAvailable still touches them.
            _availableEvent.Dispose();
            _disableEvent.Dispose();
            _querySubscriptionToken.Dispose();
        }
    }
}
