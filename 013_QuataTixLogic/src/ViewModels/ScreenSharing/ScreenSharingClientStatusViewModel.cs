/*
 * Tracks one user's state in a screen-sharing session by combining the server-reported
 * RemoteUserStatus with a locally tracked ScreenSharingClientReadyState into the single Status
 * that bindings read. Both inputs are internal, and each setter also raises a change for Status,
 * so views refresh when either part changes.
 */
using DravoNia.UI;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingClientStatusViewModel : BindableBase
    {
        private RemoteUserStatus _userStatus;
        private ScreenSharingClientReadyState _clientReadyState;

        public ScreenSharingClientStatusViewModel(UserStatusInfo statusInfo)
        {
            Id = statusInfo.Id;
            User = statusInfo.User;
            _userStatus = statusInfo.Status;
            // A new client starts as Unknown, so a user whose status is Good shows as Idle until a
            // ready state is set.
            _clientReadyState = ScreenSharingClientReadyState.Unknown;
        }

        public long Id { get; }

        public RemoteUser User { get; }

        internal RemoteUserStatus UserStatus
        {
            get { return _userStatus; }
            set
            {
                // Status is computed, so it must be announced by name whenever SetProperty reports
                // that an input changed. Assigning an unchanged value raises nothing.
                if (SetProperty(ref _userStatus, value))
                {
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        internal ScreenSharingClientReadyState ClientReadyState
        {
            get { return _clientReadyState; }
            set
            {
                if (SetProperty(ref _clientReadyState, value))
                {
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        public ScreenSharingClientStatus Status
        {
            get
            {
                // The ready state matters only when the user status is Good: LoggedOut plus
                // Readied still gives LoggedOut, while Good plus Readied gives Readied. NoCourse
                // and InvalidCourse both become InvalidCourse, and any status not listed maps to
                // Unknown.
                switch (_userStatus)
                {
                    case RemoteUserStatus.LoggedOut:
                        return ScreenSharingClientStatus.LoggedOut;
                    case RemoteUserStatus.NoCourse:
                    case RemoteUserStatus.InvalidCourse:
                        return ScreenSharingClientStatus.InvalidCourse;
                    case RemoteUserStatus.IsClientBackground:
                        return ScreenSharingClientStatus.IsClientBackground;
                    case RemoteUserStatus.Good:
                        switch (_clientReadyState)
                        {
                            case ScreenSharingClientReadyState.Preparing:
                                return ScreenSharingClientStatus.Preparing;
                            case ScreenSharingClientReadyState.Readied:
                                return ScreenSharingClientStatus.Readied;
                            // Covers Unknown and any other ready state that is neither Preparing
                            // nor Readied.
                            default:
                                return ScreenSharingClientStatus.Idle;
                        }
                    default:
                        return ScreenSharingClientStatus.Unknown;
                }
            }
        }
    }
}
