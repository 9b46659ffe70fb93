/*
 * Mirrors the server capabilities published by IServerCapabilitiesService as bindable flags.
 * Subscribe hooks the service's change event and copies the current capabilities, the handler
 * copies them again on each change, and Unsubscribe detaches and falls back to
 * ServerCapabilities.Unknown. Every flag getter reads the single _caps value, and the private Caps
 * setter raises PropertyChanged for all five flags together. After each of these three steps the
 * view model raises its own ServerCapabilitiesChanged, even when the capabilities did not differ.
 */
using System;
using QuataTix.Models.Remote;
using QuataTix.Services;
using Prism.Mvvm;

namespace QuataTix.ViewModels.Common
{
    public sealed class ServerCapabilitiesViewModel : BindableBase, IServerCapabilitiesViewModel
    {
        private readonly IServerCapabilitiesService _serverCapabilitiesService;
        private ServerCapabilities _caps;
        /// <summary>
        /// True between Subscribe and Unsubscribe; it makes both calls idempotent and lets the
        /// handler ignore events that arrive after unsubscribing.
        /// </summary>
        private bool _isSubscribed;

        public ServerCapabilitiesViewModel(IServerCapabilitiesService serverCapabilitiesService)
        {
            _serverCapabilitiesService = serverCapabilitiesService;
            Caps = ServerCapabilities.Unknown;
        }

        /// <summary>
        /// Write-only and private: _caps is assigned only through this setter, which notifies every
        /// dependent flag when SetProperty reports a change.
        /// </summary>
        ServerCapabilities Caps
        {
            set
            {
                if (SetProperty(ref _caps, value))
                {
                    OnPropertyChanged(nameof(IsScreenSharingSupported));
                    OnPropertyChanged(nameof(IsScreenSharingDelegationSupported));
                    OnPropertyChanged(nameof(IsDocumentAttachmentSupported));
                    OnPropertyChanged(nameof(IsMaterialBoxUploadDestinationSelectable));
                    OnPropertyChanged(nameof(IsMultiSubmissionSupported));
                }
            }
        }

        public bool IsMaterialBoxUploadDestinationSelectable
        {
            get { return _caps.IsMaterialBoxUploadDestinationSelectable; }
        }

        public bool IsScreenSharingSupported
        {
            get { return _caps.IsScreenSharingSupported; }
        }

        public bool IsScreenSharingDelegationSupported
        {
            get { return _caps.IsScreenSharingDelegationSupported; }
        }

        public bool IsDocumentAttachmentSupported
        {
            get { return _caps.IsDocumentAttachmentSupported; }
        }

        public bool IsMultiSubmissionSupported
        {
            get { return _caps.IsMultiSubmissionSupported; }
        }

        public void Subscribe()
        {
            if (_isSubscribed)
            {
                return;
            }
            _serverCapabilitiesService.ServerCapabilitiesChanged += _serverCapabilitiesService_ServerCapabilitiesChanged;
            // The flag is set before the capabilities are read, so a change event raised from here
            // on passes the handler's guard.
            _isSubscribed = true;
            Caps = _serverCapabilitiesService.ServerCapabilities;
            ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void _serverCapabilitiesService_ServerCapabilitiesChanged(object sender, EventArgs e)
        {
            if (!_isSubscribed)
            {
                return;
            }

            Caps = _serverCapabilitiesService.ServerCapabilities;
            ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Unsubscribe()
        {
            if (!_isSubscribed)
            {
                return;
            }
            _isSubscribed = false;
            _serverCapabilitiesService.ServerCapabilitiesChanged -= _serverCapabilitiesService_ServerCapabilitiesChanged;
            Caps = ServerCapabilities.Unknown;
            ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ServerCapabilitiesChanged;
    }
}
