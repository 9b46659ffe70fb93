/*
 * Exposes server capability flags to data binding. While subscribed, it mirrors the service's
 * current ServerCapabilities; otherwise it reports Unknown. Subscribe attaches to the change event
 * and copies the current value, the handler re-reads the service on every change, and Unsubscribe
 * detaches and resets to Unknown. Each change of the stored capabilities raises notifications for
 * all three flag properties.
 */
using System;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;

namespace QuataTix.Logic.ViewModels.Global
{
    public class ServerCapabilitiesViewModel : BindableBase, IServerCapabilitiesViewModel
    {
        private readonly IServerCapabilitiesService _serverCapabilitiesService;
        /// <summary>
        /// Makes Subscribe and Unsubscribe idempotent, so repeated calls neither add the handler
        /// twice nor remove it when absent.
        /// </summary>
        private bool _isSubscribed;

        private ServerCapabilities _caps;

        public ServerCapabilitiesViewModel(IServerCapabilitiesService serverCapabilitiesService)
        {
            _serverCapabilitiesService = serverCapabilitiesService;
            Caps = ServerCapabilities.Unknown;
        }

        public void Subscribe()
        {
            if(_isSubscribed)
            {
                return;
            }
            _serverCapabilitiesService.ServerCapabilitiesChanged += _serverCapabilitiesService_ServerCapabilitiesChanged;
            _isSubscribed = true;

            // The value is read after the handler is attached, so a change raised in between still
            // reaches the handler.
            Caps = _serverCapabilitiesService.ServerCapabilities;
        }

        void _serverCapabilitiesService_ServerCapabilitiesChanged(object sender, EventArgs e)
        {
            if(!_isSubscribed)
            {   // => Already unsubscribed.
                return;
            }
            Caps = _serverCapabilitiesService.ServerCapabilities;
        }

        public void Unsubscribe()
        {
            if(!_isSubscribed)
            {
                return;
            }
            // The flag is cleared before detaching. An event already on its way then hits the
            // handler's check and is ignored.
            _isSubscribed = false;
            _serverCapabilitiesService.ServerCapabilitiesChanged -= _serverCapabilitiesService_ServerCapabilitiesChanged;
            Caps = ServerCapabilities.Unknown;
        }

        /// <summary>
        /// Private because bindings observe the flag properties rather than the capabilities
        /// object.
        /// </summary>
        private ServerCapabilities Caps
        {
            get { return _caps; }
            set
            {
                // The three flags are read-only projections of _caps and cannot notify on their
                // own. They are notified by name here whenever SetProperty reports a real change.
                if(SetProperty(ref _caps, value))
                {   // => Changed.
                    OnPropertyChanged("IsScreenSharingSupported");
                    OnPropertyChanged("IsScreenSharingDelegationSupported");
                    OnPropertyChanged("IsDocumentAttachmentSupported");
                }
            }
        }

        /// <summary>
        /// スクリーンシェアリングをサポートしているか
        /// </summary>
        public bool IsScreenSharingSupported
        {
            get { return _caps.IsScreenSharingSupported; }
        }

        /// <summary>
        /// スクリーンシェアリング委譲（双方向スクリーンシェアリング）がサポートされているか。
        /// </summary>
        public bool IsScreenSharingDelegationSupported
        {
            get { return _caps.IsScreenSharingDelegationSupported; }
        }

        public bool IsDocumentAttachmentSupported
        {
            get { return _caps.IsDocumentAttachmentSupported; }
        }
    }
}
