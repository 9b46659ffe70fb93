/*
 * Backs a dialog that lists the users of a course's user group with their attendance status, and
 * keeps that list current while the dialog is open. ShowDialogAsync stores the watcher, reads the
 * capability flags and the group name, refreshes course data, loads a fresh user collection, then
 * subscribes to user status events and starts a polling loop. Both the event handler and the
 * polling loop update the same _users collection on the UI thread. OnReleaseDialogAsync undoes
 * this: it unsubscribes, waits for the poll loop to end, then clears the watcher and the users. A
 * null watcher is the "no dialog" state that SyncStatus, SetStatus, ReplaceUsers and
 * CountAttendeesAsync check before doing any work.
 */
namespace QuataTix.ViewModels.CourseManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Prism.Windows.AppModel;

    using Prism.Events;

    using DravoNia.Foundation;
    using DravoNia.Logging;

    using DravoNia.UI;

    using QuataTix.Events.BackgroundTasks;
    using QuataTix.Models;
    using QuataTix.Models.Remote;
    using QuataTix.Services.Sessions;
    using QuataTix.ViewModels.SelectNote;

    public sealed class AttendanceListDialogViewModel : DialogSource, IAttendanceListDialogViewModel
    {
        private readonly UserGroupCodeDialogViewModel _groupCodeDialogViewModel;
        private readonly UserStatusChangedEvent _userStatusChangedEvent;

        /// <summary>
        /// Set when the dialog is shown and cleared on release; while it is null, results that
        /// arrive late are ignored.
        /// </summary>
        private ICourseUserGroupWatcher _courseUserGroupWatcher;
        private bool _isCourseAddingSupported;
        /// <summary>
        /// The polling loop started by RunMonitorTask; StopMonitorTaskAsync awaits it and resets it
        /// to null.
        /// </summary>
        private Task _monitorTask;
        private string _userGroupName;
        /// <summary>
        /// Replaced as a whole by ReplaceUsers and changed in place by SyncStatus and SetStatus; it
        /// is null before show and after release.
        /// </summary>
        private UserAttendanceCollection _users;
        /// <summary>
        /// Besides unsubscribing, this token acts as the flag that OnUserStatusChanged checks
        /// before it applies an event.
        /// </summary>
        private SubscriptionToken _userStatusChangedEventToken;

        public AttendanceListDialogViewModel(
            IEventAggregator eventAggregator,
            ISafeCommandFactory safeCommandFactory,
            IResourceLoader resourceLoader)
        {
            var processState = new ProcessState();

            _userStatusChangedEvent = eventAggregator.GetEvent<UserStatusChangedEvent>();

            HideCommand = safeCommandFactory.FromSyncHandler(processState, Cancel);
            RefreshCommand = safeCommandFactory.FromAsyncHandler(processState, RefreshAsync);
            _groupCodeDialogViewModel = new UserGroupCodeDialogViewModel(safeCommandFactory, resourceLoader);
            ShowUserGroupCodeCommand = safeCommandFactory.FromAsyncHandler(processState, ShowUserGroupCodeAsync);
        }

        public ICommand HideCommand { get; }

        public ICommand RefreshCommand { get; }

        public IUserGroupCodeDialogViewModel GroupCodeDialogViewModel => _groupCodeDialogViewModel;

        /// <summary>
        /// Reads 0 while _users is null. The value is computed, so code that changes _users must
        /// raise its change notification.
        /// </summary>
        public int UserCount => _users?.Count ?? 0;

        /// <summary>
        /// Counts the entries whose Status is Good, so 5 users with 3 in Good gives 3, and no
        /// collection gives 0.
        /// </summary>
        public int AttendanceCount => _users?.Count(entry => entry.Status == RemoteUserStatus.Good) ?? 0;

        /// <summary>
        /// Hands out the collection instance itself, so replacing _users needs its own Users
        /// notification.
        /// </summary>
        public ICollection<UserAttendanceViewModel> Users => _users;

        public ICommand ShowUserGroupCodeCommand { get; }

        public string UserGroupName
        {
            get
            {
                return _userGroupName;
            }
            private set
            {
                SetProperty(ref _userGroupName, value);
            }
        }

        public bool IsCourseAddingSupported
        {
            get
            {
                return _isCourseAddingSupported;
            }
            private set
            {
                SetProperty(ref _isCourseAddingSupported, value);
            }
        }

        /// <summary>
        /// Unlike the two properties above, setting this raises no change notification.
        /// </summary>
        public bool IsAttendingSelfStudySupported { get; private set; }

        private async Task ShowUserGroupCodeAsync()
        {
            // If either the dialog token or the user list is missing, the command returns without
            // fetching anything; the token is disposed when the block ends.
            using (var ct = TryGetDialogCancellationToken())
            {
                if (ct == null || _users == null)
                {
                    return;
                }
                var groupDetails = await _courseUserGroupWatcher.GetUserGroupDetailsAsync(ct.Token);
                // CountAttendeesAsync is passed as a callback so the code dialog can recount the
                // group; it returns 0 once the watcher has been cleared.
                await _groupCodeDialogViewModel.ShowAsync(groupDetails, CountAttendeesAsync);
            }
        }

        private async Task<int> CountAttendeesAsync(CancellationToken ct)
        {
            if (_courseUserGroupWatcher == null)
            {
                return 0;
            }
            return await _courseUserGroupWatcher.CountUsersInGroupAsync(ct);
        }

        /// <summary>
        /// Waits for the polling loop to finish before release clears state. Cancellation and
        /// disposal exceptions are the normal ways the loop ends; any other fault is logged. The
        /// task is cleared in every case.
        /// </summary>
        private async Task StopMonitorTaskAsync()
        {
            if (_monitorTask == null)
            {
                return;
            }
            try
            {
                await _monitorTask;
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
            _monitorTask = null;
        }

        /// <summary>
        /// Each pass checks for cancellation, waits 10000 ms, fetches the full status list and
        /// passes it to SyncStatus on the UI thread. Only cancellation or disposal ends the loop;
        /// any other exception is logged and the next pass tries again.
        /// </summary>
        private void RunMonitorTask(ICourseUserGroupWatcher courseSession, CancellationToken cancellationToken)
        {
            _monitorTask = Task.Run(async () =>
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(10000, cancellationToken);
                    try
                    {
                        var currentStatus = await courseSession.ListUserStatusAsync(true, cancellationToken);
                        // Checks again after the fetch so that a result arriving after
                        // cancellation is not applied to the list.
                        cancellationToken.ThrowIfCancellationRequested();
                        await UIThreadDispatcher.RunAsync(() => SyncStatus(currentStatus));
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (ObjectDisposedException)
                    {
                        throw;
                    }
                    catch (Exception exception)
                    {
                        Log.Warn(exception);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// If reading the capabilities throws, the error is logged and the feature counts as
        /// unsupported, so showing the dialog does not fail.
        /// </summary>
        private static bool CheckCourseAddingSupport(ICourseUserGroupWatcher courseSession)
        {
            try
            {
                var capabilities = courseSession.SignedInUser.GetCapabilities();
                return capabilities.IsCourseAddingSupported;
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
                return false;
            }
        }

        private static bool CheckAttendingSelfStudySupported(ICourseUserGroupWatcher courseSession)
        {
            try
            {
                var capabilities = courseSession.SignedInUser.GetCapabilities();
                return capabilities.IsAttendingSelfStudySupported;
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
                return false;
            }
        }

        /// <summary>
        /// Reconciles the list with a full server snapshot. Every current id starts as a removal
        /// candidate; each reported user is updated or added and its id is struck off the
        /// candidates; the ids left over are removed. For example, shown {A,B,C} and reported
        /// {B,D}: B is updated, D is added, and A and C are removed.
        /// </summary>
        private void SyncStatus(IEnumerable<UserStatusInfo> currentStatus)
        {
            if (_courseUserGroupWatcher == null || _users == null)
            {
                return;
            }

            // ToDictionary throws if two entries share an Id, so this relies on _users holding
            // unique ids.
            var usersToRemove = _users.ToDictionary(it => it.Id);
            foreach (var info in currentStatus)
            {
                var existedItem = _users.GetItemById(info.Id);

                if (existedItem != null)
                {
                    existedItem.Update(info);
                }
                else
                {
                    _users.Add(new UserAttendanceViewModel(info));
                }

                usersToRemove.Remove(info.Id);
            }

            foreach (var id in usersToRemove.Keys)
            {
                _users.RemoveById(id);
            }

            // The list is reordered after all changes are made, and the computed counts are
            // announced afterwards.
            _users.UpdateOrder();

            OnPropertyChanged(nameof(UserCount));
            OnPropertyChanged(nameof(AttendanceCount));
        }

        /// <summary>
        /// Applies a single user's change from the event. It can update or add an entry but never
        /// removes one.
        /// </summary>
        private void SetStatus(UserStatusInfo statusInfo)
        {
            if (_courseUserGroupWatcher == null || _users == null)
            {
                return;
            }

            var existedItem = _users.GetItemById(statusInfo.Id);

            if (existedItem != null)
            {
                existedItem.Update(statusInfo);
            }
            else
            {
                _users.Add(new UserAttendanceViewModel(statusInfo));
            }

            _users.UpdateOrder();

            OnPropertyChanged(nameof(UserCount));
            OnPropertyChanged(nameof(AttendanceCount));
        }

        /// <summary>
        /// Repeats the initial load steps without subscribing again or restarting the poll. The
        /// watcher is copied to a local so that a release during the awaits does not null it
        /// partway through.
        /// </summary>
        private async Task RefreshAsync()
        {
            using (var cancellationToken = TryGetDialogCancellationToken())
            {
                var session = _courseUserGroupWatcher;

                if (cancellationToken != null && session != null)
                {
                    await session.TryUpdateCourseDataAsync(cancellationToken.Token);
                    var userAttendanceCollection = await ReloadAsync(
                        session,
                        cancellationToken.Token);
                    // If the dialog was released while loading, ReplaceUsers discards this result.
                    ReplaceUsers(userAttendanceCollection);
                }
             }
        }

        private void ReplaceUsers(UserAttendanceCollection collection)
        {
            // ダイアログが消えた後に到着した場合に無視
            if (_courseUserGroupWatcher == null)
            {
                return;
            }

            // Swapping the instance raises Users as well as the counts, so bindings pick up the
            // new collection.
            _users = collection;

            OnPropertyChanged(nameof(Users));
            OnPropertyChanged(nameof(UserCount));
            OnPropertyChanged(nameof(AttendanceCount));
        }

        /// <summary>
        /// Builds a new collection from one status list and keeps only the first entry for each Id.
        /// This keeps ids unique for the ToDictionary call in SyncStatus.
        /// </summary>
        private static async Task<UserAttendanceCollection> ReloadAsync(
            ICourseUserGroupWatcher courseSession,
            CancellationToken cancellationToken)
        {
            var statusList = await courseSession.ListUserStatusAsync(true, cancellationToken);

            var collection = new UserAttendanceCollection();
            foreach (var statusInfo in statusList)
            {
                if (!collection.ContainsId(statusInfo.Id))
                {
                    collection.Add(new UserAttendanceViewModel(statusInfo));
                }
            }

            collection.UpdateOrder();

            return collection;
        }

        private void OnUserStatusChanged(UserStatusInfo statusInfo)
        {
            // Drops events that are delivered after release has disposed and cleared the
            // subscription.
            if (_userStatusChangedEventToken == null)
            {
                return;
            }

            SetStatus(statusInfo);
        }

        #region DialogSource

        /// <summary>
        /// Order matters here: the watcher is set first because ReplaceUsers drops results while it
        /// is null. The subscription and the poll start only after the initial list is loaded, so
        /// their updates apply to that list.
        /// </summary>
        public Task ShowDialogAsync(ICourseUserGroupWatcher courseSession)
        {
            return ShowDialogAsync(
                async cancellationToken =>
                {
                    _courseUserGroupWatcher = courseSession;
                    IsCourseAddingSupported = CheckCourseAddingSupport(courseSession);
                    IsAttendingSelfStudySupported = CheckAttendingSelfStudySupported(courseSession);
                    UserGroupName = _courseUserGroupWatcher.Course.UserGroupName;

                    // UpdateCurrentCourseAsyncの返却値のUserGroupは最新でないことがある。
                    await courseSession.TryUpdateCourseDataAsync(cancellationToken);

                    var userAttendanceCollection = await ReloadAsync(
                        courseSession,
                        cancellationToken);
                    ReplaceUsers(userAttendanceCollection);

                    _userStatusChangedEventToken = _userStatusChangedEvent.Subscribe(
                        OnUserStatusChanged,
                        ThreadOption.UIThread);

                    // The loop runs on the dialog's cancellation token, so cancelling that token
                    // stops it.
                    RunMonitorTask(courseSession, cancellationToken);
                }
                );
        }

        /// <summary>
        /// Unsubscribes first and stops the poll before clearing state, so no new updates can
        /// start. Any in-flight ReplaceUsers or SyncStatus then sees the null watcher and does
        /// nothing.
        /// </summary>
        protected override async Task OnReleaseDialogAsync()
        {
            _userStatusChangedEventToken?.Dispose();
            _userStatusChangedEventToken = null;

            await StopMonitorTaskAsync();

            _courseUserGroupWatcher = null;
            _users = null;

            OnPropertyChanged(nameof(Users));
            OnPropertyChanged(nameof(UserCount));
            OnPropertyChanged(nameof(AttendanceCount));
        }

        #endregion
    }
}
