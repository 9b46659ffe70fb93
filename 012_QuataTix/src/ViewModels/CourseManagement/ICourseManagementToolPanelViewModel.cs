/*
 * Contract for a course management tool panel. It holds flags for being in a course, screen lock
 * and tunnel state, toggle commands for the lock and the tunnel, and an event raised when the
 * screen lock changes. It also gives access to the attendance list dialog.
 */
using System;
using System.Windows.Input;
using DravoNia.UI;
namespace QuataTix.ViewModels.CourseManagement
{
    public interface ICourseManagementToolPanelViewModel
    {
        bool InCourse { get; }
        bool IsScreenLocked { get; }
        bool IsTunnelEnabled { get; }
        ICommand ToggleScreenLockCommand { get; }
        ICommand ToggleTunnelEnableCommand { get; }

        event EventHandler<ScreenLockChangedEventArgs> ScreenLockChanged;

        ICommand ShowAttendanceListCommand { get; }
        IAttendanceListDialogViewModel AttendanceListDialogViewModel { get; }

        IBooleanViewModel AppealAttendanceListButton { get; }
        bool CanShowUserAttendanceList { get; }
    }
}
