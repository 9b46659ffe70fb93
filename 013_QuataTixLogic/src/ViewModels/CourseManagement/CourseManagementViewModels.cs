/*
 * Contracts for course management. A tool panel exposes screen lock and tunnel toggles with their
 * current states, an attendance list command and an event for screen locking. The attendance
 * dialog it exposes lists users with user and attendance counts, offers refresh and hide commands,
 * and can open a user group code dialog. Every state member on both contracts is get-only, so
 * changes can only go through the commands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.ApplicationModel.Resources.Core;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using Windows.System.Threading;
using Windows.UI;
using Windows.UI.Xaml;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.EventTracking;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Responses;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Caching;

using Requests = QuataTix.Logic.Models.Remote.Requests;
using IDispatcherServiceTimer = QuataTix.Logic.Services.IDispatcherServiceTimer;
using DravoNia.Foundation;
using QuataTix.Logic.Foundation;
using DravoNia.UI;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Controls.Primitives;
using QuataTix.Logic.Services.ScreenSharing;
using Windows.UI.Popups;
using QuataTix.Logic.Validation;
using Windows.UI.Xaml.Navigation;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.CourseManagement
{
    public interface IAttendanceListDialogViewModel : IDialogSource
    {
        ICommand HideCommand { get; }

        Int32 UserCount { get; }
        Int32 AttendanceCount { get; }
        /// <summary>
        /// Exposed as ICollection rather than IEnumerable, so consumers get Count and the
        /// collection's add and remove members.
        /// </summary>
        ICollection<UserAttendanceViewModel> Users { get; }

        ICommand RefreshCommand { get; }

        /// <summary>
        /// The group code dialog view model is reached through this dialog, with
        /// ShowUserGroupCodeCommand as the declared way to open it.
        /// </summary>
        IUserGroupCodeDialogViewModel GroupCodeDialogViewModel { get; }
        ICommand ShowUserGroupCodeCommand { get; }

        String UserGroupName { get; }
        Boolean IsCourseAddingSupported { get; }
    }

    public interface ICourseManagementToolPanelViewModel
    {
        Boolean InCourse { get; }
        Boolean IsScreenLocked { get; }
        Boolean IsTunnelEnabled { get; }
        ICommand ToggleScreenLockCommand { get; }
        ICommand ToggleTunnelEnableCommand { get; }
        ICommand ShowAttendanceListCommand { get; }
        IAttendanceListDialogViewModel AttendanceListDialogViewModel { get; }

        /// <summary>
        /// This plain EventHandler has no payload, so any state a listener needs must be read from
        /// the panel's properties, such as IsScreenLocked.
        /// </summary>
        event EventHandler ScreenLocked;

        IBooleanViewModel AppealAttendanceListButton { get; }

        bool CanShowUserAttendanceList { get; }
    }
}
