/*
 * Holds the screen-sharing sync state: whether playback waits for client PCs, the receiver state,
 * and a play handshake between the local user and the remote end. IsSyncWaiting and CanPlaying are
 * derived from fields rather than stored. Every mutator reads the derived value first and compares
 * it again in a finally block, so a change notification is raised only when the value actually
 * flips. SetUserState drops the user's play session while IsSyncWaiting is true. In the fullscreen
 * behaviors, CanPlaying becomes true only after SetRemoteState echoes the token that SetUserState
 * issued.
 */
namespace QuataTix.ViewModels.ScreenSharing
{
    using System;

    using Prism.Mvvm;

    /// <summary>
    /// 画面共有の同期状態を公開します。
    /// </summary>
    public sealed class ScreenSharingSyncState : BindableBase
    {
        ScreenReceiverState _receiverState;
        bool _doNotWaitClients;
        bool _isAllClientReadied;
        Guid _playSession;
        bool _isRemotePlaying;

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public ScreenSharingSyncState()
        {
            _receiverState = ScreenReceiverState.Idle;
            // Starting with all clients ready keeps IsSyncWaiting false until SetClientReadyState
            // reports otherwise.
            _isAllClientReadied = true;
        }

        /// <summary>
        /// 同期を待っているかどうかを取得します。
        /// </summary>
        public bool IsSyncWaiting
        {
            get
            {
                // The override set by DoNotWaitClients beats the ready flag. Only
                // SetClientReadyState with makeWatable clears it.
                if (_doNotWaitClients)
                {
                    return false;
                }
                return !_isAllClientReadied;
            }
        }

        /// <summary>
        /// 現在の状態を取得します。
        /// </summary>
        public ScreenReceiverState ReceiverState
        {
            get
            {
                return _receiverState;
            }
            set
            {
                // CanPlaying depends on the behavior of the receiver state, so it is captured
                // before the change and compared afterwards.
                var can = CanPlaying;
                try
                {
                    // SetProperty raises PropertyChanged for ReceiverState and returns true only
                    // when the new value differs.
                    if (SetProperty(ref _receiverState, value))
                    {
                        OnReceiverStateChanged();
                    }
                }
                finally
                {
                    if (can != CanPlaying)
                    {
                        OnCanPlayingChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 状態が変更された時に発生します。
        /// </summary>
        public event EventHandler ReceiverStateChanged;

        /// <summary>
        /// <see cref="ReceiverStateChanged" />イベントを発生させます。
        /// </summary>
        void OnReceiverStateChanged()
        {
            ReceiverStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 状態が変更された時に発生します。
        /// </summary>
        public event EventHandler IsSyncWaitingChanged;

        /// <summary>
        /// <see cref="IsSyncWaitingChanged" />イベントを発生させます。
        /// </summary>
        void OnIsSyncWatingChanged()
        {
            OnPropertyChanged("IsSyncWaiting");
            IsSyncWaitingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// クライアントPCにかかわらず、再生します。
        /// </summary>
        public void DoNotWaitClients()
        {
            var i = IsSyncWaiting;
            try
            {
                _doNotWaitClients = true;
            }
            finally
            {
                if (i != IsSyncWaiting)
                {
                    OnIsSyncWatingChanged();
                }
            }
        }

        /// <summary>
        /// クライアントの準備状態を設定します。
        /// </summary>
        public void SetClientReadyState(bool isAllClientReadied, bool makeWatable = false)
        {
            var i = IsSyncWaiting;
            try
            {
                // Without makeWatable, an earlier DoNotWaitClients stays in force, so setting the
                // ready flag to false still leaves IsSyncWaiting false.
                if (makeWatable)
                {
                    _doNotWaitClients = false;
                }
                _isAllClientReadied = isAllClientReadied;
            }
            finally
            {
                if (i != IsSyncWaiting)
                {
                    OnIsSyncWatingChanged();
                }
            }
        }

        /// <summary>
        /// ユーザが再生しているかどうかを取得します。
        /// </summary>
        internal bool IsUserPlaying
        {
            get;
            private set;
        }

        /// <summary>
        /// ユーザが再生しているトークンを取得します。
        /// </summary>
        internal Guid PlayToken
        {
            get;
            private set;
        }

        /// <summary>
        /// 再生できるかを取得します。
        /// </summary>
        public bool CanPlaying
        {
            get
            {
                // && binds tighter than ||. The result is true when the behavior is neither
                // fullscreen behavior, or, in either fullscreen behavior, once _isRemotePlaying
                // has been set.
                return _receiverState.Behavior != ScreenReceiverBehavior.AsPublisherInFullscreen
                    && _receiverState.Behavior != ScreenReceiverBehavior.AsPresenterInFullscreen
                    || _isRemotePlaying;
            }
        }

        /// <summary>
        /// ユーザー側の再生状態を設定します。
        /// </summary>
        public void SetUserState(Guid playSession, bool isPlaying,
            bool isLoaded)
        {
            var can = CanPlaying;
            try
            {
                // Stopping, an unloaded source or waiting for clients drops the session, the token
                // and the remote confirmation. In a fullscreen behavior this turns CanPlaying
                // false.
                if (!isPlaying || !isLoaded || IsSyncWaiting)
                {
                    _playSession = Guid.Empty;
                    IsUserPlaying = false;
                    PlayToken = Guid.Empty;
                    _isRemotePlaying = false;
                }
                else if (!IsUserPlaying || _playSession != playSession)
                {
                    _playSession = playSession;
                    IsUserPlaying = true;
                    PlayToken = Guid.NewGuid();
                    _isRemotePlaying = false;
                }
                else
                {
                    IsUserPlaying = true;
                }
            }
            finally
            {
                if (can != CanPlaying)
                {
                    OnCanPlayingChanged();
                }
            }
        }

        /// <summary>
        /// 他端の再生状態を設定します。
        /// </summary>
        public void SetRemoteState(bool isPlaying, Guid playToken)
        {
            // A remote report is considered only when it says playing, the user is playing and
            // CanPlaying is still false. For example, in a fullscreen behavior, SetUserState(S,
            // true, true) issues token T. SetRemoteState(true, T) then turns CanPlaying true,
            // while a report carrying any other token is ignored.
            if (!isPlaying || !IsUserPlaying || CanPlaying)
            {
                return;
            }
            if (playToken != PlayToken)
            {
                return;
            }
            var can = CanPlaying;
            try
            {
                _isRemotePlaying = true;
            }
            finally
            {
                if (can != CanPlaying)
                {
                    OnCanPlayingChanged();
                }
            }
        }

        /// <summary>
        /// CanPlayingが変わったら発火させます。
        /// </summary>
        void OnCanPlayingChanged()
        {
            OnPropertyChanged(nameof(CanPlaying));
        }
    }
}
