/*
 * Holds one viewing client's status as the screen-sharing controller sees it. It combines the
 * remote user status taken at construction with a ready state that starts as Unknown. Status is
 * recomputed from these two fields on every read. Each internal setter raises a change for Status
 * only when SetProperty reports that its value really changed, so bindings see a new Status
 * whenever either input moves.
 */
using QuataTix.Models;
using QuataTix.Models.Remote;
using Prism.Mvvm;

namespace QuataTix.ViewModels.ScreenSharing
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
            _clientReadyState = ScreenSharingClientReadyState.Unknown;
        }

        /// <summary>
        /// ステータス情報のID
        /// </summary>
        public long Id { get; }

        /// <summary>
        /// ユーザー情報
        /// </summary>
        public RemoteUser User { get; }

        /// <summary>
        /// ユーザーステータス
        /// </summary>
        internal RemoteUserStatus UserStatus
        {
            get { return _userStatus; }
            set { if (SetProperty(ref _userStatus, value)) OnPropertyChanged(nameof(Status)); }
        }

        /// <summary>
        /// クライアントの準備状態
        /// </summary>
        internal ScreenSharingClientReadyState ClientReadyState
        {
            get { return _clientReadyState; }
            set { if (SetProperty(ref _clientReadyState, value)) OnPropertyChanged(nameof(Status)); }
        }

        /// <summary>
        /// 画面共有コントローラーから見た視聴クライアントのステータス
        /// </summary>
        public ScreenSharingClientStatus Status
        {
            get
            {
                // User status takes priority, and the ready state matters only when the user
                // status is Good. NoCourse is folded into InvalidCourse, and any user status not
                // listed gives Unknown.
                switch (_userStatus)
                {
                    case RemoteUserStatus.LoggedOut: return ScreenSharingClientStatus.LoggedOut;
                    case RemoteUserStatus.InvalidCourse: return ScreenSharingClientStatus.InvalidCourse;
                    case RemoteUserStatus.NoCourse: return ScreenSharingClientStatus.InvalidCourse;
                    case RemoteUserStatus.IsClientBackground: return ScreenSharingClientStatus.IsClientBackground;
                    case RemoteUserStatus.Good:
                        switch (_clientReadyState)
                        {
                            case ScreenSharingClientReadyState.Preparing: return ScreenSharingClientStatus.Preparing;
                            case ScreenSharingClientReadyState.Readied: return ScreenSharingClientStatus.Readied;
                            // Covers Unknown and any other ready state. A Good user with a freshly
                            // built view model therefore shows Idle until ClientReadyState becomes
                            // Preparing or Readied.
                            default: return ScreenSharingClientStatus.Idle;
                        }
                    default: return ScreenSharingClientStatus.Unknown;
                }
            }
        }
    }
}
