/*
 * Supplies the later pages of the add-course dialog and the flows that reach them. The conflict
 * page's prompt depends on whether `_sameNameSubjects` has any `Others` entries. The confirmation
 * page words itself as joining another teacher's subject or as adding one. Creating a group asks
 * for a name, creates the group remotely, announces it and then opens the new-subject page.
 * Picking a group loads the subjects the user does not own and shows either a selection page or,
 * when there are none, the new-subject page. Both async flows take a token from the dialog's
 * cancellation context, run through `_funcExecutor` and wrap each remote call in a progress scope.
 */
namespace QuataTix.ViewModels.SelectNote {
    using Common;
    using Models.Cards.Metadata;
    using Models.Local.Entities;
    using Models.Local.Views;
    using Models.Remote;
    using Prism.Windows.AppModel;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using UI;
    using DravoNia.Foundation;
    using DravoNia.UI;

    public sealed partial class AddCourseDialogViewModel
        : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        private sealed partial class ResolveConflictPageViewModel
            : ISelectItemPageViewModel,
            IPageContentViewModel,
            IGoBackSupport
        {
            public string Subtitle {
                get {
                    return _userGroup.GroupName;
                }
            }

            public bool HasMessage {
                get {
                    return true;
                }
            }

            /// <summary>
            /// One entry in `_sameNameSubjects.Others` is enough to switch the prompt to choosing
            /// another teacher's subject; an empty `Others` list falls back to the prompt for the
            /// user's own subject.
            /// </summary>
            public string Message {
                get {
                    if (_sameNameSubjects.Others.Count > 0) {
                        return _resourceLoader.GetString("Code_SelectOtherTeachersSubject");
                    }
                    return _resourceLoader.GetString("Code_SelectYourSubject");
                }
            }

            public IEnumerable<IListItemViewModel> Items { get; }

            /// <summary>
            /// Builds a row as the subject name, three spaces, then the teacher names joined by ",
            /// "; subject "Math" with teachers "X" and "Y" gives "Math   X, Y", and an empty
            /// `Teachers` list leaves "Math   " with trailing spaces.
            /// </summary>
            private static string CreateItemText(
                string subjectName,
                RemoteOtherTeachersSubject otherTeachersSubject)
            {
                return string.Format(
                    "{0}   {1}",
                    subjectName,
                    string.Join(
                        ", ",
                        otherTeachersSubject.Teachers.Select(entry => entry.Name)));
            }

            /// <summary>
            /// Same layout as the overload above, but the tail lists the group names of the
            /// subject's `CourseUserGroup` entries instead of teacher names.
            /// </summary>
            private static string CreateItemText(
                string subjectName,
                RemoteMySubject mySubject)
            {
                return string.Format(
                    "{0}   {1}",
                    subjectName,
                    string.Join(
                        ", ",
                        mySubject.CourseUserGroup.Select(entry => entry.UserGroup.GroupName)));
            }
        }

