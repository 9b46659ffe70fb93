/*
 * Builds the observable list of course groups for the signed-in user and starts loading it in the
 * background as soon as it is constructed. The list is filled twice: first from the session's
 * cached courses, then cleared and rebuilt from the server result if that result is not null. Each
 * fill ends with the teacher-only other-courses group and then a free-course group. The loading
 * ProcessState stays busy for the whole load, and the shared isEmpty flag is set when the load
 * ends. Dispose cancels the load and waits for it before releasing the token source.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using System.Threading;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
 
namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OwnCourseGroupCollection : ObservableCollection<ICourseGroupViewModel>, ICourseGroupCollection
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly BooleanViewModel _isEmpty;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, Task> _selectFunc;
        private readonly Action _showOtherCourseAction;
        private readonly bool _isCourseOnly;
        /// <summary>
        /// Not readonly because Dispose sets it to null to mark that it has already run.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Kept so Dispose can await the load that the constructor started.
        /// </summary>
        private readonly Task _loadTask;
 
        public OwnCourseGroupCollection(
                IResourceLoader resourceLoader,
                ISafeCommandFactory safeCommandFactory,
                ProcessState loadingState,
                ProcessState processState,
                BooleanViewModel isEmpty,
                IUserSession userSession,
                ICurrentNoteProxy currentNote,
                Func<LocalCourseView, Task> selectFunc, Action showOtherCourseAction, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _isEmpty = isEmpty;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _showOtherCourseAction = showOtherCourseAction;
            _isCourseOnly = isCourseOnly;
            LoadingState = loadingState;
            ProcessState = processState;
            this._cancellationTokenSource = new CancellationTokenSource();
            // Loading starts here, without being awaited, so the collection fills after
            // construction returns.
            _loadTask = LoadItemsAsync(_cancellationTokenSource.Token);
        }
 
        private ProcessState LoadingState { get; set; }
        private ProcessState ProcessState { get; set; }
 
        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // The loading state stays in processing until both the cached pass and the server pass
            // finish or fail.
            using (LoadingState.BeginProcessing())
            {
                try
                {
                    #region キャッシュを取得する
                    // キャッシュを取得する。
                    var cachedCourseGroups = await this._userSession.ListOwnCoursesAsync(cancellationToken);
 
                    // Clears first so a rebuild never appends to entries that were already there.
                    this.Clear();
 
                    foreach (var cachedCourseGroup in cachedCourseGroups)
                    {
                        var courseGroup = new CourseGroupViewModel(this._safeCommandFactory, ProcessState, cachedCourseGroup, this._currentNote, this._selectFunc, !this._isCourseOnly);
                        this.Add(courseGroup);
                    }
 
                    // Only teachers get the extra group that navigates to other courses.
                    if (this._userSession.SignedInUser.User.Role == Role.Teacher)
                    {
                        this.Add(new OtherCourseGroupViewModel(this._resourceLoader, this._safeCommandFactory, ProcessState, this._currentNote, this._showOtherCourseAction));
                    }
 
                    // The free-course group is always added last. So once this line runs, the list
                    // has at least one entry and isEmpty ends up false.
                    this.Add(new FreeCourseGroupViewModel(this._resourceLoader, this._safeCommandFactory, ProcessState, this._currentNote, this._selectFunc, !this._isCourseOnly));
                    #endregion
                    #region サーバから取得する
                    // サーバから取得する。
                    var courseGroups = await this._userSession.TryUpdateAndListOwnCoursesAsync(cancellationToken);
                    // On a null result, the cached list built above is kept as it is.
                    if(courseGroups != null)
                    {
                        // Clears the cached entries so the server list replaces them rather than
                        // being added after them.
                        this.Clear();
 
                        foreach (LocalCourseGroupView courseGroup in courseGroups)
                        {
                            var courseGroupViewModel = new CourseGroupViewModel(this._safeCommandFactory, ProcessState, courseGroup, this._currentNote, this._selectFunc, !this._isCourseOnly);
                            this.Add(courseGroupViewModel);
                        }
 
                        if (_userSession.SignedInUser.User.Role == Role.Teacher)
                        {
                            this.Add(new OtherCourseGroupViewModel(this._resourceLoader, this._safeCommandFactory, ProcessState, this._currentNote, this._showOtherCourseAction));
                        }
                        this.Add(new FreeCourseGroupViewModel(this._resourceLoader, this._safeCommandFactory, ProcessState, this._currentNote, this._selectFunc, !this._isCourseOnly));
                    }
                    #endregion
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so the awaiting Dispose sees it, instead of it
                    // being logged as a failure.
                    throw;
                }
                catch (Exception x)
                {
                    // Other failures are only logged, and the list keeps whatever was added before
                    // the error.
                    Log.Warn(x);
                }
                finally
                {
                    // Runs on success, failure and cancellation alike. For example, if the first
                    // fetch throws, Count is 0 and isEmpty becomes true.
                    _isEmpty.Value = Count <= 0;
                }
            }
        }
 
        #region IDisposable
        public async void Dispose()
        {
            // A null source means Dispose already ran, so a repeated call does nothing.
            if (this._cancellationTokenSource == null)
            {
                return;
            }

            var cancellationTokenSource = this._cancellationTokenSource;
            // Set to null before cancelling, so a repeated Dispose stops at the check above.
            this._cancellationTokenSource = null;
            cancellationTokenSource.Cancel();
 
            try
            {
                // Waits for the load to stop so the token source is not disposed while the load
                // may still be using its token.
                await _loadTask;
            }
            catch (OperationCanceledException)
            {
                // 中断は無視する。
            }
            catch (Exception x)
            {
                Log.Warn(x);
            }
            cancellationTokenSource.Dispose();
        }
        #endregion
    }
}
