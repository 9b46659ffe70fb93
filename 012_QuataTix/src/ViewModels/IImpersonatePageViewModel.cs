/*
 * Drives a paged picker with three stages, grade, user group and student, before impersonating a
 * student. Each stage has its own list, current selection, typed async select command, show and
 * reload commands, page flag and optional message. PageIndex, AvailablePageCount and back and
 * forward commands with their availability flags track movement between pages, and a teacher path
 * offers password query and quick-login dialogs.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.Controls;

namespace QuataTix.ViewModels
{
    public interface IImpersonatePageViewModel
    {
        /// <summary>
        /// PageIndex is settable, while the Is*Page flags and AvailablePageCount are read-only.
        /// </summary>
        int PageIndex { get; set; }
        IProcessState ShowProgressState { get; }
        IProcessState ProcessState { get; }
        string AppVersionString { get; }
        string SchoolName { get; }

        string SelectedStudentGrade { get; }
        RemoteUserGroup SelectedStudentGroup { get; }
        UserTag SelectedStudent { get; }

        IEnumerable<RemoteGrade> StudentGrades { get; }
        IEnumerable<UserTag> Students { get; }

        /// <summary>
        /// The grade stage selects by a plain string, while the group and student stages select by
        /// RemoteUserGroup and UserTag objects.
        /// </summary>
        IAsyncCommand<string> SelectStudentGradeCommand { get; }
        IAsyncCommand ShowStudentGradePageCommand { get; }
        ICommand ReloadStudentGradePageCommand { get; }

        IAsyncCommand<RemoteUserGroup> SelectStudentGroupCommand { get; }
        IAsyncCommand ShowStudentGroupPageCommand { get; }
        ICommand ReloadStudentGroupPageCommand { get; }

        IAsyncCommand<UserTag> SelectStudentCommand { get; }
        IAsyncCommand ShowStudentPageCommand { get; }
        ICommand ReloadStudentPageCommand { get; }

        /// <summary>
        /// Impersonation is a plain ICommand, while stage selections are async commands with typed
        /// arguments.
        /// </summary>
        ICommand ImpersonateAsStudentCommand { get; }

        bool IsOffline { get; }

        IEnumerable<RemoteUserGroup> StudentGroups { get; }

        bool IsStudentGradePage { get; }
        bool IsStudentGroupPage { get; }
        bool IsStudentPage { get; }
        int AvailablePageCount { get; }

        IAsyncCommand GoBackCommand { get; }
        IAsyncCommand GoForwordCommand { get; }
        bool CanGoBack { get; }
        bool CanGoForword { get; }

        IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel { get; }

        IQueryTextDialogViewModel QueryTeacherPasswordDialogViewModel { get; }

        /// <summary>
        /// Teacher entry point, paired with the teacher password query dialog above and the teacher
        /// quick-login dialog below.
        /// </summary>
        ICommand TeacherCommand { get; }

        ITeacherQuickLoginDialogViewModel TeacherQuickLoginDialogViewModel { get; }

        bool HasStudentGradePageMessage { get; }
        string StudentGradePageMessage { get; }
        bool HasStudentGroupPageMessage { get; }
        string StudentGroupPageMessage { get; }
        bool HasStudentPageMessage { get; }
        string StudentPageMessage { get; }
    }
}
