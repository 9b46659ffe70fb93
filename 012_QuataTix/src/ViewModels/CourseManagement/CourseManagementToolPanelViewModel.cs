/*
 * Backs a course management tool panel that toggles screen lock and tunnel enablement on a course
 * session and opens an attendance list dialog. SubscribeAsync attaches to a course session, reads
 * its initial states and listens for its change events, which are re-read and applied on the UI
 * thread. The toggle commands flip their property first, call the session, and restore the old
 * value if the call fails with anything other than cancellation. Unsubscribe cancels pending
 * session calls through the shared cancellation context and resets all state. A separately set
 * user session decides whether the attendance list can be shown when no course session is
 * subscribed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using Prism.Events;
using Prism.Mvvm;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.CourseManagement
{
    public sealed class CourseManagementToolPanelViewModel : BindableBase, ICourseManagementToolPanelViewModel
    {
        /// <summary>
        /// Set by SubscribeAsync and cleared by Unsubscribe or a failed subscribe, so every handler
        /// that uses it checks for null first.
        /// </summary>
        private ICourseSession _courseSession;
        private bool _isScreenLocked;
        private bool _isTunnelEnabled;

        /// <summary>
        /// Created once and reused for every dialog opening, whichever session supplies the data.
        /// </summary>
        private readonly AttendanceListDialogViewModel _attendanceListDialogViewModel;

        public CourseManagementToolPanelViewModel(IEventAggregator eventAggregator,
                                                  ISafeCommandFactory safeCommandFactory,
                                                  IResourceLoader resourceLoader,
                                                  IBooleanViewModel appealAttendanceListButton)
        {
            AppealAttendanceListButton = appealAttendanceListButton;

            _attendanceListDialogViewModel = new AttendanceListDialogViewModel(eventAggregator,
                                                                               safeCommandFactory,
                                                                               resourceLoader);

            // Shared by the toggle commands and the change-event handlers; Unsubscribe cancels it,
            // so their in-flight session calls end in OperationCanceledException, which each of
            // them swallows.
            _cancellationTokenContext = new CancellationTokenContext();
            // The same ProcessState instance is handed to all three commands.
            var processState = new ProcessState();

            ToggleScreenLockCommand = safeCommandFactory.FromAsyncHandler(processState,
                                                                          ToggleScreenLockAsync);
            ToggleTunnelEnableCommand = safeCommandFactory.FromAsyncHandler(processState,
                                                                            ToggleTunnelLockAsync);
            ShowAttendanceListCommand = safeCommandFactory.FromAsyncHandler(processState,
                                                                            ShowAttendanceListAsync);
        }

        public async Task AbortAttendanceListDialogAsync()
        {
            await _attendanceListDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// Prefers the subscribed course session; otherwise it uses the user session's group
        /// watcher when a course is selected, and does nothing when neither applies.
        /// </summary>
        private async Task ShowAttendanceListAsync()
        {
            if (_courseSession != null)
            {
                await _attendanceListDialogViewModel.ShowDialogAsync(_courseSession);
            }
            else if (_userSession.IsCourseSelected)
            {
                await _attendanceListDialogViewModel.ShowDialogAsync(_userSession.CourseUserGroupWatcher);
            }
        }

        /// <summary>
        /// Does nothing when no course session is subscribed. Example: with IsTunnelEnabled false,
        /// newValue is true and the property shows true at once; if SetEnableTunnelAsync then
        /// throws, the property goes back to false and the exception reaches the command. After a
        /// cancellation the flipped value is kept.
        /// </summary>
        private async Task ToggleTunnelLockAsync()
        {
            if (_courseSession == null)
            {
                return;
            }

            var newValue = !IsTunnelEnabled;
            IsTunnelEnabled = newValue; // 処理結果を待たずに反転しておく

            try
            {
                // The provider is disposed once the call ends, whether it completes or throws.
                using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                {
                    await _courseSession.SetEnableTunnelAsync(newValue, cancellationTokenProvider.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // キャンセルは無視
            }
            catch (Exception)
            {
                // 処理に失敗したら反転前の状態に戻す
                IsTunnelEnabled = !newValue;
                throw;
            }
        }

        /// <summary>
        /// Same optimistic pattern as the tunnel toggle; the flipped value picks the call, so a
        /// panel showing unlocked calls LockScreenAsync and one showing locked calls
        /// UnlockScreenAsync.
        /// </summary>
        private async Task ToggleScreenLockAsync()
        {
            if (_courseSession == null)
            {
                return;
            }

            var newValue = !IsScreenLocked;
            IsScreenLocked = newValue; // 処理結果を待たずに反転しておく

            try
            {
                using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                {
                    if (newValue)
                    {
                        // ロックする
                        await _courseSession.LockScreenAsync(cancellationTokenProvider.Token);
                    }
                    else
                    {
                        // ロック解除する
                        await _courseSession.UnlockScreenAsync(cancellationTokenProvider.Token);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // キャンセルは無視
            }
            catch (Exception)
            {
                // 処理に失敗したら反転前の状態に戻す
                IsScreenLocked = !newValue;
                throw;
            }
        }

        /// <summary>
        /// False until SubscribeAsync has finished both initial reads; after that it is true only
        /// when the session's course has a non-empty LocalCourseId.
        /// </summary>
        public bool InCourse
        {
            get
            {
                if (_isSubscribed == false)
                {
                    return false;
                }

                return _courseSession.Course.LocalCourseId != Guid.Empty;
            }
        }

        /// <summary>
        /// While subscribed the course session decides; otherwise a user session must be set and
        /// report a selected course, matching the branches in ShowAttendanceListAsync.
        /// </summary>
        public bool CanShowUserAttendanceList
        {
            get
            {
                if (_isSubscribed)
                {
                    return InCourse;
                }

                return _userSession != null && _userSession.IsCourseSelected;
            }
        }

        private IUserSession _userSession;

        /// <summary>
        /// Passing the instance already held returns early, so its handler is not attached twice.
        /// </summary>
        public void SetUserSession(IUserSession userSession)
        {
            if (_userSession == userSession)
            {
                return;
            }

            _userSession = userSession;
            _userSession.IsCourseSelectedChanged += _userSession_IsCourseSelectedChanged;
            OnPropertyChanged(nameof(CanShowUserAttendanceList));
        }

        /// <summary>
        /// The event carries no data; bindings simply re-read CanShowUserAttendanceList.
        /// </summary>
        private void _userSession_IsCourseSelectedChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(CanShowUserAttendanceList));
        }

        /// <summary>
        /// Detaches the handler before dropping the reference, so that session no longer raises
        /// notifications here.
        /// </summary>
        public void ResetUserSession()
        {
            if (_userSession == null)
            {
                return;
            }

            _userSession.IsCourseSelectedChanged -= _userSession_IsCourseSelectedChanged;
            _userSession = null;
            OnPropertyChanged(nameof(CanShowUserAttendanceList));
        }

        /// <summary>
        /// Any earlier subscription is torn down first. Change handlers are attached before the
        /// initial reads, so a change raised during those awaits still triggers a re-read. A null
        /// read result leaves the current value as it is.
        /// </summary>
        public async Task SubscribeAsync(ICourseSession courseSession, CancellationToken cancellationToken)
        {
            Unsubscribe();

            _courseSession = courseSession;

            try
            {
                _courseSession.ScreenLockChanged += _courseSession_ScreenLockChanged;
                _courseSession.TunnelEnableChanged += _courseSession_TunnelEnableChanged;

                var isScreenLocked = await _courseSession.TryGetScreenLockStateAsync(cancellationToken);
                if (isScreenLocked != null)
                {
                    IsScreenLocked = isScreenLocked.Value;
                }

                var isTunnelEnabled = await _courseSession.TryGetTunnelEnableAsync(cancellationToken);
                if (isTunnelEnabled != null)
                {
                    IsTunnelEnabled = isTunnelEnabled.Value;
                }
                // The flag is set only after both reads succeed, so InCourse stays false while
                // they are pending.
                _isSubscribed = true;
                OnPropertyChanged(nameof(InCourse));
                OnPropertyChanged(nameof(CanShowUserAttendanceList));
            }
            catch
            {
                // On any failure the handlers are detached and the state reset, the same way
                // Unsubscribe does, and the exception is rethrown to the caller.
                _courseSession.ScreenLockChanged -= _courseSession_ScreenLockChanged;
                _courseSession.TunnelEnableChanged -= _courseSession_TunnelEnableChanged;
                _courseSession = null;
                IsScreenLocked = false;
                IsTunnelEnabled = false;
                throw;
            }
        }

        /// <summary>
        /// The event carries no state, so the handler asks the session again. The work is posted to
        /// the UI thread, where _courseSession is checked at run time because it may have been
        /// cleared before the posted code runs.
        /// </summary>
        private void _courseSession_TunnelEnableChanged(object sender, EventArgs e)
        {
            UIThreadDispatcher.Post(async () =>
            {
                try
                {
                    if (_courseSession == null)
                    {
                        return;
                    }

                    using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var isTunnelEnabled = await _courseSession.TryGetTunnelEnableAsync(cancellationTokenProvider.Token);
                        if (isTunnelEnabled != null)
                        {
                            IsTunnelEnabled = isTunnelEnabled.Value;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // キャンセルされた場合は無視する
                }
                catch (Exception ex)
                {
                    // Errors are logged rather than rethrown, because nothing awaits the posted
                    // delegate.
                    Log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Mirror of the tunnel handler for the screen-lock state.
        /// </summary>
        private void _courseSession_ScreenLockChanged(object sender, EventArgs e)
        {
            UIThreadDispatcher.Post(async () =>
            {
                try
                {
                    if (_courseSession == null)
                    {
                        return;
                    }

                    using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var isScreenLocked = await _courseSession.TryGetScreenLockStateAsync(cancellationTokenProvider.Token);
                        if (isScreenLocked != null)
                        {
                            IsScreenLocked = isScreenLocked.Value;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // キャンセルされた場合は無視する
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        private readonly CancellationTokenContext _cancellationTokenContext;
        private bool _isSubscribed = false;

        /// <summary>
        /// Returns early when no subscription completed. Cancelling first ends any pending toggle
        /// or re-read before the session reference is dropped.
        /// </summary>
        public void Unsubscribe()
        {
            if (_isSubscribed == false)
            {
                return;
            }

            _isSubscribed = false;

            _cancellationTokenContext.Cancel();

            if (_courseSession != null)
            {
                _courseSession.ScreenLockChanged -= _courseSession_ScreenLockChanged;
                _courseSession.TunnelEnableChanged -= _courseSession_TunnelEnableChanged;
                _courseSession = null;
            }

            // _courseSession is already null here, so IsTeacher is false; going from locked to
            // unlocked therefore raises ScreenLockChanged with false.
            IsScreenLocked = false;
            IsTunnelEnabled = false;
            OnPropertyChanged(nameof(InCourse));
            OnPropertyChanged(nameof(CanShowUserAttendanceList));
        }

        /// <summary>
        /// A null session makes the null-conditional chain yield null, which does not equal
        /// Role.Teacher, so the result is false. An exception anywhere in the chain is logged as a
        /// warning and also gives false.
        /// </summary>
        private bool IsTeacher
        {
            get
            {
                try
                {
                    return _courseSession?.SignedInUser.PersonalUser.Role == Role.Teacher;
                }
                catch (Exception e)
                {
                    Log.Warn(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Raised only when IsScreenLocked actually changes and the signed-in user is not a
        /// teacher.
        /// </summary>
        public event EventHandler<ScreenLockChangedEventArgs> ScreenLockChanged;

        public bool IsScreenLocked
        {
            get { return _isScreenLocked; }
            private set
            {
                // SetProperty returns true only when the value changed, so assigning the same
                // value raises neither the property notification nor ScreenLockChanged.
                if (SetProperty(ref _isScreenLocked, value))
                {
                    if (IsTeacher == false)
                    {
                        var args = new ScreenLockChangedEventArgs(value);
                        ScreenLockChanged?.Invoke(this, args);
                    }
                }
            }
        }

        public bool IsTunnelEnabled
        {
            get { return _isTunnelEnabled; }
            // Unlike IsScreenLocked, changes here raise only the property notification.
            private set { SetProperty(ref _isTunnelEnabled, value); }
        }

        public ICommand ToggleScreenLockCommand { get; }
        public ICommand ToggleTunnelEnableCommand { get; }
        public ICommand ShowAttendanceListCommand { get; }

        public IAttendanceListDialogViewModel AttendanceListDialogViewModel
        {
            get { return _attendanceListDialogViewModel; }
        }

        public IBooleanViewModel AppealAttendanceListButton { get; }
    }

    /// <summary>
    /// Carries the screen-lock state after the change: true for locked, false for unlocked.
    /// </summary>
    public sealed class ScreenLockChangedEventArgs : EventArgs
    {
        public ScreenLockChangedEventArgs(bool isLocked)
        {
            IsLocked = isLocked;
        }

        public bool IsLocked { get; }
    }
}
