/*
 * Keeps a UDP ping loop running in the background only while every gating condition holds, sending
 * a small random datagram to a configured host and port at a long or short interval. Each public
 * setter flips one flag and calls ApplySettings. ApplySettings always cancels the agent's current
 * work, and pushes the current settings to it again only when the app is active, the window is
 * activated, Wi-Fi is available, listening is on and the settings are enabled. OrderAsync runs the
 * loop. Between pings it waits on _settingsChangedEvent, so switching short polling on or off
 * wakes the wait at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Repositories;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services
{
    public struct NotificationAcceralatorSettings
    {
        /// <summary>
        /// Mutable static struct value, so reading it gives a copy, and assigning over it changes
        /// the default for every later reader.
        /// </summary>
        public static NotificationAcceralatorSettings Default = new NotificationAcceralatorSettings
        {
            IsEnabled = true,
            Host = "10.255.255.254",
            Port = "61000",
            SendBytes = 1,
            LongPollIntervalMilliseconds = 1000,
            ShortPollIntervalMilliseconds = 500
        };

        public bool IsEnabled { get; set; }
        public string Host { get; set; }
        /// <summary>
        /// Passed straight to DatagramSocket.ConnectAsync as the remote service name.
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// CreatePackets treats a negative value as zero, and zero makes each ping connect without
        /// writing anything.
        /// </summary>
        public int SendBytes { get; set; }
        public int LongPollIntervalMilliseconds { get; set; }
        public int ShortPollIntervalMilliseconds { get; set; }
    }

    public sealed class NotificationAcceralator : INotificationAcceralator, IAsyncDisposable
    {
        private readonly INotificationSettingsRepository _settingsRepository;

        private bool _isDisposed;
        private bool _isActive;
        private bool _isWifiAvailable;
        private bool _isWindowActivated;
        /// <summary>
        /// Volatile because the loop inside Task.Run reads it while other threads set it.
        /// </summary>
        private volatile bool _isShortPolling;
        private volatile bool _isListening;

        private readonly SingleTaskAgent<NotificationAcceralatorSettings> _agent;
        private readonly AsyncAutoResetEvent _settingsChangedEvent;

        private NotificationAcceralatorSettings _currentSettings;

        public NotificationAcceralator(INotificationSettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
            // Loaded only here. Later changes arrive only through Reset.
            _currentSettings = _settingsRepository.GetNotificationAcceralatorSettings();
            _agent = new SingleTaskAgent<NotificationAcceralatorSettings>(OrderAsync, OnError);
            _settingsChangedEvent = new AsyncAutoResetEvent();
        }

        /// <summary>
        /// Setting _isDisposed first makes Activate, Reset and pending dispatched callbacks return
        /// early before Deactivate cancels the loop.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            Deactivate();
            await _agent.FlushAsync();
        }

        public NotificationAcceralatorSettings CurrentSettings
        {
            get { return _currentSettings; }
        }

        public void Activate()
        {
            if (_isDisposed || _isActive) return;
            _isActive = true;
            ApplySettings();
        }

        /// <summary>
        /// Does not check _isDisposed, and because _isActive becomes false it always ends in a
        /// cancel.
        /// </summary>
        public void Deactivate()
        {
            _isActive = false;
            ApplySettings();
        }

        public void SetWindowActivationState(bool isActivated)
        {
            if (_isWindowActivated == isActivated) return;
            _isWindowActivated = isActivated;
            ApplySettings();
        }

        public void SetWifiAvailable(bool isAvailable)
        {
            if (_isWifiAvailable == isAvailable) return;
            _isWifiAvailable = isAvailable;
            ApplySettings();
        }

        public bool CanChangeNotificationAcceralatorSettings
        {
            get { return _settingsRepository.CanChangeNotificationAcceralatorSettings; }
        }

        /// <summary>
        /// The new settings are applied in memory even when the repository refuses to save them, so
        /// they last only for this instance.
        /// </summary>
        public void Reset(NotificationAcceralatorSettings settings)
        {
            if (_isDisposed) return;

            if (_settingsRepository.CanChangeNotificationAcceralatorSettings)
            {
                _settingsRepository.SaveNotificationAcceralatorSettings(settings);
            }

            _currentSettings = settings;
            ApplySettings();
        }

        public void StopListen()
        {
            if (!_isListening) return;
            _isListening = false;

            // The flag changes on the caller's thread but ApplySettings runs on the UI thread. The
            // lambda rechecks _isDisposed because it may run after DisposeAsync.
            UIThreadDispatcher.Dispatch(() =>
            {
                if (_isDisposed) return;
                ApplySettings();
            });
        }

        public void StartListen()
        {
            if (_isListening) return;
            _isListening = true;

            UIThreadDispatcher.Dispatch(() =>
            {
                if (_isDisposed) return;
                ApplySettings();
            });
        }

        /// <summary>
        /// Only wakes a waiting loop so it picks its interval again. The agent is not restarted.
        /// </summary>
        public void EndShortPolling()
        {
            if (!_isShortPolling) return;
            _isShortPolling = false;

            _settingsChangedEvent.Set();
        }

        public void StartShortPolling()
        {
            if (_isShortPolling) return;
            _isShortPolling = true;

            _settingsChangedEvent.Set();
        }

        private void ApplySettings()
        {
            // With all five conditions true, clearing any one, for example Wi-Fi going false,
            // leads to a cancel with no new push.
            if (!_isActive || !_isWifiAvailable || !_isWindowActivated || !_isListening || !_currentSettings.IsEnabled)
            {
                _agent.Cancel();
            }
            else
            {
                // Every call that passes the check restarts the work with the latest
                // _currentSettings, even if nothing changed.
                _agent.Cancel();
                _agent.Push(_currentSettings);
            }
        }

        private void OnError(Exception ex)
        {
            Log.Error(ex);
        }

        private async Task OrderAsync(Guid session, NotificationAcceralatorSettings settings, CancellationToken cancellationToken)
        {
            Log.Info("Start");
            try
            {
                await Task.Run(async () =>
                {
                    // Built once per run, so every ping in that run sends the same random bytes.
                    var packets = CreatePackets(settings.SendBytes);

                    // Clears any Set from before this run so it cannot cut the first wait short.
                    _settingsChangedEvent.Reset();
                    while (cancellationToken.IsCancellationRequested == false)
                    {
                        try
                        {
                            await UdpPingAsync(settings.Host, settings.Port, packets, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            // Rethrown so cancellation ends the loop. Other errors are only
                            // logged, and the loop goes on to wait and retry.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }

                        // Read after each ping. A toggle meanwhile also sets the event, so the
                        // current wait ends early.
                        if (_isShortPolling)
                        {
                            await _settingsChangedEvent.WaitAsync(settings.ShortPollIntervalMilliseconds, cancellationToken);
                        }
                        else
                        {
                            await _settingsChangedEvent.WaitAsync(settings.LongPollIntervalMilliseconds, cancellationToken);
                        }
                    }
                    // Makes a loop that exited through the token finish as cancelled rather than
                    // as completed.
                    cancellationToken.ThrowIfCancellationRequested();
                }, cancellationToken);
            }
            finally
            {
                Log.Info("Stop");
            }
        }

        static byte[] CreatePackets(int bytes)
        {
            // A negative count such as -5 clamps to an empty array.
            var packets = new byte[Math.Max(0, bytes)];
            if (packets.Length != 0) new Random().NextBytes(packets);
            return packets;
        }

        static async Task UdpPingAsync(string host, string port, byte[] packets, CancellationToken cancellationToken)
        {
            var remoteHost = new HostName(host);

            // Each ping opens and disposes a fresh socket.
            using (var socket = new DatagramSocket())
            {
                socket.MessageReceived += (sender, args) =>
                {
                };
                // The token covers only the connect. The store and flush below take no token.
                await socket.ConnectAsync(remoteHost, port).AsTask(cancellationToken);

                using (var writer = new DataWriter(socket.OutputStream))
                {
                    // With an empty array the socket connects and is disposed without sending.
                    if (packets.Length != 0)
                    {
                        writer.WriteBytes(packets);
                        await writer.StoreAsync();
                        await writer.FlushAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Sends one ping with the given settings regardless of IsEnabled or any gating flag, and
        /// saves nothing. Unlike the loop, errors reach the caller.
        /// </summary>
        public async Task TestAsync(NotificationAcceralatorSettings settings, CancellationToken cancellationToken)
        {
            var packets = CreatePackets(settings.SendBytes);
            await UdpPingAsync(settings.Host, settings.Port, packets, cancellationToken);
        }
    }
}
