/*
 * Tracks the synchronisation state for screen sharing. It combines the receiver state, whether
 * clients still need to be awaited, and a play handshake between the local user and the remote
 * side. IsSyncWaiting and CanPlaying are computed from the fields. Each mutator records the old
 * computed value first and compares it with the new one in a finally block, so change
 * notifications fire whenever the value flips, even on an early return or an exception. In
 * fullscreen publisher or presenter mode, playback is allowed only after SetUserState starts a
 * session and SetRemoteState confirms it with the matching token.
 */
using System;
using DravoNia.UI;
using QuataTix.Logic.ViewModels;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingSyncState : BindableBase
    {
        private ScreenReceiverState _receiverState;
        private bool _doNotWaitClients;
        private bool _isAllClientReadied;
        private Guid _playSession;
        private bool _isRemotePlaying;

        public ScreenSharingSyncState()
        {
            this._receiverState = ScreenReceiverState.Idle;
            // Starting with all clients ready keeps IsSyncWaiting false until SetClientReadyState
            // reports otherwise.
            this._isAllClientReadied = true;
        }

        public ScreenReceiverState ReceiverState
        {
            get { return this._receiverState; }
            set
            {
                var isCanPlayingOld = this.CanPlaying;
                try
                {
                    // SetProperty compares with ScreenReceiverState equality, which ignores
                    // Publisher, so a change of publisher alone raises neither event.
                    if (this.SetProperty(ref this._receiverState, value))
                    {
                        this.OnReceiverStateChanged();
                    }
                }
                finally
                {
                    // Changing the behavior can flip CanPlaying, so it is compared here in
                    // addition to the receiver-state event.
                    if (this.CanPlaying != isCanPlayingOld)
                    {
                        this.OnCanPlayingChanged();
                    }
                }
            }
        }

        public event EventHandler ReceiverStateChanged;

        private void OnReceiverStateChanged()
        {
            this.ReceiverStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler IsSyncWaitingChanged;

        private void OnIsSyncWatingChanged()
        {
            this.OnPropertyChanged(nameof(this.IsSyncWaiting));
            this.IsSyncWaitingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This stays in force until SetClientReadyState is called with makeWatable true.
        /// </summary>
        public void DoNotWaitClients()
        {
            var isSyncWaitingOld = this.IsSyncWaiting;
            try
            {
                this._doNotWaitClients = true;
            }
            finally
            {
                if (isSyncWaitingOld != this.IsSyncWaiting)
                {
                    this.OnIsSyncWatingChanged();
                }
            }
        }

        public void SetClientReadyState(bool isAllClientReadied, bool makeWatable = false)
        {
            var isSyncWaitingOld = this.IsSyncWaiting;
            try
            {
                if (makeWatable)
                {
                    this._doNotWaitClients = false;
                }
                this._isAllClientReadied = isAllClientReadied;
            }
            finally
            {
                if (isSyncWaitingOld != this.IsSyncWaiting)
                {
                    this.OnIsSyncWatingChanged();
                }
            }
        }

        /// <summary>
        /// This is true only when waiting is allowed and not every client is ready. For example,
        /// with _doNotWaitClients false and _isAllClientReadied false, it is true; with
        /// DoNotWaitClients called, it is false whatever the readiness.
        /// </summary>
        public bool IsSyncWaiting
        {
            get { return !this._doNotWaitClients && !this._isAllClientReadied; }
        }

        internal bool IsUserPlaying { get; private set; }

        internal Guid PlayToken { get; private set; }

        /// <summary>
        /// Every behavior other than the two fullscreen ones can play at once. Those two need the
        /// remote confirmation flag.
        /// </summary>
        public bool CanPlaying
        {
            get
            {
                return (this._receiverState.Behavior != ScreenReceiverBehavior.AsPublisherInFullscreen
                    && this._receiverState.Behavior != ScreenReceiverBehavior.AsPresenterInFullscreen)
                    || this._isRemotePlaying;
            }
        }

        public void SetUserState(Guid playSession, bool isPlaying, bool isLoaded)
        {
            var canPlayingOld = this.CanPlaying;
            try
            {
                // Pausing, an unloaded state or pending client waits reset the whole handshake,
                // including the token, so any later remote confirmation must match a new token.
                if ((!isPlaying) || (!isLoaded) || this.IsSyncWaiting)
                {
                    this._playSession = Guid.Empty;
                    this.IsUserPlaying = false;
                    this.PlayToken = Guid.Empty;
                    this._isRemotePlaying = false;
                    return;
                }
                // A new or different session gets a fresh PlayToken and clears the remote flag.
                // For example, if the session changes from G1 to G2, a confirmation still carrying
                // G1's token is ignored.
                if ((!this.IsUserPlaying) || (this._playSession != playSession))
                {
                    this._playSession = playSession;
                    this.IsUserPlaying = true;
                    this.PlayToken = Guid.NewGuid();
                    this._isRemotePlaying = false;
                    return;
                }
                // The same session continuing changes nothing that matters here.
                this.IsUserPlaying = true;
            }
            finally
            {
                if (this.CanPlaying != canPlayingOld)
                {
                    this.OnCanPlayingChanged();
                }
            }
        }

        public void SetRemoteState(bool isPlaying, Guid playToken)
        {
            // The call is ignored unless the remote side reports playing, the user is playing and
            // playback is not yet allowed.
            if ((!isPlaying) || (!this.IsUserPlaying) || this.CanPlaying)
            {
                return;
            }
            // Only a confirmation carrying the current session's token counts. Tokens from earlier
            // sessions are ignored.
            if (playToken != this.PlayToken)
            {
                return;
            }
            var canPlayingOld = this.CanPlaying;
            try
            {
                this._isRemotePlaying = true;
            }
            finally
            {
                if (canPlayingOld != this.CanPlaying)
                {
                    this.OnCanPlayingChanged();
                }
            }
        }

        private void OnCanPlayingChanged()
        {
            this.OnPropertyChanged(nameof(this.CanPlaying));
        }
    }
}
