/*
 * Tracks whether the current window is visible and mirrors each change into three places: the
 * IsActivated flag, the NotificationAcceralator and a published WindowActivationStateChangedEvent.
 * Monitoring starts in the constructor by subscribing to Window.Current.VisibilityChanged and
 * immediately reporting the present visibility, so subscribers get an initial value. Dispose marks
 * the instance disposed and unsubscribes; after that Start does nothing and late events are
 * ignored.
 */
namespace QuataTix.Services
{
    using System;
    using QuataTix.Events.Services;
    using Prism.Events;
    using Windows.UI.Core;
    using Windows.UI.Xaml;

    // ウィンドウアクティビティモニタを表します。
    public sealed partial class WindowActivityMonitor : IDisposable, IWindowActivityMonitor
    {
        private bool _isDisposed;
        private readonly NotificationAcceralator _notificationAcceralator;
        private bool _isStarted;
        private readonly WindowActivationStateChangedEvent _windowActivationStateChangedEvent;
        private bool _isActivated;
        private Window _currentWindow;

        // WindowActivityMonitor クラスの新しいインスタンスを初期化します。
        public WindowActivityMonitor(IEventAggregator eventAggregator, NotificationAcceralator notificationAcceralator)
        {
            _notificationAcceralator = notificationAcceralator;

            _windowActivationStateChangedEvent = eventAggregator.GetEvent<WindowActivationStateChangedEvent>();

            Start();
        }

        // ウィンドウがアクティブ化されているかどうかを取得します。
        public bool IsActivated
        {
            get { return _isActivated; }
        }

        // 監視を開始します。
        private void Start()
        {
            if (_isDisposed || _isStarted)
            {
                return;
            }

            _isStarted = true;

            // If Window.Current is null, nothing is subscribed and IsActivated stays false, even
            // though _isStarted is already set to true.
            if (_currentWindow == null)
            {
                _currentWindow = Window.Current;

                if (_currentWindow != null)
                {
                    _currentWindow.VisibilityChanged += Current_VisibilityChanged;

                    OnCurrentWindowVisibleChanged(_currentWindow.Visible);
                }
            }
        }

        // 監視を停止します。
        private void Stop()
        {
            if (!_isStarted)
            {
                return;
            }

            _isStarted = false;

            if (_currentWindow != null)
            {
                _currentWindow.VisibilityChanged -= Current_VisibilityChanged;
                _currentWindow = null;
            }
        }

        // ウィンドウの可視性が変更したとき
        private void Current_VisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            // Guards against events raised after Dispose, which would otherwise keep publishing
            // state.
            if (_isDisposed)
            {
                return;
            }

            OnCurrentWindowVisibleChanged(e.Visible);
        }

        /// <summary>
        /// Visibility is treated as activation: true publishes true and false publishes false, with
        /// the flag set before either notification goes out.
        /// </summary>
        private void OnCurrentWindowVisibleChanged(bool visible)
        {
            if (visible)
            {
                _isActivated = true;

                _notificationAcceralator.SetWindowActivationState(true);

                _windowActivationStateChangedEvent.Publish(true);
            }
            else
            {
                _isActivated = false;

                _notificationAcceralator.SetWindowActivationState(false);

                _windowActivationStateChangedEvent.Publish(false);
            }
        }

        // このインスタンスに使用されているすべてのリソースを破棄します。
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Stop unsubscribes and clears the window reference, so the window no longer holds
            // this instance through its handler.
            Stop();
        }
    }
}
