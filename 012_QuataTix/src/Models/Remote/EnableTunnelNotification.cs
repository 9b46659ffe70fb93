/*
 * Immutable message carrying whether the tunnel is switched on or off. Action is always
 * EnableTunnel, and IsEnabled returns the flag exactly as it was constructed, with no other state
 * involved.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class EnableTunnelNotification : IRemoteCourseNotification
    {
        #region Var felds

        private readonly bool _isEnabled;

        #endregion

        #region Constructors

        public EnableTunnelNotification(bool isEnabled)
        {
            _isEnabled = isEnabled;
        }

        #endregion

        #region Public Properties

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.EnableTunnel; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
        }

        #endregion
    }
}
