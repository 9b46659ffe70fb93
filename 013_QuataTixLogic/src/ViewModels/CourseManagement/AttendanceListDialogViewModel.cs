/*
 * Keeps a live attendance list for a course's user group while a dialog is open, and lets the user
 * refresh it or open a group-code dialog. ShowDialogAsync stores the watcher, reads the group name
 * and capability flag, loads the list, subscribes to user-status events and starts a background
 * loop that polls every 10 seconds. Polled lists and single status events both merge into the
 * shared _users collection on the UI thread. Release unsubscribes, awaits the polling task, then
 * clears the watcher and users. Results that arrive after release are dropped because the merge
 * methods check for a null watcher.
 */
using System.Collections.Generic;
using System.Linq;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.SelectNote;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.CourseManagement
{
    public sealed class AttendanceListDialogViewModel : DialogSource, IAttendanceListDialogViewModel
    {
        #region Fields

        private readonly UserGroupCodeDialogViewModel
            _groupCodeDialogViewModel;

        private readonly UserStatusChangedEvent _userStatusChangedEvent;
        /// <summary>
        /// Set at the start of initialisation and cleared on release, so a null value means no
        /// dialog session is active.
        /// </summary>
        private ICourseUserGroupWatcher _courseUserGroupWatcher;
        private bool _isCourseAddingSupported;
        private Task _monitorTask;
        private string _userGroupName;
        /// <summary>
        /// Null before the first load and after release. The counters then report 0 and the merge
        /// methods do nothing.
        /// </summary>
        private UserAttendanceCollection _users;

        /// <summary>
        /// Non-null only from subscription until release, so OnUserStatusChanged can tell whether
        /// events should still be applied.
        /// </summary>
        private SubscriptionToken _userStatusChangedEventToken;

        #endregion

        #region Constructors

        public AttendanceListDialogViewModel(
            [NotNull] IEventAggregator eventAggregator,
            [NotNull] ISafeCommandFactory safeCommandFactory,
            [NotNull] IResourceLoader resourceLoader)
        {
            // All three commands are built with this same ProcessState instance.
            var processState = new ProcessState();
            _userStatusChangedEvent = eventAggregator.GetEvent<UserStatusChangedEvent>();

            HideCommand = safeCommandFactory.FromSyncHandler(processState, Cancel);
            RefreshCommand = safeCommandFactory.FromAsyncHandler(
                processState, RefreshAsync);
            _groupCodeDialogViewModel = new UserGroupCodeDialogViewModel(
                safeCommandFactory, resourceLoader);
            ShowUserGroupCodeCommand = safeCommandFactory.FromAsyncHandler(
                processState, ShowUserGroupCodeAsync);
        }

        #endregion

        #region Command properties

        public ICommand HideCommand { get; }
        public ICommand RefreshCommand { get; }

        public IUserGroupCodeDialogViewModel GroupCodeDialogViewModel
        {
            get { return _groupCodeDialogViewModel; }
        }

        #endregion

        #region Public properties

        public int UserCount
        {
            get { return _users == null ? 0 : _users.Count; }
        }

        public int AttendanceCount
        {
            get
            {
                // Counts only entries whose status is Good, so five users of whom three are Good
                // gives 3.
                return _users == null
                    ? 0
                    : _users.Count(entry => entry.Status == RemoteUserStatus.Good);
            }
        }

        public ICollection<UserAttendanceViewModel> Users
        {
            get { return _users; }
        }

        public ICommand ShowUserGroupCodeCommand { get; }

        public string UserGroupName
        {
            get { return _userGroupName; }
            private set { SetProperty(ref _userGroupName, value); }
        }

        public bool IsCourseAddingSupported
        {
            get { return _isCourseAddingSupported; }
            private set { SetProperty(ref _isCourseAddingSupported, value); }
        }

        private async Task ShowUserGroupCodeAsync()
        {
            // A null token means no dialog cancellation source is available, and then nothing is
            // fetched or shown. The using block disposes the token source when the method ends.
            using (var cancellationToken = TryGetDialogCancellationToken())
            {
                if (cancellationToken != null && _users != null)
                {
                    var detail = await _courseUserGroupWatcher
                        .GetUserGroupDetailsAsync(cancellationToken.Token);
                    // CountUserInGroup is passed as a callback, so the group-code dialog can query
                    // the count later and gets 0 if this dialog has been released by then.
                    await _groupCodeDialogViewModel.ShowAsync(detail, CountUserInGroup);
                }
            }
        }

        private async Task StopMonitorTaskAsync()
        {
            if (_monitorTask != null)
            {
                try
                {
                    // Awaiting the loop makes sure it has finished before release clears the
                    // fields it reads. Cancellation and disposal are the normal ways it ends, so
                    // those exceptions are absorbed silently.
                    await _monitorTask;
                }
                catch (OperationCanceledException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
                _monitorTask = null;
            }
        }

        private void RunMonitorTask(
            [NotNull] ICourseUserGroupWatcher courseSession,
            CancellationToken cancellationToken)
        {
            // Waits 10 seconds before each poll, so the first poll comes 10 seconds after the
            // dialog opens. Cancellation or disposal ends the loop, while any other failure is
            // logged and the loop keeps polling.
            async Task RunDetectorAsync()
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(10 * 1000, cancellationToken);
                    try
                    {
                        var currentStatus = await courseSession
                            .ListUserStatusAsync(true, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        // SyncStatus runs on the UI thread because it changes the bound collection
                        // and raises property notifications.
                        await UIThreadDispatcher.DispatchAsync(
                            () => SyncStatus(currentStatus));
                    }
                        // ReSharper disable RedundantCatchClause
                    catch (OperationCanceledException)
                    {
                        // Rethrown so the general catch below cannot log them and keep looping.
                        throw;
                    }
                    catch (ObjectDisposedException)
                    {
                        throw;
                    }
                        // ReSharper restore RedundantCatchClause
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }
                }
            }
            _monitorTask = Task.Run(RunDetectorAsync, cancellationToken);
        }

        /// <summary>
        /// Any exception while reading capabilities is logged and treated as "not supported", so
        /// initialisation can go on.
        /// </summary>
        private static bool CheckCourseAddingSupport(
            [NotNull] ICourseUserGroupWatcher courseSession)
        {
            try
            {
                var capabilities = courseSession.SignedInUser.GetCapabilities();
                return capabilities.IsCourseAddingSupported;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return false;
            }
        }

        /// <summary>
        /// Performs a full merge: it updates existing ids, adds unknown ids and removes ids missing
        /// from the poll. For example, current {A,B,C} and polled {B,D} gives B updated, D added,
        /// and A and C removed.
        /// </summary>
        private void SyncStatus([NotNull] IEnumerable<UserStatusInfo> currentStatus)
        {
            // Ignore if session is updated
            if (_courseUserGroupWatcher == null || _users == null)
                return;

            // Check new entries
            var removedEntries =
                _users
                .ToDictionary(it => it.Id);
            // Each polled id is taken off the removal dictionary. A duplicate id in the poll finds
            // the entry added on its first pass and just updates it.
            foreach (var status in currentStatus)
            {
                var entry = _users.GetItemById(status.Id);
                if (entry != null)
                {
                    // Sync existing
                    entry.Update(status);
                }
                else
                {
                    // Add new
                    _users.Add(new UserAttendanceViewModel(status));
                }
                // Reference as "Verified" user
                removedEntries.Remove(status.Id);
            }

            // Remove not verified entries
            foreach (var id in removedEntries.Keys)
                _users.RemoveById(id);

            // Update ordering
            _users.UpdateOrder();

            // Update counters
            OnPropertyChanged("UserCount");
            OnPropertyChanged("AttendanceCount");
        }

        /// <summary>
        /// Applies a single pushed status. Unlike SyncStatus it never removes entries, because one
        /// event says nothing about the other users.
        /// </summary>
        private void SetStatus([NotNull] UserStatusInfo statusInfo)
        {
            // Ignore if session is updated
            if (_courseUserGroupWatcher == null || _users == null)
                return;

            // Update entry
            var entry = _users.GetItemById(statusInfo.Id);
            if (entry != null)
            {
                // Sync existing
                entry.Update(statusInfo);
            }
            else
            {
                // Add new
                _users.Add(new UserAttendanceViewModel(statusInfo));
            }

            // Update ordering
            _users.UpdateOrder();

            // Update counters
            OnPropertyChanged("UserCount");
            OnPropertyChanged("AttendanceCount");
        }

        private async Task RefreshAsync()
        {
            using (var cancellationToken = TryGetDialogCancellationToken())
            {
                // The watcher is copied to a local so the awaited calls keep a reference even if
                // release clears the field meanwhile. ReplaceUsers then discards the result.
                var courseUserGroupWatcher = _courseUserGroupWatcher;
                if (cancellationToken != null &&
                    courseUserGroupWatcher != null)
                {
                    await courseUserGroupWatcher.TryUpdateCourseDataAsync(cancellationToken.Token);
                    var collection = await ReloadAsync(
                        courseUserGroupWatcher, cancellationToken.Token);
                    ReplaceUsers(collection);
                }
            }
        }

        private void ReplaceUsers([NotNull] UserAttendanceCollection collection)
        {
            // Drops a list that was loaded after the dialog was released, so a stale collection is
            // not put back.
            if (_courseUserGroupWatcher == null)
                return;

            _users = collection;
            OnPropertyChanged("Users");
            OnPropertyChanged("UserCount");
            OnPropertyChanged("AttendanceCount");
        }

        [NotNull]
        private static async Task<UserAttendanceCollection> ReloadAsync(
            [NotNull] ICourseUserGroupWatcher courseSession,
            CancellationToken cancellationToken)
        {
            // Builds a fresh collection rather than merging, which suits the initial load and the
            // manual refresh. When an id repeats, only its first status is kept.
            var currentStatus = await courseSession
                .ListUserStatusAsync(true, cancellationToken);
            var models =
                new UserAttendanceCollection();
            foreach (var status in currentStatus)
            {
                // Ignore invalid entry
                if (!models.ContainsId(status.Id))
                    models.Add(new UserAttendanceViewModel(status));
            }
            models.UpdateOrder();
            return models;
        }

        private void OnUserStatusChanged([NotNull] UserStatusInfo statusInfo)
        {
            // Events that arrive after release are still delivered until the token is disposed, so
            // this check stops them from touching cleared state.
            if (_userStatusChangedEventToken == null)
                return;
            SetStatus(statusInfo);
        }

        public Task ShowDialogAsync([NotNull] ICourseUserGroupWatcher courseSession)
        {
            // Order matters here. The watcher is set before ReplaceUsers, which ignores lists
            // while it is null. Events are subscribed only after the first list exists, so
            // SetStatus has a collection to update. Polling starts last, with the same dialog
            // token.
            async Task InitializeAsync(CancellationToken cancellationToken)
            {
                _courseUserGroupWatcher = courseSession;
                IsCourseAddingSupported = CheckCourseAddingSupport(courseSession);
                UserGroupName = _courseUserGroupWatcher.Course.UserGroupName;
                // Refresh list
                await courseSession.TryUpdateCourseDataAsync(cancellationToken);
                var collection = await ReloadAsync(courseSession, cancellationToken);
                ReplaceUsers(collection);
                // Prism delivers these events on the UI thread, so SetStatus and the polling merge
                // both run on that thread.
                _userStatusChangedEventToken = _userStatusChangedEvent.Subscribe(
                    OnUserStatusChanged, ThreadOption.UIThread);
                RunMonitorTask(courseSession, cancellationToken);
            }
            return ShowDialogAsync(InitializeAsync);
        }

        protected override async Task OnReleaseDialogAsync()
        {
            // Unsubscribes before awaiting the loop, so no new pushed status is applied while the
            // fields are being torn down.
            _userStatusChangedEventToken?.Dispose();
            _userStatusChangedEventToken = null;
            await StopMonitorTaskAsync();
            // Cleared only after the monitor task has been awaited. The change notifications then
            // make bound views show an empty list with zero counts.
            _courseUserGroupWatcher = null;
            _users = null;
            OnPropertyChanged("Users");
            OnPropertyChanged("UserCount");
            OnPropertyChanged("AttendanceCount");
        }

        private async Task<int> CountUserInGroup(CancellationToken ct)
        {
            if (_courseUserGroupWatcher == null)
                return 0;
            return await _courseUserGroupWatcher.CountUsersInGroupAsync(ct);
        }

        #endregion
    }
}
