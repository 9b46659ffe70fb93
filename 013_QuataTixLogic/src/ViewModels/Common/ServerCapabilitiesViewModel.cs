/*
 * Exposes server feature flags to bindings by reading them from a cached ServerCapabilities
 * snapshot. Subscribe attaches to the service's change event, copies its current capabilities and
 * raises ServerCapabilitiesChanged. Each later service event repeats that copy and raise, and
 * Unsubscribe detaches and resets the snapshot to Unknown. The five flag properties have no fields
 * of their own, so any change to the snapshot through the private Caps setter raises notifications
 * for all of them.
 */
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using System;

namespace QuataTix.Logic.ViewModels.Common
{
    
    public sealed class ServerCapabilitiesViewModel: BindableBase, IServerCapabilitiesViewModel
    {
        private readonly IServerCapabilitiesService _serverCapabilitiesService;

        private ServerCapabilities _caps;

        private bool _isSubscribed;

        public ServerCapabilitiesViewModel(IServerCapabilitiesService serverCapabilitiesService)
        {
            _serverCapabilitiesService = serverCapabilitiesService;
            // Starting from Unknown gives the flag getters a snapshot to read before Subscribe is
            // called.
            Caps = ServerCapabilities.Unknown;

        }

        /// <summary>
        /// ボックス保存先に対して Upload 先を選択可能かどうかを取得します。
        /// </summary>
        public bool IsMaterialBoxUploadDestinationSelectable
        {
            get
            {
                return _caps.IsMaterialBoxUploadDestinationSelectable;
            }
        }

        /// <summary>
        /// スクリーンシェアリング機能に対応しているか
        /// </summary>
        public bool IsScreenSharingSupported
        {
            get
            {
                return _caps.IsScreenSharingSupported;
            }
        }

        /// <summary>
        /// スクリーンシェア委譲機能に対応しているか
        /// </summary>
        public bool IsScreenSharingDelegationSupported
        {
            get
            {
                return _caps.IsScreenSharingDelegationSupported;
            }
        }

        /// <summary>
        /// 送信画面に資料添付可能か
        /// </summary>
        public bool IsDocumentAttachmentSupported
        {
            get
            {
                return _caps.IsDocumentAttachmentSupported;
            }
        }

        /// <summary>
        /// 複数の受信者に対する送信が可能か
        /// </summary>
        public bool IsMultiSubmissionSupported
        {
            get
            {
                return _caps.IsMultiSubmissionSupported;
            }
        }

        /// <summary>
        /// サーバ情報を設定し評価を行います。
        /// </summary>
        private ServerCapabilities Caps
        {
            set
            {
                // Notifications fire only when SetProperty reports that the snapshot changed, so
                // assigning an equal value raises nothing.
                if (SetProperty(ref _caps, value))
                {
                    // バインド先に更新を問い合わせることとする。
                    OnPropertyChanged("IsScreenSharingSupported");
                    OnPropertyChanged("IsScreenSharingDelegationSupported");
                    OnPropertyChanged("IsDocumentAttachmentSupported");
                    OnPropertyChanged("IsMaterialBoxUploadDestinationSelectable");
                    OnPropertyChanged("IsMultiSubmissionSupported");
                }
            }
        }

        #region ISubscribablePropertyChangedEventSource

        public event EventHandler ServerCapabilitiesChanged;

        public void Subscribe()
        {
            // A repeated Subscribe is ignored, so the handler is attached at most once and cannot
            // run twice for one service event.
            if (_isSubscribed)
                return;

            _serverCapabilitiesService.ServerCapabilitiesChanged += _serverCapabilitiesService_ServerCapabilitiesChanged;
            _isSubscribed = true;
            Caps = _serverCapabilitiesService.ServerCapabilities; // 更新開始時点で最新を通知する。
            // This is raised on every fresh subscribe, even when the snapshot is unchanged, so
            // listeners always get an initial signal.
            ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        void _serverCapabilitiesService_ServerCapabilitiesChanged(object sender, EventArgs e)
        {
            // A call that arrives while not subscribed is ignored, which keeps the Unknown
            // snapshot in place.
            if (!_isSubscribed)
                return;

            Caps = _serverCapabilitiesService.ServerCapabilities;
            ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Unsubscribe()
        {
            if (!_isSubscribed)
                return;

            // The flag is cleared before detaching, so the handler's guard drops any event that
            // still reaches it from here on.
            _isSubscribed = false;
            _serverCapabilitiesService.ServerCapabilitiesChanged -= _serverCapabilitiesService_ServerCapabilitiesChanged;
            Caps = ServerCapabilities.Unknown; // 利用不能状態を通知する。
            ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