        private sealed class ConfirmAddCoursePageViewModel
            : IConfirmAddCoursePageViewModel,
            IPageContentViewModel,
            IGoBackSupport
        {
            private readonly CourseEntry _courseEntry;
            private readonly Action _goBack;
            private readonly IResourceLoader _resourceLoader;

            /// <summary>
            /// The submit lambda captures this `courseEntry`, so the command submits the entry this
            /// page was built with; `processState` is handed to the command factory with the
            /// handler.
            /// </summary>
            public ConfirmAddCoursePageViewModel(
                ISafeCommandFactory safeCommandFactory,
                IResourceLoader resourceLoader,
                IProcessState processState,
                Func<CourseEntry, Task> submit,
                CourseEntry courseEntry,
                string comment,
                Action goBack)
            {
                _resourceLoader = resourceLoader;
                _courseEntry = courseEntry;
                Comment = comment;
                _goBack = goBack;
                SubmitCommand = safeCommandFactory.FromAsyncHandler(
                    processState,
                    async () => await submit(courseEntry));
            }

            /// <summary>
            /// `Title`, `Message` and `SubmitLabel` branch on the same test: only
            /// `OtherTeacherSubject` gets the join wording, and every other entry type gets the add
            /// wording.
            /// </summary>
            public string Title {
                get {
                    if (_courseEntry.EntryType == CourseEntryType.OtherTeacherSubject) {
                        return _resourceLoader.GetString("Code_ConfirmJoinSubject");
                    }
                    return _resourceLoader.GetString("Code_ConfirmAddSubject");
                }
            }

            public string Subtitle {
                get {
                    return string.Empty;
                }
            }

            public bool HasMessage {
                get {
                    return true;
                }
            }

            public string Message {
                get {
                    if (_courseEntry.EntryType == CourseEntryType.OtherTeacherSubject) {
                        return _resourceLoader.GetString("Code_JoinFollowingSubject");
                    }
                    return _resourceLoader.GetString("Code_AddFollowingSubject");
                }
            }

            public string UserGroupName {
                get {
                    return _courseEntry.UserGroup.GroupName;
                }
            }

            public string SubjectName {
                get {
                    return _courseEntry.Subject.SubjectName;
                }
            }

            public ICommand SubmitCommand { get; }

            public string SubmitLabel {
                get {
                    if (_courseEntry.EntryType == CourseEntryType.OtherTeacherSubject) {
                        return _resourceLoader.GetString("Code_Join");
                    }
                    return _resourceLoader.GetString("Code_Add");
                }
            }

            /// <summary>
            /// Both a null and an empty comment count as having no comment.
            /// </summary>
            public bool HasComment {
                get {
                    return !string.IsNullOrEmpty(Comment);
                }
            }

            public string Comment { get; }

            /// <summary>
            /// Navigation back is left to the callback supplied by the owning dialog.
            /// </summary>
            public void GoBack()
            {
                _goBack();
            }
        }

        /// <summary>
        /// Creates a user group from a name the user enters, then continues straight to the
        /// new-subject page for that group.
        /// </summary>
        private async Task CreateUserGroupAsync()
        {
            // The token provider is disposed when this block ends, after `RunAsync` has finished.
            using (var tokenProvider = _cancellationTokenContext.GetTokenProvider()) {
                var ct = tokenProvider.Token;
                await _funcExecutor.RunAsync(
                    async () => {
                        // The name dialog starts from empty text; a false result means no name was
                        // accepted, and the flow ends before any remote call.
                        var result = await _groupNameDialogViewModel.ShowDialogAsync(
                            string.Empty,
                            shouldChanged: true,
                            forRemoteFileName: false);

                        if (!result) {
                            return;
                        }

                        RemoteUserGroupEx userGroup;
                        // The progress scope covers only the remote create and closes before the
                        // confirmation message appears.
                        using (ShowProgressState.BeginProcessing()) {
                            userGroup = await _userSession.CreateUserGroupAsync(_groupNameDialogViewModel.Text, ct);
                        }
                        // A null group ends the flow without a message or navigation.
                        if (userGroup == null) {
                            return;
                        }

                        // The only button offered is Next, and the dialog's result is not read, so
                        // the flow goes on once the message is closed.
                        var dialogCommands = new List<IDialogCommand> {
                            new ResourceDialogCommand {
                                Id = true,
                                Label = new ResourceStringResolver("Code_Next")
                            }
                        };
                        await _messageDialogService.ShowResourceAsync(
                            new ResourceStringResolver(
                                "Code_GroupCreatedFormat",
                                userGroup.GroupName),
                            dialogCommands);

                        // The new group's own `Code` is passed as the group code, with an empty
                        // third argument.
                        ShowNewSubjectPageFromSelectUserGroupPage(userGroup, userGroup.Code, string.Empty);
                    },
                    ct);
            }
        }

        /// <summary>
        /// Loads the subjects in `userGroup` that the user does not own and chooses the next page
        /// from the result.
        /// </summary>
        private async Task ShowSelectSubjectPageAsync(
            RemoteUserGroup userGroup,
            string userGroupCode)
        {
            using (var tokenProvider = _cancellationTokenContext.GetTokenProvider()) {
                var ct = tokenProvider.Token;
                await _funcExecutor.RunAsync(
                    async () => {
                        List<LocalSubject> subjects;
                        using (ShowProgressState.BeginProcessing()) {
                            subjects = await _userSession.ListNotOwnSubjectsByUserGroupAsync(userGroup, ct);
                        }

                        // With no such subjects, the selection page is skipped and the new-subject
                        // page opens with an empty third argument.
                        if (subjects.Count > 0) {
                            ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
                        } else {
                            ShowNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, string.Empty);
                        }
                    },
                    ct);
            }
        }
    }
}
