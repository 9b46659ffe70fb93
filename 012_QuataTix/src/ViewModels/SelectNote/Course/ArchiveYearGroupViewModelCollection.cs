/*
 * Builds the list of archive years for the signed-in user as at most one group item that holds all
 * the years. The constructor starts LoadItemsAsync right away. The load shows the stored years
 * first, then swaps in the updated ones if the update returns a list, writing progress and the
 * empty message into the objects passed in by its owner. DisposeAsync cancels the load and waits
 * for it before disposing the token source.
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
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class ArchiveYearGroupViewModelCollection :
        ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
    {
        /// <summary>
        /// Makes DisposeAsync run its cancel-and-wait only once.
        /// </summary>
        private bool _isDisposed;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly StringViewModel _emptyMessage;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<string, Task> _showArchiveCourseAction;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Task _loadTask;

        public ArchiveYearGroupViewModelCollection(
            IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            ProcessState loadingState, ProcessState processState, StringViewModel emptyMessage, IUserSession userSession, ICurrentNoteProxy currentNote,
            Func<string, Task> showArchiveCourseAction)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _showArchiveCourseAction = showArchiveCourseAction;

            this.LoadingState = loadingState;
            this.ProcessState = processState;

            _cancellationTokenSource = new CancellationTokenSource();
            // Everything up to the first awaited call that has not completed runs inside the
            // constructor; later failures are held in _loadTask.
            _loadTask = this.LoadItemsAsync(_cancellationTokenSource.Token);
        }

        private ProcessState LoadingState { get; set; }

        private ProcessState ProcessState { get; set; }

        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            using (this.LoadingState.BeginProcessing())
            {
                try
                {
                    _emptyMessage.Clear();

                    // 保存済、更新後の順に取得します。
                    var localYears = await _userSession.ListArchiveYearsAsync(cancellationToken);
                    this.Clear();
                    // The whole year list goes into a single group, and an empty list adds
                    // nothing, so the collection holds zero or one item.
                    if (localYears.Count > 0)
                    {
                        this.Add(CourseGroupViewModelFactory.CreateArchiveYearGroupViewModel(
                            _resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, localYears, _showArchiveCourseAction));
                    }

                    // 通信中であれば待機し、更新があれば置き換えます。
                    var remoteYears = await _userSession.TryUpdateAndListArchiveYearsAsync(cancellationToken);
                    // Null keeps the stored years, but an empty non-null list clears them: two
                    // stored years followed by an empty update leaves Count at 0 and shows the
                    // no-subjects text.
                    if (remoteYears != null)
                    {
                        this.Clear();
                        if (remoteYears.Count > 0)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateArchiveYearGroupViewModel(
                                _resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, remoteYears, _showArchiveCourseAction));
                        }
                    }

                    if (this.Count <= 0)
                    {
                        // The same resource key as the course list is used for the empty text.
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex)
                {
                    // A failure other than cancellation is logged and its message replaces the
                    // empty text; cancellation is rethrown so DisposeAsync can tell it apart.
                    Log.Warn(ex);
                    _emptyMessage.Value = ex.Message;
                }
            }
        }

        public async Task DisposeAsync()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            _cancellationTokenSource.Cancel();
            try
            {
                // Waiting here keeps the token source alive until the load has stopped; the
                // rethrown cancellation is expected and dropped.
                await _loadTask;
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            _cancellationTokenSource.Dispose();
        }
    }
}
