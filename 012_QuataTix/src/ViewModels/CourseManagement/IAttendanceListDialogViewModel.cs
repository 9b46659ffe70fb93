/*
 * Contract for a dialog that lists users with their attendance. It exposes the total user count
 * and the attendance count, a refresh command, the user group name, and a dialog that shows the
 * group code.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.ViewModels.SelectNote;
namespace QuataTix.ViewModels.CourseManagement
{
    public interface IAttendanceListDialogViewModel : IDialogSource
    {
        ICommand HideCommand { get; }

        int UserCount { get; }

        int AttendanceCount { get; }

        ICollection<UserAttendanceViewModel> Users { get; }

        ICommand RefreshCommand { get; }

        IUserGroupCodeDialogViewModel GroupCodeDialogViewModel { get; }
        ICommand ShowUserGroupCodeCommand { get; }
        string UserGroupName { get; }
        bool IsCourseAddingSupported { get; }
    }
}
