/*
 * Exposes a course management tool panel whose attendance dialog is a sample
 * AttendanceListDialogDesignViewModel, created once in the constructor. The boolean state stays
 * false, and the three commands stay null unless a caller sets them through their public setters.
 */
using System;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.DesignViewModels.Controls;
using QuataTix.ViewModels.CourseManagement;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class CourseManagementToolPanelDesignViewModel : ICourseManagementToolPanelViewModel
    {
        /// <summary>
        /// Kept in a readonly field so that AttendanceListDialogViewModel returns the same instance
        /// on every read and does not rebuild the sample list.
        /// </summary>
        private readonly AttendanceListDialogDesignViewModel _attendanceListDialogDesignViewModel;

        public CourseManagementToolPanelDesignViewModel()
        {
            this._attendanceListDialogDesignViewModel = new AttendanceListDialogDesignViewModel();
        }

        public bool InCourse { get; private set; }

        public bool IsScreenLocked { get; private set; }

        public bool IsTunnelEnabled { get; private set; }

        public ICommand ToggleScreenLockCommand { get; set; }

        public ICommand ToggleTunnelEnableCommand { get; set; }

        /// <summary>
        /// The empty delegate initializer means raising ScreenLockChanged needs no null check even
        /// when nothing is subscribed. Nothing in this class raises it.
        /// </summary>
        public event EventHandler<ScreenLockChangedEventArgs> ScreenLockChanged = delegate { };

        public ICommand ShowAttendanceListCommand { get; set; }

        public IAttendanceListDialogViewModel AttendanceListDialogViewModel => this._attendanceListDialogDesignViewModel;

        public IBooleanViewModel AppealAttendanceListButton { get; private set; }

        public bool CanShowUserAttendanceList { get; private set; }
    }
}
