/*
 * Runs a multi-step dialog for adding a course: choose a user group, then pick or create a
 * subject, resolve same-name subject conflicts if needed, and confirm. Each step is a page view
 * model built by a Show... method. Its callbacks call the next or previous Show... method, so the
 * navigation graph lives in these lambdas. SetContent puts each page into one of two content slots
 * and records its PageIndex. That index sets the stack depth, which chooses the slot and decides
 * whether back navigation is allowed. All pages share the dialog's ProcessState, and pages that
 * load lists share one TaskQueue.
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
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel,
        IListPageNavigationDialogViewModel
    {
        private readonly BooleanViewModel _appealAttendanceListButton;

        private readonly CancellationTokenContext _cancellationTokenContext;
        /// <summary>
        /// Two slots, exposed as Content1 and Content2; the slot a page goes into is computed from
        /// its stack depth by GetBufferIndex.
        /// </summary>
        private readonly IPageContentViewModel[] _doubleBufferedContents;
        private readonly TaskRunner _funcExecutor;
        /// <summary>
        /// Its can-execute check is CanGoBack, and it is re-queried every time Index changes.
        /// </summary>
        private readonly ISyncCommand _goBackCommand;
        /// <summary>
        /// Shared by the user-group page and both new-subject pages, so their list work goes
        /// through one queue.
        /// </summary>
        private readonly TaskQueue _listExecutor;
        private readonly IMessageDialogService _messageDialogService;
        private readonly DialogViewModel _howToAddUserGroupMemberDialogViewModel;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private ICurrentNoteProxy _currentNote;
        private PageIndex _index;
        private IUserSession _userSession;
        /// <summary>
        /// The two child dialogs are created once in the constructor and exposed only through their
        /// interfaces.
        /// </summary>
        private readonly QueryTextDialogViewModel _groupNameDialogViewModel;
        private readonly UserGroupCodeDialogViewModel _groupCodeDialogViewModel;


        /// <summary>
        /// Stores the injected services and builds the dialog's own state: the process states, the
        /// empty two-slot buffer, the commands, the executors and the child dialogs. Both content
        /// slots stay null until a Show... method calls SetContent.
        /// </summary>
        public AddCourseDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, INetworkStatusMonitor networkStatusMonitor, DialogViewModel howToAddUserGroupMemberDialogViewModel, BooleanViewModel appealAttendanceListButton)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _messageDialogService = messageDialogService;
            _networkStatusMonitor = networkStatusMonitor;
            _howToAddUserGroupMemberDialogViewModel = howToAddUserGroupMemberDialogViewModel;
            _appealAttendanceListButton = appealAttendanceListButton;
            _currentNote = CurrentNoteProxy.NotOpened;


            // ProcessState goes to both commands and to every page, so they share one busy state.
            // ShowProgressState is passed only to the user-group page.
            ProcessState = new ProcessState();
            ShowProgressState = new ProcessState();
            _doubleBufferedContents = new IPageContentViewModel[2];

            // The lambda wraps Cancel, so any value it returns is ignored by the sync handler.
            CancelCommand = safeCommandFactory.FromSyncHandler(ProcessState, () => Cancel());
            _goBackCommand = safeCommandFactory.FromSyncHandler(ProcessState, GoBack, () => CanGoBack);

            _listExecutor = new TaskQueue();
            _funcExecutor = new TaskRunner(1);

            _cancellationTokenContext = new CancellationTokenContext();


            // The prompt text comes from the resource "Code_TypeNewGroupName".
            _groupNameDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, resourceLoader.GetString("Code_TypeNewGroupName"), null);
            _groupCodeDialogViewModel = new UserGroupCodeDialogViewModel(safeCommandFactory, resourceLoader);
        }


        /// <summary>
        /// Both StackDepth and CanGoBack are derived from Index.
        /// </summary>
        private PageIndex Index
        {
            get { return _index; }
            set
            {
                // Assigning the same value again raises no notifications.
                if (_index == value) return;

                _index = value;
                OnPropertyChanged(nameof(StackDepth));
                OnPropertyChanged(nameof(CanGoBack));
                // Without this call, a bound back button would keep its old enabled state after
                // the page changes.
                _goBackCommand.RaiseCanExecuteChanged();
            }
        }

        public ProcessState ProcessState { get; }
        public ProcessState ShowProgressState { get; }
        /// <summary>
        /// For example, Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject gives 5.
        /// </summary>
        public int StackDepth => PageIndexToStackDepth(Index);


        /// <summary>
        /// True on every page except the user-group selection page.
        /// </summary>
        public bool CanGoBack => Index != PageIndex.SelectUserGroup;
        public ICommand GoBackCommand => _goBackCommand;
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Views bind to both slots. SetContent raises a change notification only for the slot it
        /// wrote.
        /// </summary>
        public IPageContentViewModel Content1 => _doubleBufferedContents[0];
        public IPageContentViewModel Content2 => _doubleBufferedContents[1];

        public IQueryTextDialogViewModel GroupNameDialogViewModel => _groupNameDialogViewModel;
        public IUserGroupCodeDialogViewModel GroupCodeDialogViewModel => _groupCodeDialogViewModel;

        /// <summary>
        /// Counts the pages on the route from SelectUserGroup to the given page, including both
        /// ends. For example, SelectUserGroup → NewSubject → ResolveConflict → Confirm gives 4.
        /// Pages reached by different routes can share a depth, such as
        /// NewSubject_FromSelectSubject and Confirm_FromSelectSubject, both 3. Values not listed
        /// fall back to 1.
        /// </summary>
        private static int PageIndexToStackDepth(PageIndex pageIndex)
        {
            switch (pageIndex)
            {
                case PageIndex.SelectUserGroup:
                    return 1;
                case PageIndex.SelectSubject:
                    return 2;
                case PageIndex.Confirm_FromSelectSubject:
                    return 3;
                case PageIndex.NewSubject_FromSelectSubject:
                    return 3;
                case PageIndex.Confirm_FromNewSubject_FromSelectSubject:
                    return 4;
                case PageIndex.ResolveConflict_FromNewSubject_FromSelectSubject:
                    return 4;
                case PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject:
                    return 5;
                case PageIndex.NewSubject_FromSelectUserGroup:
                    return 2;
                case PageIndex.Confirm_FromNewSubject_FromSelectUserGroup:
                    return 3;
                case PageIndex.ResolveConflict_FromNewSubject_FromSelectUserGroup:
                    return 3;
                case PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectUserGroup:
                    return 4;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Finds the slot of the current page from Index and asks that page to go back. If the page
        /// does not implement IGoBackSupport, nothing happens.
        /// </summary>
        private void GoBack()
        {
            var stackDepth = PageIndexToStackDepth(Index);
            var bufferIndex = GetBufferIndex(stackDepth);

            (_doubleBufferedContents[bufferIndex] as IGoBackSupport)?.GoBack();
        }


        /// <summary>
        /// The slot comes from the target index, not the current one. The array is never cleared,
        /// so the page in the other slot stays there until a later page is written over it.
        /// </summary>
        private void SetContent(PageIndex index, IPageContentViewModel value)
        {
            var stackDepth = PageIndexToStackDepth(index);
            var bufferIndex = GetBufferIndex(stackDepth);

            _doubleBufferedContents[bufferIndex] = value;
            OnPropertyChanged(bufferIndex == 0 ? nameof(Content1) : nameof(Content2));
            // Index is updated last, so the StackDepth and CanGoBack notifications are raised once
            // the new page is already in its slot.
            Index = index;
        }


        private void ShowSelectUserGroupPage()
        {
            // SelectUserGroupAsync and CreateUserGroupAsync are the page's ways forward.
            // _userSession is read when the page is built, so a later change does not reach an
            // existing page.
            var vm = new SelectUserGroupPageViewModel(_safeCommandFactory, _messageDialogService, _resourceLoader, _userSession, ProcessState, ShowProgressState, _listExecutor,
                            SelectUserGroupAsync,
                            CreateUserGroupAsync
                            );

            SetContent(PageIndex.SelectUserGroup, vm);
        }

        private void ShowSelectSubjectPage(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects)
        {
            // The same subjects list instance is passed along to every later page on this route.
            // That lets them rebuild this page without the list. The new-subject request starts
            // with an empty name. The last callback returns to the user-group page.
            var vm = new SelectSubjectPageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, userGroup, userGroupCode, subjects,
                            courseEntry => SetConfirmAddSubjectPageAsync(courseEntry, subjects),
                            selectedUserGroup =>
                            {
                                ShowNewSubjectPageFromSelectSubjectPage(selectedUserGroup, userGroupCode, subjects, String.Empty);
                            },
                            ShowSelectUserGroupPage);
            SetContent(PageIndex.SelectSubject, vm);
        }


        /// <summary>
        /// initialSubjectName lets the confirm and conflict pages reopen this page with the name
        /// typed earlier. A submitted name goes to DispatchAsync together with the subject list.
        /// Going back rebuilds the subject page with the same group, code and list.
        /// </summary>
        private void ShowNewSubjectPageFromSelectSubjectPage(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects, string initialSubjectName)
        {
            var vm = new NewSubjectPageViewModel(_safeCommandFactory, _resourceLoader, _networkStatusMonitor, _userSession, ProcessState, userGroup, initialSubjectName,
                            newSubjectName => DispatchAsync(userGroup, newSubjectName, userGroupCode, subjects),
                            _listExecutor,
                            () =>
                            {
                                ShowSelectSubjectPage(userGroup, userGroupCode, subjects);
                            }
                        );
            SetContent(PageIndex.NewSubject_FromSelectSubject, vm);
        }


        /// <summary>
        /// This route has no subject list, so DispatchAsync is called without one. Going back
        /// rebuilds the user-group page.
        /// </summary>
        private void ShowNewSubjectPageFromSelectUserGroupPage(RemoteUserGroup userGroup, string userGroupCode, string initialSubjectName)
        {
            var vm = new NewSubjectPageViewModel(_safeCommandFactory, _resourceLoader, _networkStatusMonitor, _userSession, ProcessState, userGroup, initialSubjectName,
                            newSubjectName => DispatchAsync(userGroup, newSubjectName, userGroupCode),
                            _listExecutor,
                            () =>
                            {
                                ShowSelectUserGroupPage();
                            }
                        );
            SetContent(PageIndex.NewSubject_FromSelectUserGroup, vm);
        }




        /// <summary>
        /// The page gets sameNameSubjects, and that same object is handed to the confirm page.
        /// Going back reopens the new-subject page with subjectName already filled in.
        /// </summary>
        private void ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(RemoteUserGroup userGroup, string userGroupCode, List<LocalSubject> subjects, string subjectName, RemoteSameNameSubjects sameNameSubjects)
        {
            var vm = new ResolveConflictPageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, userGroup, userGroupCode, subjectName, sameNameSubjects,
                            // 選択要求リスニング先
                            courseEntry => ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(courseEntry, subjects, sameNameSubjects),
                            () =>
                            {
                                ShowNewSubjectPageFromSelectSubjectPage(userGroup, userGroupCode, subjects, subjectName);
                            }
                 );
            SetContent(PageIndex.ResolveConflict_FromNewSubject_FromSelectSubject, vm);
        }

        /// <summary>
        /// Same as the select-subject route, but with no subject list. It leads to the user-group
        /// variants of the confirm and new-subject pages.
        /// </summary>
        private void ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(RemoteUserGroup userGroup, string userGroupCode, string subjectName, RemoteSameNameSubjects sameNameSubjects)
        {
            var vm = new ResolveConflictPageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, userGroup, userGroupCode, subjectName, sameNameSubjects,
                            // 選択要求リスニング先
                            courseEntry => ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(courseEntry, sameNameSubjects),
                            () =>
                            {
                                ShowNewSubjectPageFromSelectUserGroupPage(userGroup, userGroupCode, subjectName);
                            }
                 );
            SetContent(PageIndex.ResolveConflict_FromNewSubject_FromSelectUserGroup, vm);
        }


        /// <summary>
        /// Lists the other groups already using the subject, below the "Code_CommentJoinSubject"
        /// header. For example, with target 7 and groups {7 "A", 9 "B"} and subject "Math", the
        /// result is the header line plus "     ● B Math". It is empty when no group except the
        /// target is present, including for an empty list.
        /// </summary>
        private string GetCommentJoinSubject(string subjectName, long targetUserGroupId, List<RemoteUserGroup> otherUserGroups)
        {
            // The count skips the target group, so a list holding only the target returns an empty
            // string rather than a lone header.
            if (1 > otherUserGroups.Count(entry => entry.GroupId != targetUserGroupId))
            {
                return String.Empty;
            }
            var sb = new StringBuilder();
            sb.AppendLine(_resourceLoader.GetString("Code_CommentJoinSubject"));
            foreach (var entry in otherUserGroups)
            {
                if (entry.GroupId == targetUserGroupId)
                {
                    continue;
                }
                sb.Append("     ● ").Append(entry.GroupName).Append(" ").Append(subjectName).AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Works like GetCommentJoinSubject, but uses the "Code_CommentAddSubject" header. Each
        /// other group gives one bulleted "group subject" line, and the result is empty when only
        /// the target group is present.
        /// </summary>
        private string GetCommentAddSubject(string subjectName, long targetUserGroupId, List<RemoteUserGroup> otherUserGroups)
        {
            if (1 > otherUserGroups.Count(entry => entry.GroupId != targetUserGroupId))
            {
                return String.Empty;
            }
            var sb = new StringBuilder();
            sb.AppendLine(_resourceLoader.GetString("Code_CommentAddSubject"));
            foreach (var entry in otherUserGroups)
            {
                if (entry.GroupId == targetUserGroupId)
                {
                    continue;
                }
                sb.Append("     ● ").Append(entry.GroupName).Append(" ").Append(subjectName).AppendLine();
            }
            return sb.ToString();
        }


        /// <summary>
        /// The caller supplies the comment ready-made. Submitting goes through SubmitCourseAsync.
        /// Going back reopens the new-subject page with the entry's subject name and the same
        /// subject list.
        /// </summary>
        private void ShowConfirmPageFromNewSubjectPageFromSelectSubjectPage(CourseEntry courseEntry, List<LocalSubject> subjects, string comment)
        {
            var vm = new ConfirmAddCoursePageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, SubmitCourseAsync,
                            courseEntry,
                            comment,
                            () =>
                            {
                                ShowNewSubjectPageFromSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects, courseEntry.Subject.SubjectName);
                            }
                );
            SetContent(PageIndex.Confirm_FromNewSubject_FromSelectSubject, vm);
        }

        /// <summary>
        /// The comment depends on the entry type. MySubject uses the add-subject wording, with
        /// groups from sameNameSubjects.Mine. OtherTeacherSubject uses the join wording, with
        /// groups from Others. Any other type leaves the comment empty.
        /// </summary>
        private void ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(CourseEntry courseEntry, List<LocalSubject> subjects, RemoteSameNameSubjects sameNameSubjects)
        {
            var comment = String.Empty;
            switch (courseEntry.EntryType)
            {
                case CourseEntryType.MySubject:
                    // First throws InvalidOperationException if no subject in Mine has the entry's
                    // SubjectId.
                    comment = GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Mine.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                    break;
                case CourseEntryType.OtherTeacherSubject:
                    // Likewise, First throws if Others has no subject with a matching SubjectId.
                    comment = GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Others.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                    break;
            }
            var vm = new ConfirmAddCoursePageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, SubmitCourseAsync,
                            courseEntry,
                            comment,
                            () =>
                            {
                                // Going back reuses sameNameSubjects, so the conflict page shows
                                // the same candidates again.
                                ShowResolveConflictPageFromNewSubjectPageFromSelectSubjectPage(courseEntry.UserGroup, courseEntry.UserGroupCode, subjects, courseEntry.Subject.SubjectName, sameNameSubjects);
                            }
                );
            SetContent(PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject, vm);
        }


        /// <summary>
        /// Same as the select-subject variant, but with no subject list. Going back reopens the
        /// new-subject page reached from the user-group page.
        /// </summary>
        private void ShowConfirmPageFromNewSubjectPageFromSelectUserGroupPage(CourseEntry courseEntry, string comment)
        {
            var vm = new ConfirmAddCoursePageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, SubmitCourseAsync,
                            courseEntry,
                            comment,
                            () =>
                            {
                                ShowNewSubjectPageFromSelectUserGroupPage(courseEntry.UserGroup, courseEntry.UserGroupCode, courseEntry.Subject.SubjectName);
                            }
                );
            SetContent(PageIndex.Confirm_FromNewSubject_FromSelectUserGroup, vm);
        }

        /// <summary>
        /// The comment is chosen exactly as in the select-subject variant, and First throws if no
        /// matching SubjectId is found. Going back rebuilds the conflict page for the user-group
        /// route.
        /// </summary>
        private void ShowConfirmPageFromResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(CourseEntry courseEntry, RemoteSameNameSubjects sameNameSubjects)
        {
            var comment = String.Empty;
            switch (courseEntry.EntryType)
            {
                case CourseEntryType.MySubject:
                    comment = GetCommentAddSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Mine.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                    break;
                case CourseEntryType.OtherTeacherSubject:
                    comment = GetCommentJoinSubject(courseEntry.Subject.SubjectName, courseEntry.UserGroup.GroupId, sameNameSubjects.Others.First(entry => entry.SubjectId == courseEntry.Subject.SubjectId).CourseUserGroup.Select(entry => entry.UserGroup).ToList());
                    break;
            }
            var vm = new ConfirmAddCoursePageViewModel(_safeCommandFactory, _resourceLoader, ProcessState, SubmitCourseAsync,
                            courseEntry,
                            comment,
                            () =>
                            {
                                ShowResolveConflictPageFromNewSubjectPageFromSelectUserGroupPage(courseEntry.UserGroup, courseEntry.UserGroupCode, courseEntry.Subject.SubjectName, sameNameSubjects);
                            }
                );
            SetContent(PageIndex.Confirm_FromResolveConflict_FromNewSubject_FromSelectUserGroup, vm);
        }

    }
}
