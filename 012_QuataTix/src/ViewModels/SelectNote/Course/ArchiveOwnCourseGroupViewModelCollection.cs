/*
 * Builds the signed-in user's own archived course groups for one year and keeps the list filled as
 * data arrives. The constructor starts LoadItemsAsync and keeps its task. That load shows the
 * stored groups first, then replaces them with updated ones if any come back, writing into the
 * empty-message and loading-state objects the owner passed in. DisposeAsync cancels the load
 * through the shared token source and waits for it before releasing that source.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Prism.Windows.AppModel;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOwnCourseGroupViewModelCollection :
        ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
    {
        /// <summary>
        /// Guards DisposeAsync so a second call returns at once and does not touch the already
        /// disposed token source.
        /// </summary>
        private bool _isDisposed;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly StringViewModel _emptyMessage;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, Task> _selectFunc;
        private readonly Func<string, Task> _showOtherCourseAction;
        private readonly string _year;
        private readonly bool _isCourseOnly;
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Kept so DisposeAsync can wait for the running load, which is started in the constructor
        /// and awaited nowhere else in this class.
        /// </summary>
        private readonly Task _loadTask;

        public ArchiveOwnCourseGroupViewModelCollection(
            IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            ProcessState loadingState, ProcessState processState, StringViewModel emptyMessage, IUserSession userSession, ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, Func<string, Task> showOtherCourseAction, string year, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _showOtherCourseAction = showOtherCourseAction;
            _year = year;
            _isCourseOnly = isCourseOnly;

            this.LoadingState = loadingState;
            this.ProcessState = processState;

            _cancellationTokenSource = new CancellationTokenSource();
            // The part of LoadItemsAsync before its first pending await, including clearing the
            // empty message, runs before the constructor returns; any later failure stays inside
            // _loadTask.
            _loadTask = this.LoadItemsAsync(_cancellationTokenSource.Token);
        }

        private ProcessState LoadingState { get; set; }

        private ProcessState ProcessState { get; set; }

        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // The processing scope is disposed when the block exits, whether the load completes,
            // fails or is cancelled.
            using (this.LoadingState.BeginProcessing())
            {
                try
                {
                    _emptyMessage.Clear();

                    // 保存済、更新後の順に取得します。
                    var localCourseGroups = await _userSession.ListArchiveOwnCoursesAsync(_year, cancellationToken);
                    this.Clear();
                    foreach (var localCourseGroup in localCourseGroups)
                    {
                        this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                            _safeCommandFactory, this.ProcessState, localCourseGroup, _currentNote, _selectFunc, !_isCourseOnly, ChangedEventSources.Empty));
                    }

                    // 教師の場合は、他のユーザーの科目移行先を開くためのアイテムを末尾に追加します。
                    if (_userSession.SignedInUser.PersonalUser.Role == Role.Teacher)
                    {
                        // Added after the course groups so it ends up last; with three stored
                        // groups, a teacher sees four items.
                        this.Add(CourseGroupViewModelFactory.CreateArchiveOtherCourseLabelGroupViewModel(
                            _resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, _year, _showOtherCourseAction));
                    }

                    // 通信中であれば待機し、更新があれば置き換えます。
                    var remoteCourseGroups = await _userSession.TryUpdateAndListArchiveOwnCoursesAsync(_year, cancellationToken);
                    // A null result leaves the stored groups shown; any non-null result, even an
                    // empty one, replaces them entirely.
                    if (remoteCourseGroups != null)
                    {
                        this.Clear();
                        foreach (var remoteCourseGroup in remoteCourseGroups)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                                _safeCommandFactory, this.ProcessState, remoteCourseGroup, _currentNote, _selectFunc, !_isCourseOnly, ChangedEventSources.Empty));
                        }

                        // 教師の場合は、他のユーザーの科目移行先を開くためのアイテムを末尾に追加します。
                        if (_userSession.SignedInUser.PersonalUser.Role == Role.Teacher)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateArchiveOtherCourseLabelGroupViewModel(
                                _resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, _year, _showOtherCourseAction));
                        }
                    }

                    // For a teacher the trailing item keeps Count at one or more, so the
                    // no-subjects text is shown only to other roles when no groups came back.
                    if (this.Count <= 0)
                    {
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex)
                {
                    // A failure other than cancellation is logged and its message is shown in
                    // place of the list, while items already added stay in the collection.
                    Log.Warn(ex);
                    _emptyMessage.Value = ex.Message;
                }
            }
        }

        public async Task DisposeAsync()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            // The token is cancelled before the load is awaited, so the load sees the cancellation
            // while it is still running.
            _cancellationTokenSource.Cancel();
            try
            {
                // A cancelled load ends with the OperationCanceledException that LoadItemsAsync
                // rethrows, which is expected here and dropped; other errors are only logged.
                await _loadTask;
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            // The source is disposed only after the load has finished, so the load never holds a
            // token from a disposed source.
            _cancellationTokenSource.Dispose();
        }
    }
}
