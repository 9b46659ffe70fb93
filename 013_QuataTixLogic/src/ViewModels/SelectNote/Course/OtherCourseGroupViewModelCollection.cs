/*
 * Holds the course groups for the "other courses" list and fills them from a load task that the
 * constructor starts. The load first lists groups through ListOtherCoursesAsync. It then replaces
 * them with the result of TryUpdateAndListOtherCoursesAsync, but only when that result is not
 * null. The shared empty-message view model gets a resource string when no groups remain, or the
 * exception text when loading fails. DisposeAsync cancels the shared token, waits for the load
 * task, and then disposes the token source, so the load ends before the source is released.
 */
using System;
using DravoNia.Foundation;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>,
        IListItemGroupViewModelCollection
    {
        private bool _isDisposed;

        #region CONSTRUCTOR

        private readonly IResourceLoader _resourceLoader;

        private readonly ISafeCommandFactory _safeCommandFactory;

        private readonly StringViewModel _emptyMessage;

        private readonly IUserSession _userSession;

        private readonly ICurrentNoteProxy _currentNote;

        private readonly Func<LocalCourseView, Task> _selectFunc;

        private readonly bool _isCourseOnly;

        private readonly CancellationTokenSource _cancellationTokenSource;

        private readonly Task _loadTask;

        public OtherCourseGroupViewModelCollection(IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory, ProcessState loadingState, ProcessState processState,
            StringViewModel emptyMessage, IUserSession userSession, ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _isCourseOnly = isCourseOnly;
            LoadingState = loadingState;
            ProcessState = processState;
            // データ読み込み
            _cancellationTokenSource = new CancellationTokenSource();
            // The load is started but not awaited here. The task is kept so that DisposeAsync can
            // wait on it; the load catches non-cancellation failures itself.
            _loadTask = LoadItemsAsync(_cancellationTokenSource.Token);
        }

        #endregion

        #region PROPERTY

        private ProcessState LoadingState { get; set; }

        private ProcessState ProcessState { get; set; }

        #endregion

        #region FUNCTION

        // コース一覧の読み込み
        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // The disposable scope keeps LoadingState in its processing state across both awaits,
            // until the load returns or throws.
            using (LoadingState.BeginProcessing())
            {
                try
                {
                    // This clears any earlier message so the message reflects only this load.
                    _emptyMessage.Clear();
                    // データベースから読み込む
                    var otherCourseGroups = await _userSession.ListOtherCoursesAsync(cancellationToken);
                    // Clearing after the await keeps the old items visible while the query runs.
                    Clear();
                    foreach (var courseGroup in otherCourseGroups)
                    {
                        // Each group gets the same ProcessState, a lambda that forwards to
                        // _selectFunc, the negated _isCourseOnly flag, a false selecting value and
                        // empty change sources.
                        Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory, ProcessState,
                            courseGroup, _currentNote,
                            courseView => _selectFunc(courseView), !_isCourseOnly, BooleanViewModel.FalseValue,
                            ChangedEventSources.Empty));
                    }
                    // サーバーから更新して読み込む
                    var courseGroups = await _userSession.TryUpdateAndListOtherCoursesAsync(cancellationToken);
                    // A null result leaves the first list in place, while an empty list clears it.
                    // For example, with 3 local groups, a null result keeps 3 groups and an empty
                    // list leaves 0, which then sets the message.
                    if (courseGroups != null)
                    {
                        Clear();
                            foreach (var courseGroup in courseGroups)
                        {
                            Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory,
                                ProcessState, courseGroup, _currentNote,
                                courseView => _selectFunc(courseView),
                                !_isCourseOnly, BooleanViewModel.FalseValue, ChangedEventSources.Empty));
                        }
                    }
                    // Count is checked after both steps, so the message appears only if the final
                    // list is empty.
                    if (Count <= 0)
                    {
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so it reaches DisposeAsync instead of being shown
                    // as a message.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    // If only the update step throws, the groups added from the first step stay
                    // and the error text is shown as well.
                    _emptyMessage.Value = ex.Message;
                }
            }
        }

        #endregion

        #region IAsyncDisposable

        public async Task DisposeAsync()
        {
            // Later calls return at once, so the cancel and dispose steps run a single time.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // 読み込み処理の終了
            _cancellationTokenSource.Cancel();
            try
            {
                // The token source is disposed only after the load has completed.
                await _loadTask;
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            _cancellationTokenSource.Dispose();
        }

        #endregion
    }
}
