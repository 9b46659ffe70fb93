/*
 * Builds a sample attendance list for one named group. It holds four student users, each wrapped
 * in a UserAttendanceViewModel with a different RemoteUserStatus: Good, InvalidCourse,
 * IsClientBackground and LoggedOut. The counts are literals and are not computed from Users, so
 * editing the list leaves UserCount and AttendanceCount unchanged. The commands, IsEnabled, both
 * feature flags and the group-code dialog are never assigned and stay null or false.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.CourseManagement;
using QuataTix.ViewModels.SelectNote;
using Windows.UI.Xaml.Input;
using Point = Windows.Foundation.Point;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class AttendanceListDialogDesignViewModel : IAttendanceListDialogViewModel, IDialogSource
    {
        public AttendanceListDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new DravoNia.Foundation.ProcessState();
            UserGroupName = "Group Name Here";
            // Each entry uses the same numeric id, 1 to 4, in both UserStatusInfo and RemoteUser,
            // and all four share one SignInId value pair. Only the id, the name and the status
            // vary between rows.
            Users = new List<UserAttendanceViewModel>
            {
                new UserAttendanceViewModel(new UserStatusInfo(1L, new RemoteUser(new SignInId("a", "dravonia"), 1L, "太郎", "ralravia", "ja", Role.Student, null), RemoteUserStatus.Good)),
                new UserAttendanceViewModel(new UserStatusInfo(2L, new RemoteUser(new SignInId("a", "dravonia"), 2L, "花子", "ralravia", "ja", Role.Student, null), RemoteUserStatus.InvalidCourse)),
                new UserAttendanceViewModel(new UserStatusInfo(3L, new RemoteUser(new SignInId("a", "dravonia"), 3L, "三郎", "ralravia", "ja", Role.Student, null), RemoteUserStatus.IsClientBackground)),
                new UserAttendanceViewModel(new UserStatusInfo(4L, new RemoteUser(new SignInId("a", "dravonia"), 4L, "次郎", "ralravia", "ja", Role.Student, null), RemoteUserStatus.LoggedOut)),
            };

            // UserCount matches the four entries above only by hand. AttendanceCount of 1 is
            // likewise a literal and is not derived from the statuses.
            UserCount = 4;
            AttendanceCount = 1;
        }

        public DravoNia.UI.IDialogEvent DialogEvent { get; private set; }
        public DravoNia.Foundation.ProcessState DialogState{ get; private set; }
        public bool IsEnabled{ get; private set; }
        public ICommand HideCommand{ get; private set; }
        public int UserCount{ get; private set; }
        public int AttendanceCount{ get; private set; }
        public ICollection<UserAttendanceViewModel> Users { get; private set; }
        public ICommand RefreshCommand{ get; private set; }
        public IUserGroupCodeDialogViewModel GroupCodeDialogViewModel{ get; private set; }
        public ICommand ShowUserGroupCodeCommand{ get; private set; }
        public string UserGroupName { get; private set; }

        public bool IsCourseAddingSupported{ get; private set; }
        public bool IsAttendingSelfStudySupported{ get; private set; }
    }
}
