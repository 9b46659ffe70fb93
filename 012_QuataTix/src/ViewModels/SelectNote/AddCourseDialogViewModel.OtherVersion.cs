/*
 * Drives the add-course dialog's page flow: choosing a user group (asking for its code when the
 * teacher did not create it) or creating one, then choosing or naming a subject, resolving
 * same-name conflicts, confirming and joining. Each page is a view model built with callbacks into
 * these methods and installed with SetContent under a PageIndex. Remote calls run inside a
 * RemoteOperation, and local data work inside a child scope of _currentNote; both are disposed
 * when the step ends. Steps bracket their work with ProcessState.NotifyProcessStartAsync and
 * NotifyProcessFinish. The same-name lookups share _cancellationTokenContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using Prism.Windows.AppModel;


namespace QuataTix.ViewModels.SelectNote
{
    // Another version's members of AddCourseDialogViewModel, out of the build: their jobs are done by
    // CreateUserGroupAsync, ShowSelectSubjectPageAsync, DispatchAsync, SetConfirmAddSubjectPageAsync
    // and the release in AddCourseDialogViewModel.DialogFlow.cs, which the built code calls.
    public sealed partial class AddCourseDialogViewModel
    {
        private void ShowSelectUserGroupPage()
        {
            // The page gets two callbacks: one for picking an existing group and one for creating
            // a new group.
            var vm = new SelectUserGroupPageViewModel(_safeCommandFactory, _messageDialogService, _resourceLoader, _userSession, ProcessState, ShowProgressState, _listExecutor,
                            // userGroup
                            async userGroup =>
                            {
                                await ProcessState.NotifyProcessStartAsync();
                                var proceed = true;
                                string userGroupCode = null;
                                // A group created by another teacher needs its group code. If the
                                // code dialog returns anything but Ok, proceed becomes false and
                                // nothing is selected. A group the teacher created goes straight
                                // on with a null code.
                                if (_userSession.Teacher.UserSchoolId != userGroup.CreatorUserSchoolId)
                                {
                                    _groupCodeDialogViewModel.Reset(userGroup.GroupName);
                                    var result = await _groupCodeDialogViewModel.OpenDialogAndWaitAsync();
                                    if (result == DialogResult.Ok)
                                    {
                                        userGroupCode = _groupCodeDialogViewModel.UserGroupCode;
                                    }
                                    else
                                    {
                                        proceed = false;
                                    }
                                }
                                if (proceed)
                                    await SelectUserGroupAsync(userGroup, userGroupCode);
                                // Runs whether or not the group was selected, so the start at the
                                // top of the callback is always matched.
                                ProcessState.NotifyProcessFinish();
                            },
                            () => CreateNewUserGroupAsync()
                            );

            SetContent(PageIndex.SelectUserGroup, vm);
        }

        private async Task CreateNewUserGroupAsync()
        {
            await ProcessState.NotifyProcessStartAsync();
            var parameter = CreateNewUserGroupParameter.Default;
            var reInputGroupName = true;
            // Only Cancel in the creation-options dialog sets the flag again and reopens the name
            // dialog. Ok, Close and the name dialog's own Cancel end the loop after one pass.
            while (reInputGroupName)
            {
                reInputGroupName = false;
                _groupNameDialogViewModel.InputText = parameter.GroupName;
                var result = await _groupNameDialogViewModel.OpenDialogAndWaitAsync();
                switch (result)
                {
                    case DialogResult.Ok:
                        // A second dialog collects the explanation text and the sub-group and code
                        // options. The group is built only when both dialogs return Ok.
                        var dialog = new CreateUserGroupDialog(false);
                        var o = await dialog.ShowAsync();
                        switch (o)
                        {
                            case DialogResult.Ok:
                                parameter.GroupName = _groupNameDialogViewModel.InputText;
                                parameter.ExplanationText = dialog.ExplanationText.Text;
                                parameter.IsShowSubGroup = dialog.CreateWithSubGroups;
                                parameter.IsSpecifyCodes = dialog.SpecifyAsCode;

                                using (var operation = new RemoteOperation(ProcessState, _listExecutor, _safeCommandFactory, false))
                                {
                                    using (var scope = _currentNote.CreateChildScope())
                                    {
                                        var userGroup = await operation.CreateRemoteUserGroupAsync(_resourceLoader, parameter);
                                        var userGroupCode = (string)null;
                                        // A protected group gets a random code whose length comes
                                        // from the user's ShortUserGroupRandomCharacterCount. An
                                        // unprotected group keeps a null code.
                                        if (userGroup.IsProtected)
                                        {
                                            userGroupCode = Randomizer.RandomString(_userSession.User.ShortUserGroupRandomCharacterCount);
                                        }
                                        BeginNewSubjectFromSelectUserGroup(userGroup, userGroupCode);
                                    }
                                    // This leaves the inner switch after the operation and scope
                                    // are disposed, and it leaves the flag false, so the loop
                                    // ends.
                                    break;
                                }
                            case DialogResult.Cancel:
                                reInputGroupName = true;
                                break;
                            case DialogResult.Close:
                                break;
                        }
                        break;
                    // Cancel on the name dialog shows the how-to-add-members dialog and ends the
                    // loop without creating a group.
                    case DialogResult.Cancel:
                        await _howToAddUserGroupMemberDialogViewModel.OpenDialogAndWaitAsync();
                        break;
                    case DialogResult.Close:
                        break;
                }
            }

            // Matches the start at the top, after the loop has ended by any path.
            ProcessState.NotifyProcessFinish();
        }

        private async Task SelectUserGroupAsync(RemoteUserGroup userGroup, string userGroupCode)
        {
            using (var operation = new RemoteOperation(ProcessState, _listExecutor, _safeCommandFactory, false))
            {
                var courseEntry = new CourseEntry(_currentNote);
                // The subjects are read for the current note, not for the chosen group. The count
                // decides the next page.
                var subjects = await operation.GetSubjectsAsync(courseEntry);

                if (subjects.Count > 0)
                {
                    ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
                }
                else
                {
                    // With no subjects to list, the how-to dialog is shown in its own start/finish
                    // bracket. Only Ok on it starts a new subject for the group.
                    await ProcessState.NotifyProcessStartAsync();
                    var result = await _howToAddUserGroupMemberDialogViewModel.OpenDialogAndWaitAsync();
                    if (result == DialogResult.Ok)
                    {
                        BeginNewSubjectFromSelectUserGroup(userGroup, userGroupCode);
                    }
                    ProcessState.NotifyProcessFinish();
                }
            }
        }

        // 科目を選択している画面から科目名を入力していく画面へ
        private async Task SubmitNewSubjectNameFromSelectSubjectPageAsync(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects, string subjectName)
        {
            await ProcessState.NotifyProcessStartAsync();
            using (var operation = new RemoteOperation(ProcessState, _listExecutor, _safeCommandFactory))
            using (var scope = _currentNote.CreateChildScope())
            {
                // The shared context is reset so that a cancel left over from an earlier lookup
                // does not stop this one.
                this._cancellationTokenContext.Reset();
                var targetCourseEntry = new CourseEntry(scope);
                var sameNameSubjects = await operation.GetSameNameSubjectsAsync(targetCourseEntry, subjectName, this._cancellationTokenContext);
                // When the lookup was cancelled, nothing is created and no page changes. The
                // method only reports finish.
                if (this._cancellationTokenContext.IsCanceled == false)
                {
                    // All false means no existing subject has this name, so a new course entry is
                    // created for the chosen group and submitted. Otherwise the user picks among
                    // the same-name subjects.
                    if (sameNameSubjects.All == false)
                    {
                        // 同じ名前の科目はなかった → 授業を作る
                        var selectedCourseEntry = new CourseEntry(scope, userGroup);
                        selectedCourseEntry.InitializeNew(subjectName);
                        await SubmitCourseAsync(selectedCourseEntry);
                    }
                    else
                    {
                        // 同じ名前の科目があった → どの科目か選んでもらう
                        ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(userGroup, userGroupCode, subjects, subjectName, sameNameSubjects);
                    }
                }
            }
            ProcessState.NotifyProcessFinish();
        }

        // グループを選ぶ最初の画面から科目名を入力していく画面へ
        private async Task SubmitNewSubjectNameFromSelectUserGroupPageAsync(RemoteUserGroup userGroup, string userGroupCode, string subjectName)
        {
            await ProcessState.NotifyProcessStartAsync();
            using (var operation = new RemoteOperation(ProcessState, _listExecutor, _safeCommandFactory))
            using (var scope = _currentNote.CreateChildScope())
            {
                // The steps are the same as in the method above. The differences are that there is
                // no subject list to pass on and a different conflict page is opened.
                this._cancellationTokenContext.Reset();
                var targetCourseEntry = new CourseEntry(scope);
                var sameNameSubjects = await operation.GetSameNameSubjectsAsync(targetCourseEntry, subjectName, this._cancellationTokenContext);
                if (this._cancellationTokenContext.IsCanceled == false)
                {
                    if (sameNameSubjects.All == false)
                    {
                        // 同じ名前の科目はなかった → 授業を作る
                        var selectedCourseEntry = new CourseEntry(scope, userGroup);
                        selectedCourseEntry.InitializeNew(subjectName);
                        await SubmitCourseAsync(selectedCourseEntry);
                    }
                    else
                    {
                        // 同じ名前の科目があった → どの科目か選んでもらう
                        ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, subjectName, sameNameSubjects);
                    }
                }
            }
            ProcessState.NotifyProcessFinish();
        }

        //他クラス・別先生のコレクションによって開始
        private async Task ShowConfirmPageFromSelectSubjectPageAsync(CourseEntry courseEntry, List<LocalSubject> subjects)
        {
            await ProcessState.NotifyProcessStartAsync();
            using (var operation = new RemoteOperation(ProcessState, _listExecutor, _safeCommandFactory))
            using (var scope = _currentNote.CreateChildScope())
            {
                // CreatorUserSchoolId must hold a value, because .Value on an empty nullable
                // throws. The root-folder children are fetched to find groups already attached to
                // this subject.
                var children = await operation.GetChildrenAsync(_userSession.User.CreatorUserSchoolId.Value, AttendanceListFolderType.Root);
                var comment = String.Empty;
                switch (courseEntry.EntryType)
                {
                    case CourseEntryType.MySubject:
                        // The comment text receives the user groups of every child course whose
                        // subject ID matches the entry's subject. Any entry type other than
                        // MySubject or OtherTeacherSubject leaves the comment empty.
                        comment = GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, children.Where(entry => entry.CourseSubjectId == courseEntry.Subject.SubjectId).SelectMany(entry => entry.CourseUserGroup).Select(entry => entry.UserGroup).ToList());
                        break;
                    case CourseEntryType.OtherTeacherSubject:
                        comment = GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, children.Where(entry => entry.CourseSubjectId == courseEntry.Subject.SubjectId).SelectMany(entry => entry.CourseUserGroup).Select(entry => entry.UserGroup).ToList());
                        break;
                }
                var vm = new ConfirmAddCoursePageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, SubmitCourseAsync,
                                courseEntry,
                                comment,
                                () =>
                                {
                                    // The back action reopens the new-subject page with the
                                    // subject name and list filled in, so the user can type a
                                    // different name.
                                    ShowNewSubjectPageFromSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects, courseEntry.Subject.SubjectName);
                                }
                    );
                SetContent(PageIndex.Confirm_FromSelectSubject, vm);
            }
            ProcessState.NotifyProcessFinish();
        }

        protected override async Task OnReleaseDialogAsync()
        {
            // Clearing ViewSource removes the current page. The release then waits for
            // _finishTask, with ConfigureAwait(false) so the rest does not return to the UI
            // context.
            this._currentUI.ViewSource.Value = null;
            await this._finishTask.ConfigureAwait(false);
        }

        // Joined a new subject, which has no server id yet; SubmitAsync creates it with its course.
        async Task SubmitNewSubjectAsync(CourseEntry entry)
        {
            // The provider's token cancels both the join and the executor's run. Disposing the
            // provider ends that token once the submission finishes.
            using (var ctProvider = _cancellationTokenContext.GetTokenProvider())
            {
                var ct = ctProvider.Token;
                await _funcExecutor.RunAsync(async () =>
                {
                    LocalCourseView joinedCourseViewModel;
                    // The progress indicator covers only the server join. The course selection,
                    // the note notification and the completed message run after it has been
                    // cleared.
                    using (ShowProgressState.BeginProcessing())
                    {
                        joinedCourseViewModel = await _userSession.JoinSubjectAsync(
                            entry.Subject, entry.UserGroup, ct
                        );
                    }
                    // The joined course is selected before the note is told about it and before
                    // Submit closes the dialog with that course as the result.
                    _userSession.SelectCourse(joinedCourseViewModel);

                    await _currentNote.OnNotifyCourseAddedAsync();

                    await ShowCompletedMessageAsync(entry);

                    Submit(joinedCourseViewModel);
                }, ct);
            }
        }
    }
}
