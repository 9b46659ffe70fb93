/*
 * Sends UDP datagrams of random bytes to a configured host and port, repeating on a timer, while
 * five conditions hold: activated, Wi-Fi available, window activated, listening, and settings
 * enabled. Every state change goes through ApplySettings, which cancels the task queue's work and,
 * if all conditions hold, posts one new send loop. The loop waits on an auto-reset event for the
 * short or long poll interval, and toggling short polling sets that event to end the wait early.
 * Settings are read from the repository once at construction and saved on Reset only when the
 * repository allows it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Repositories;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using DravoNia.Logging;

namespace QuataTix.Services
{
    public sealed class NotificationAcceralator : INotificationAcceralator, IAsyncDisposable
    {
        private readonly INotificationSettingsRepository _settingsRepository;

        private bool _isDisposed;
        private bool _isActive;
        private bool _isWifiAvailable;
        private bool _isWindowActivated;
        /// <summary>
        /// Volatile because the send loop reads it on a thread-pool thread while other threads
        /// write it.
        /// </summary>
        private volatile bool _isShortPolling;
        /// <summary>
        /// Written by callers and read inside callbacks posted to the UI thread.
        /// </summary>
        private volatile bool _isListening;
        private readonly TaskQueue _agent;
        /// <summary>
        /// Set by the short-polling toggles so a sleeping send loop wakes without waiting out its
        /// current interval.
        /// </summary>
        private readonly AsyncAutoResetEvent _settingsChangedEvent;
        private NotificationAcceralatorSettings _currentSettings;

        public NotificationAcceralator(INotificationSettingsRepository settingsRepository)
        {
            this._settingsRepository = settingsRepository;
            this._currentSettings = this._settingsRepository.GetNotificationAcceralatorSettings();
            this._agent = new TaskQueue();
            this._settingsChangedEvent = new AsyncAutoResetEvent();
        }

        public async Task DisposeAsync()
        {
            if (this._isDisposed)
            {
                return;
            }
            // Set before Deactivate so a later Activate returns at once; the flush then awaits
            // whatever work the queue still holds.
            this._isDisposed = true;
            this.Deactivate();
            await this._agent.FlushAsync();
        }

        public NotificationAcceralatorSettings CurrentSettings => this._currentSettings;

        public void Activate()
        {
            if (this._isDisposed || this._isActive) return;
            this._isActive = true;
            this.ApplySettings();
        }

        public void Deactivate()
        {
            // There is no disposed check here, and with the flag false ApplySettings only cancels
            // the queue's work.
            this._isActive = false;
            this.ApplySettings();
        }

        public void SetWindowActivationState(bool isActivated)
        {
            // Only a real change restarts the loop, so repeated identical notifications do not
            // cancel and repost it.
            if (this._isWindowActivated == isActivated) return;
            this._isWindowActivated = isActivated;
            this.ApplySettings();
        }

        public void SetWifiAvailable(bool isAvailable)
        {
            if (this._isWifiAvailable == isAvailable) return;
            this._isWifiAvailable = isAvailable;
            this.ApplySettings();
        }

        public bool CanChangeNotificationAcceralatorSettings => this._settingsRepository.CanChangeNotificationAcceralatorSettings;

        public void Reset(NotificationAcceralatorSettings settings)
        {
            if (this._isDisposed) return;

            if (this._settingsRepository.CanChangeNotificationAcceralatorSettings)
            {
                this._settingsRepository.SaveNotificationAcceralatorSettings(settings);
            }
            // Applied in memory even when the repository refuses to save, so such settings last
            // only for this instance.
            this._currentSettings = settings;
            this.ApplySettings();
        }

        public void StopListen()
        {
            if (!this._isListening) return;
            this._isListening = false;
            // ApplySettings runs later on the UI thread, and disposal may happen before it does,
            // hence the check inside the callback.
            UIThreadDispatcher.Post(() =>
            {
                if (this._isDisposed) return;
                this.ApplySettings();
            });
        }

        public void StartListen()
        {
            if (this._isListening) return;
            this._isListening = true;
            UIThreadDispatcher.Post(() =>
            {
                if (this._isDisposed) return;
                this.ApplySettings();
            });
        }

        public void EndShortPolling()
        {
            if (!this._isShortPolling) return;
            this._isShortPolling = false;
            // The woken loop goes straight on to its next ping and then waits with the interval
            // that matches the new mode.
            this._settingsChangedEvent.Set();
        }

        public void StartShortPolling()
        {
            if (this._isShortPolling) return;
            this._isShortPolling = true;
            this._settingsChangedEvent.Set();
        }

        private void ApplySettings()
        {
            // Cancelling first means a change of any condition stops the running loop before a new
            // one may be posted.
            this._agent.CancelAll();

            if (!this._isActive || !this._isWifiAvailable || !this._isWindowActivated || !this._isListening || !this._currentSettings.IsEnabled)
            {
                return;
            }

            this._agent.Post(
                (cancellationToken) => this.OrderAsync(this._currentSettings, cancellationToken),
                this.OnOrderCompleted);
        }

        private void OnOrderCompleted(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                Log.Error(args.Exception);
            }
        }

        private async Task OrderAsync(NotificationAcceralatorSettings settings, System.Threading.CancellationToken cancellationToken)
        {
            Log.Info("Start");
            try
            {
                await Task.Run(async () =>
                {
                    // One random payload is made per loop run and resent on every ping.
                    var packets = CreatePackets(settings.SendBytes);
                    // Clears any signal left from before the loop started, so the first wait lasts
                    // a full interval.
                    this._settingsChangedEvent.Reset();
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            await UdpPingAsync(settings.Host, settings.Port, packets, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation ends the loop; any other failure is only logged and the
                            // loop keeps pinging.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }

                        if (this._isShortPolling)
                        {
                            await this._settingsChangedEvent.WaitAsync(settings.ShortPollIntervalMilliseconds, cancellationToken);
                        }
                        else
                        {
                            await this._settingsChangedEvent.WaitAsync(settings.LongPollIntervalMilliseconds, cancellationToken);
                        }
                    }

                    // The loop ends only once cancellation is requested, so this always throws and
                    // the task finishes as cancelled.
                    cancellationToken.ThrowIfCancellationRequested();
                }, cancellationToken);
            }
            finally
            {
                Log.Info("Stop");
            }
        }

        private static byte[] CreatePackets(int bytes)
        {
            // Negative sizes clamp to zero, for example -5 gives an empty array; the socket then
            // connects but writes nothing.
            var data = new byte[Math.Max(0, bytes)];
            if (data.Length > 0)
            {
                new Random().NextBytes(data);
            }
            return data;
        }

        private static async Task UdpPingAsync(string host, string port, byte[] packets, System.Threading.CancellationToken cancellationToken)
        {
            var hostName = new HostName(host);

            // A new socket is opened for each ping and disposed after it.
            using (var socket = new DatagramSocket())
            {
                socket.MessageReceived += (DatagramSocket sender, DatagramSocketMessageReceivedEventArgs args) =>
                {
                };

                // The token applies only to the connect; the store and flush below take no token.
                await socket.ConnectAsync(hostName, port).AsTask(cancellationToken);

                using (var writer = new DataWriter(socket.OutputStream))
                {
                    if (packets.Length > 0)
                    {
                        writer.WriteBytes(packets);
                        await writer.StoreAsync();
                        await writer.FlushAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Sends a single ping with the given settings, without checking the activation conditions
        /// or disposal.
        /// </summary>
        public async Task TestAsync(NotificationAcceralatorSettings settings, System.Threading.CancellationToken cancellationToken)
        {
            var packets = CreatePackets(settings.SendBytes);
            await UdpPingAsync(settings.Host, settings.Port, packets, cancellationToken);
        }
    }
}
