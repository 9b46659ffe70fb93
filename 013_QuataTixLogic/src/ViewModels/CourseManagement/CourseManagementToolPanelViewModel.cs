/*
 * Mirrors a course session's screen-lock and tunnel state for a tool panel, lets commands toggle
 * both, and opens the attendance list dialog from either the course session or a user session.
 * SubscribeAsync attaches change handlers and reads the initial states. Those handlers re-read the
 * state on the UI dispatcher when the session reports a change. Unsubscribe cancels pending
 * operations through the shared cancellation context, detaches the handlers and resets both flags.
 * The user session, set and cleared with the SetUserSession/ResetUserSession pair, only decides
 * CanShowUserAttendanceList and the attendance dialog while no course subscription is active.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.CourseManagement
{
    /// <summary>
    /// 授業管理セクションのツールパネルの ViewModel 。
    /// </summary>
    public sealed class CourseManagementToolPanelViewModel : BindableBase, ICourseManagementToolPanelViewModel
    {
        /// <summary>
        /// 現在の授業セッション。
        /// <see cref="Unsubscribe"/> が呼び出された後等では <see langword="null"/> となる。
        /// </summary>
        private ICourseSession _courseSession;

        /// <summary>
        /// 画面ロック中なら true 。
        /// </summary>
        private bool _isScreenLocked;

        /// <summary>
        /// 端末間トンネルが有効なら true 。
        /// </summary>
        private bool _isTunnelEnabled;

        /// <summary>
        /// 出席リストダイアログの ViewModel 。
        /// </summary>
        private readonly AttendanceListDialogViewModel _attendanceListDialogViewModel;

        /// <summary>
        /// キャンセル制御コンテキスト。
        /// </summary>
        private readonly CancellationTokenContext _cancellationTokenContext;

        /// <summary>
        /// 購読が有効なら true 。
        /// </summary>
        private bool _isSubscribed;

        /// <summary>
        /// ユーザーセッション。
        /// </summary>
        private IUserSession _userSession;

        /// <summary>
        /// <see cref="CourseManagementToolPanelViewModel"/> の新しいインスタンスを初期化する。
        /// </summary>
        /// <param name="eventAggregator">イベントアグリゲーター。</param>
        /// <param name="safeCommandFactory">安全なコマンドのファクトリー。</param>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="appealAttendanceListButton">出席リストのアピールボタンの ViewModel 。</param>
        public CourseManagementToolPanelViewModel(
            IEventAggregator eventAggregator,
            ISafeCommandFactory safeCommandFactory,
            IResourceLoader resourceLoader,
            IBooleanViewModel appealAttendanceListButton)
        {
            this.AppealAttendanceListButton = appealAttendanceListButton;
            this._attendanceListDialogViewModel = new AttendanceListDialogViewModel(eventAggregator, safeCommandFactory, resourceLoader);
            this._cancellationTokenContext = new CancellationTokenContext();

            // The factory receives the same ProcessState instance for all three commands, so
            // whatever it tracks is shared across them rather than held per command.
            ProcessState processState = new ProcessState();
            this.ToggleScreenLockCommand = safeCommandFactory.FromAsyncHandler(processState, this.ToggleScreenLockAsync);
            this.ToggleTunnelEnableCommand = safeCommandFactory.FromAsyncHandler(processState, this.ToggleTunnelLockAsync);
            this.ShowAttendanceListCommand = safeCommandFactory.FromAsyncHandler(processState, this.ShowAttendanceListAsync);
        }

        /// <summary>
        /// 授業中の場合には true 。
        /// </summary>
        public bool InCourse
        {
            get
            {
                // The short-circuit reads _courseSession only while _isSubscribed is true.
                // SubscribeAsync sets that flag last, after assigning the session, and Unsubscribe
                // clears it before nulling the session. A course whose local id is Guid.Empty
                // counts as not in course.
                return this._isSubscribed && (this._courseSession.Course.LocalCourseId != Guid.Empty);
            }
        }

        /// <summary>
        /// 生徒一覧を閲覧できる場合には true 。
        /// </summary>
        /// <remarks>
        /// この値を使用して、以下のリストを無効化すればよい。
        ///  ・<see cref="ShowAttendanceListCommand"/>
        ///  ・<see cref="AttendanceListDialogViewModel"/>
        /// </remarks>
        public bool CanShowUserAttendanceList
        {
            get
            {
                // While subscribed, the course session alone decides and the user session is
                // ignored. Otherwise the result falls back to the user session's course selection,
                // and is false when no user session is set.
                if (this._isSubscribed) { return this.InCourse; }

                return ((this._userSession != null) && this._userSession.IsCourseSelected);
            }
        }

        /// <summary>
        /// 使用するユーザーセッションを設定する。
        /// これは常に <see cref="ResetUserSession"/>() と対で呼び出さなければならない。
        /// </summary>
        /// <param name="userSession">ユーザーセッション。</param>
        public void SetUserSession(IUserSession userSession)
        {
            // 同一インスタンスに対しての再設定を禁止。
            if (this._userSession == userSession) { return; }
            this._userSession = userSession;

            // This subscription stays until ResetUserSession removes it. A null argument returns
            // early only when nothing is set yet, so callers pass a non-null session.
            this._userSession.IsCourseSelectedChanged += this._userSession_IsCourseSelectedChanged;

            this.OnPropertyChanged("CanShowUserAttendanceList");
        }

        /// <summary>
        /// <see cref="IUserSession.IsCourseSelectedChanged"/> イベントのハンドラ。
        /// </summary>
        /// <param name="sender">イベントの発生源。</param>
        /// <param name="e">イベントデータ。</param>
        private void _userSession_IsCourseSelectedChanged(object sender, EventArgs e)
        {
            // Only raises the notification; the getter re-reads IsCourseSelected itself.
            this.OnPropertyChanged("CanShowUserAttendanceList");
        }

        /// <summary>
        /// 使用しているユーザーセッションを解除する。
        /// <see cref="SetUserSession"/> を呼び出したなら、ビューモデルの破棄に対して呼び出さなければならない。
        /// </summary>
        public void ResetUserSession()
        {
            // Makes repeated or unpaired calls do nothing.
            if (this._userSession == null) { return; }
            this._userSession.IsCourseSelectedChanged -= this._userSession_IsCourseSelectedChanged;
            this._userSession = null;

            this.OnPropertyChanged("CanShowUserAttendanceList");
        }

        /// <summary>
        /// 授業セッションに購読する。
        /// </summary>
        /// <param name="courseSession">授業セッション。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <returns>非同期タスク。</returns>
        public async Task SubscribeAsync(ICourseSession courseSession, CancellationToken cancellationToken)
        {
            // 現在の購読を解除
            this.Unsubscribe();
            // The session is assigned before the handlers attach, so the dispatched handlers' null
            // check sees it as soon as an event fires.
            this._courseSession = courseSession;

            try
            {
                // 例外がスローされた場合には購読確立に失敗したと判断し、購読後の初期化は行わない。
                this._courseSession.ScreenLockChanged += this._courseSession_ScreenLockChanged;
                // The handlers are attached before the initial reads, so a change that arrives
                // during the reads still triggers its own re-read.
                this._courseSession.TunnelEnableChanged += this._courseSession_TunnelEnableChanged;

                bool? screenLocked = await this._courseSession.TryGetScreenLockStateAsync(cancellationToken);
                // A null result leaves the current value, which is false after the preceding
                // Unsubscribe.
                if (screenLocked != null)
                {
                    // Setting true through the property can already raise ScreenLocked for a
                    // non-teacher during subscription.
                    this.IsScreenLocked = screenLocked.Value;
                }

                bool? tunnelEnable = await this._courseSession.TryGetTunnelEnableAsync(cancellationToken);
                if (tunnelEnable != null)
                {
                    this.IsTunnelEnabled = tunnelEnable.Value;
                }

                // This is set only after both reads succeed, so InCourse and
                // CanShowUserAttendanceList switch to the course session only once it is
                // initialized.
                this._isSubscribed = true;

                this.OnPropertyChanged("InCourse");
                this.OnPropertyChanged("CanShowUserAttendanceList");
            }
            catch
            {
                // Any exception, including cancellation of either read, undoes the partial
                // attachment and resets both flags before rethrowing. _isSubscribed stays false,
                // so a later Unsubscribe has nothing to undo.
                this._courseSession.ScreenLockChanged -= this._courseSession_ScreenLockChanged;
                this._courseSession.TunnelEnableChanged -= this._courseSession_TunnelEnableChanged;
                this._courseSession = null;
                this.IsScreenLocked = false;
                this.IsTunnelEnabled = false;
                throw;
            }
        }

        /// <summary>
        /// <see cref="ICourseSession.TunnelEnableChanged"/> のイベント ハンドラ。
        /// </summary>
        /// <param name="sender">イベントの発生源。</param>
        /// <param name="e">イベント データ。</param>
        private void _courseSession_TunnelEnableChanged(object sender, EventArgs e)
        {
            // The event data is not used; the handler re-reads the tunnel state inside the UI
            // dispatcher, so the property change is raised from there.
            UIThreadDispatcher.Dispatch(async () =>
            {
                try
                {
                    // Unsubscribe may have cleared the session between the event and the moment
                    // the dispatched work runs.
                    if (this._courseSession == null) { return; }

                    // The token comes from the shared context, so Unsubscribe's Cancel aborts this
                    // read, and the cancellation is swallowed below.
                    using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                    {
                        var tunnelEnable = await this._courseSession.TryGetTunnelEnableAsync(tokenProvider.Token);
                        if (tunnelEnable != null)
                        {
                            this.IsTunnelEnabled = tunnelEnable.Value;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // NOP 。
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, and the property keeps its last value.
                    Log.Error(ex);
                    // 失敗した場合にも記録を残すだけで処理は終了する。
                }
            });
        }

        /// <summary>
        /// <see cref="ICourseSession.ScreenLockChanged"/> のイベント ハンドラ。
        /// </summary>
        /// <param name="sender">イベントの発生源。</param>
        /// <param name="e">イベント データ。</param>
        private void _courseSession_ScreenLockChanged(object sender, EventArgs e)
        {
            // Follows the same pattern as the tunnel handler: it re-reads the state on the
            // dispatcher instead of trusting the event.
            UIThreadDispatcher.Dispatch(async () =>
            {
                try
                {
                    // Unsubscribe may have run before this dispatched work starts.
                    if (this._courseSession == null) { return; }

                    using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                    {
                        var screenLocked = await this._courseSession.TryGetScreenLockStateAsync(tokenProvider.Token);
                        if (screenLocked != null)
                        {
                            // A re-read that turns the flag from false to true raises ScreenLocked
                            // here for non-teachers.
                            this.IsScreenLocked = screenLocked.Value;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // NOP 。
                }
                catch (Exception ex)
                {
                    // Logged only; IsScreenLocked keeps its previous value.
                    Log.Error(ex);
                    // 失敗した場合にも記録を残すだけで処理は終了する。
                }
            });
        }

        /// <summary>
        /// 授業セッションに対する購読を解除する。
        /// <see cref="_courseSession"/> は <see langword="null"/> となる。
        /// </summary>
        public void Unsubscribe()
        {
            // Acts only after a completed subscription, because a failed SubscribeAsync has
            // already cleaned up in its own catch.
            if (!this._isSubscribed) { return; }
            this._isSubscribed = false;

            // Cancels reads and toggles that hold a token from the shared context before the
            // session is dropped.
            this._cancellationTokenContext.Cancel();

            if (this._courseSession != null)
            {
                this._courseSession.ScreenLockChanged -= this._courseSession_ScreenLockChanged;
                this._courseSession.TunnelEnableChanged -= this._courseSession_TunnelEnableChanged;
                this._courseSession = null;
            }

            // Setting false never raises ScreenLocked, because that event fires only on a change
            // to true.
            this.IsScreenLocked = false;
            this.IsTunnelEnabled = false;

            // Both computed properties depend on _isSubscribed, so bindings must re-evaluate them.
            this.OnPropertyChanged("InCourse");
            this.OnPropertyChanged("CanShowUserAttendanceList");
        }

        /// <summary>
        /// 現在のユーザーが先生の場合に true 。
        /// 判定中にスローされた例外は記録され、<see langword="false"/> を返す。
        /// 授業セッションが存在しない場合は <see langword="false"/> を返す。
        /// </summary>
        private bool IsTeacher
        {
            get
            {
                try
                {
                    // With no session, the ?. chain yields null, and null compared with
                    // Role.Teacher is false. Exceptions from deeper members are logged as warnings
                    // and also give false.
                    return this._courseSession?.SignedInUser.PersonalUser.Role == Role.Teacher;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// 画面ロック中の場合に true 。
        /// </summary>
        public bool IsScreenLocked
        {
            get
            {
                return this._isScreenLocked;
            }
            private set
            {
                // SetProperty returns false when the value is unchanged. The event therefore fires
                // only on a false-to-true transition: a re-read of true while already true raises
                // nothing.
                if (!this.SetProperty(ref this._isScreenLocked, value)) { return; }

                if (this._isScreenLocked)
                {
                    if (this.ScreenLocked != null)
                    {
                        // Teachers never receive ScreenLocked, although the flag itself still
                        // changes for them.
                        if (!this.IsTeacher) // 先生なら表示処理は行わない。
                        {
                            this.ScreenLocked.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 端末間トンネルが有効な場合に true 。
        /// </summary>
        public bool IsTunnelEnabled
        {
            get
            {
                return this._isTunnelEnabled;
            }
            private set
            {
                // Unlike IsScreenLocked, this setter raises no extra event beyond the property
                // change.
                this.SetProperty(ref this._isTunnelEnabled, value);
            }
        }

        /// <summary>
        /// 画面ロック状態を切り替える。
        /// </summary>
        public ICommand ToggleScreenLockCommand { get; }

        /// <summary>
        /// 端末間トンネルを有効または無効にする。
        /// </summary>
        public ICommand ToggleTunnelEnableCommand { get; }

        /// <summary>
        /// 出席リストを表示する。
        /// </summary>
        public ICommand ShowAttendanceListCommand { get; }

        /// <summary>
        /// 出席リストダイアログの ViewModel 。
        /// </summary>
        public IAttendanceListDialogViewModel AttendanceListDialogViewModel
        {
            get { return this._attendanceListDialogViewModel; }
        }

        /// <summary>
        /// 出席リストのアピールボタンの ViewModel 。
        /// </summary>
        public IBooleanViewModel AppealAttendanceListButton { get; }

        /// <summary>
        /// 画面がロックされた場合に発生するイベント。
        /// </summary>
        public event EventHandler ScreenLocked;

        /// <summary>
        /// 現在の出席リストダイアログを中止する。
        /// </summary>
        /// <returns>非同期のタスク。</returns>
        public async Task AbortAttendanceListDialogAsync()
        {
            // Delegates to the dialog view model, which is created once in the constructor and
            // reused.
            await this._attendanceListDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// 生徒の出席リストを表示する。
        /// </summary>
        /// <returns>非同期タスク。</returns>
        private async Task ShowAttendanceListAsync()
        {
            // The course session takes precedence. The fallback relies on a user session being set
            // whenever no course session is, matching CanShowUserAttendanceList's fallback. If
            // neither branch applies, nothing happens.
            if (this._courseSession != null)
            {
                await this._attendanceListDialogViewModel.ShowDialogAsync(this._courseSession);
            }
            else if (this._userSession.IsCourseSelected)
            {
                await this._attendanceListDialogViewModel.ShowDialogAsync(this._userSession.CourseUserGroupWatcher);
            }
        }

        /// <summary>
        /// 端末間トンネルの有効・無効を切り替える。
        /// </summary>
        /// <returns>非同期タスク。</returns>
        private async Task ToggleTunnelLockAsync()
        {
            // Without a course session the command does nothing and the flag stays as it is.
            if (this._courseSession == null) { return; }

            // The update is optimistic: the flag flips before the remote call, so a change from
            // false to true shows immediately.
            bool nextIsTunnelEnabled = !this.IsTunnelEnabled;
            this.IsTunnelEnabled = nextIsTunnelEnabled;

            try
            {
                using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                {
                    // A cancellation keeps the optimistic value; if Unsubscribe caused it, that
                    // method has already reset the flag to false.
                    await this._courseSession.SetEnableTunnelAsync(nextIsTunnelEnabled, tokenProvider.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // NOP
            }
            catch
            {
                // Other failures restore the previous value, for example a failed enable turns
                // true back to false, and then rethrow to the command.
                this.IsTunnelEnabled = !nextIsTunnelEnabled;
                throw;
            }
        }

        /// <summary>
        /// 画面ロックを切り替える。
        /// </summary>
        /// <returns>非同期タスク。</returns>
        private async Task ToggleScreenLockAsync()
        {
            if (this._courseSession == null) { return; }

            // This update is also optimistic; flipping to true here can raise ScreenLocked for a
            // non-teacher before the remote lock call completes.
            bool nextIsScreenLocked = !this.IsScreenLocked;
            this.IsScreenLocked = nextIsScreenLocked;

            try
            {
                using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                {
                    // The target value chooses the remote call: true locks and false unlocks.
                    if (nextIsScreenLocked)
                    {
                        await this._courseSession.LockScreenAsync(tokenProvider.Token);
                    }
                    else
                    {
                        await this._courseSession.UnlockScreenAsync(tokenProvider.Token);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // NOP
            }
            catch
            {
                // Restores the previous value. Rolling back from false to true raises ScreenLocked
                // again for a non-teacher.
                this.IsScreenLocked = !nextIsScreenLocked;
                throw;
            }
        }
    }
}
