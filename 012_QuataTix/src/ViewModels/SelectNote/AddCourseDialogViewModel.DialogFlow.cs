/*
 * Runs the add-course dialog: it receives a user session and a current-note proxy, starts on the
 * user-group page, and ends by creating a subject and course and handing the new course to Submit
 * as the dialog result. After a course is created, the completion message is shown, followed by a
 * group-code dialog and a member how-to dialog only when the entry carries a group code. Releasing
 * the dialog cancels pending list and function work, awaits it, and only then clears the session
 * and note. Work is cancelled through a shared token context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel,
        IListPageNavigationDialogViewModel
    {
        #region Settings and page management

        private interface IGoBackSupport
        {
            void GoBack();
        }

        private enum PageIndex
        {
            SelectUserGroup,
            SelectSubject,
            NewSubject_FromSelectSubject,
            NewSubject_FromSelectUserGroup,
            ResolveConflict_FromNewSubject_FromSelectSubject,
            ResolveConflict_FromNewSubject_FromSelectUserGroup,
            Confirm_FromSelectSubject,
            Confirm_FromNewSubject_FromSelectSubject,
            Confirm_FromNewSubject_FromSelectUserGroup,
            Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject,
            Confirm_FromResolveConflict_FromNewSubject_FromSelectUserGroup,
        }

        public async Task<DialogResult<LocalCourseView>> ShowAsync(IUserSession userSession, ICurrentNoteProxy currentNote)
        {
            // The setup lambda stores the session and note before the first page is shown, so page
            // code can rely on both being set.
            return await ShowDialogAsync(() =>
            {
                _userSession = userSession;
                _currentNote = currentNote;

                ShowSelectUserGroupPage();
            });
        }

        /// <summary>
        /// The awaits come before the fields are cleared, so work still running here keeps the
        /// session and note.
        /// </summary>
        protected override async Task OnReleaseDialogAsync()
        {
            _appealAttendanceListButton.Value = false;
            _listExecutor.CancelAll();
            await _listExecutor.FlushAsync();
            _cancellationTokenContext.Cancel();
            await _funcExecutor.RunAsync(() => { });
            for (int i = 0; i < _doubleBufferedContents.Length; i++)
                _doubleBufferedContents[i] = null;
            _userSession = null;
            // The NotOpened proxy is restored instead of null: its notify methods do nothing and
            // complete at once, so later calls need no null check.
            _currentNote = CurrentNoteProxy.NotOpened;
        }

        #endregion

        #region Page content

        /// <summary>
        /// Only OtherTeacherSubject changes the completion text; NewSubject and MySubject both get
        /// the "add" message.
        /// </summary>
        private enum CourseEntryType
        {
            NewSubject,
            MySubject,
            OtherTeacherSubject,
        }

        #endregion

        #region IAddCourseDialogViewModel implementation

        private async Task SubmitAsync(CourseEntry entry)
        {
            // The token provider is disposed in finally, whether the run succeeds, is cancelled or
            // throws.
            var ct = _cancellationTokenContext.GetTokenProvider();
            try
            {
                await _funcExecutor.RunAsync(async () =>
                {
                    LocalCourseView local;
                    // Only the server call runs under the progress state; selecting the course,
                    // notifying the note and the messages run after it ends.
                    using (ShowProgressState.BeginProcessing())
                    {
                        local = await _userSession.CreateSubjectAndCourseAsync(entry.Subject.SubjectName, entry.UserGroup, ct.Token);
                    }

                    _userSession.SelectCourse(local);
                    await _currentNote.OnNotifyCourseAddedAsync();
                    await ShowCompletedMessageAsync(entry);
                    // Submit runs last, so the dialog result is set only after the course is
                    // selected, the note is notified and every message is closed.
                    Submit(local);
                }, ct.Token);
            }
            finally
            {
                ct.Dispose();
            }
        }

        #endregion

        private async Task SelectUserGroupAsync(RemoteUserGroup userGroup)
        {
            // No subject is preselected, so null is passed as the second argument.
            await ShowSelectSubjectPageAsync(userGroup, null);
        }

        #region Messages

        private async Task ShowCompletedMessageAsync(CourseEntry entry)
        {
            List<IDialogCommand> buttons;
            // With a group code, more dialogs follow, so the button reads "Next"; without one it
            // reads "OK" and the flow stops after this message.
            if (!string.IsNullOrEmpty(entry.UserGroupCode))
            {
                buttons = new List<IDialogCommand>
                {
                    new ResourceDialogCommand
                    {
                        Id = true,
                        Label = new ResourceStringResolver("Code_Next"),
                    },
                };
            }
            else
            {
                buttons = new List<IDialogCommand>
                {
                    new ResourceDialogCommand
                    {
                        Id = true,
                        Label = new ResourceStringResolver("Code_Ok"),
                    },
                };
            }

            await _messageDialogService.ShowResourceAsync(
                entry.EntryType == CourseEntryType.OtherTeacherSubject
                    ? new ResourceStringResolver("Code_FinishJoinSubjectFormat", entry.UserGroup.GroupName, entry.Subject.SubjectName)
                    : new ResourceStringResolver("Code_FinishAddSubjectFormat", entry.UserGroup.GroupName, entry.Subject.SubjectName)
                , buttons
                );

            if (string.IsNullOrEmpty(entry.UserGroupCode))
                return;

            await ShowUserGroupCodeDialogAsync(new RemoteUserGroupEx(entry.UserGroup, entry.UserGroupCode));
            await ShowHowToAddUserGroupMemberDialogAsync();
        }

        private async Task ShowUserGroupCodeDialogAsync(RemoteUserGroupEx userGroup)
        {
            await _groupCodeDialogViewModel.ShowAsync(userGroup, async ct =>
            {
                // This callback may run after release has set the session to null; it then reports
                // 0 users.
                if (_userSession == null)
                    return 0;
                return await _userSession.CountUsersInGroupAsync(userGroup.GroupId, ct);
            });
        }

        private async Task ShowHowToAddUserGroupMemberDialogAsync()
        {
            // The flag stays true only while the how-to dialog is open; finally resets it even if
            // that dialog throws.
            _appealAttendanceListButton.Value = true;
            try
            {
                await _howToAddUserGroupMemberDialogViewModel.ShowAsync();
            }
            finally
            {
                _appealAttendanceListButton.Value = false;
            }
        }

        #endregion
    }
}
