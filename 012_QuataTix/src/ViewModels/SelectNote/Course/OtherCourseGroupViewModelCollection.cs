/*
 * Loads the list of other courses for the note-selection screen and holds one course group view
 * model per course. The constructor starts LoadItemsAsync at once and keeps its task. The load
 * fills the collection from ListOtherCoursesAsync, then replaces those items if
 * TryUpdateAndListOtherCoursesAsync returns a non-null list. While it runs it holds LoadingState,
 * and it writes either a no-subjects text or an error message into the shared emptyMessage.
 * DisposeAsync cancels the shared token and awaits the stored task before it disposes the token
 * source.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection, IAsyncDisposable
    {
        /// <summary>
        /// Guards DisposeAsync so that cancel, await and dispose of the token source run only on
        /// the first call.
        /// </summary>
        private bool _isDisposed;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly StringViewModel _emptyMessage;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, Task> _selectFunc;
        private readonly bool _isCourseOnly;
        /// <summary>
        /// One source serves both sides: its token goes to the load, and DisposeAsync cancels it.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// The running load, kept so that DisposeAsync can wait for it to stop before it releases
        /// the token source.
        /// </summary>
        private readonly Task _loadTask;

        public OtherCourseGroupViewModelCollection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState loadingState, 
            ProcessState processState,
            StringViewModel emptyMessage,
            IUserSession userSession, 
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, 
            bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _isCourseOnly = isCourseOnly;
            this.LoadingState = loadingState;
            this.ProcessState = processState;
            _cancellationTokenSource = new CancellationTokenSource();
            // An async method runs synchronously up to its first incomplete await, so
            // BeginProcessing and the message clear happen inside this constructor, and every
            // field the load reads has to be assigned above this line.
            _loadTask = this.LoadItemsAsync(_cancellationTokenSource.Token);
        }

        private ProcessState LoadingState { get; set; }

        private ProcessState ProcessState { get; set; }

        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // The block spans the whole load, so the processing scope is disposed on success, on a
            // logged error and on cancellation alike.
            using (this.LoadingState.BeginProcessing())
            {
                try
                {
                    _emptyMessage.Clear();

                    // Items from this first list are shown at once, before the second call
                    // completes.
                    var cache = await _userSession.ListOtherCoursesAsync(cancellationToken);
                    this.Clear();
                    foreach (var view in cache)
                    {
                        this.Add(
                            CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                                _safeCommandFactory,
                                this.ProcessState,
                                view,
                                _currentNote,
                                _selectFunc,
                                hasNext: !_isCourseOnly,
                                changedEventSource: ChangedEventSources.Empty));
                    }

                    // A null result leaves the first items in place; any non-null result replaces
                    // them.
                    var sessionView = await _userSession.TryUpdateAndListOtherCoursesAsync(cancellationToken);
                    if (sessionView != null)
                    {
                        // Even an empty non-null list clears the collection, which then leads to
                        // the no-subjects message below.
                        this.Clear();
                        foreach (var view in sessionView)
                        {
                            this.Add(
                                CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                                    _safeCommandFactory,
                                    this.ProcessState,
                                    view,
                                    _currentNote,
                                    _selectFunc,
                                    hasNext: !_isCourseOnly,
                                    changedEventSource: ChangedEventSources.Empty));
                        }
                    }

                    // This is checked only after both steps. For example, three items from the
                    // first call followed by an empty second list gives Count 0, so the message is
                    // set.
                    if (this.Count <= 0)
                    {
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so that _loadTask ends as cancelled, which
                    // DisposeAsync catches and ignores.
                    throw;
                }
                catch (Exception exception)
                {
                    Log.Warn(exception);
                    // Items added before the failure stay in the collection, and the exception
                    // text is shown as the message.
                    _emptyMessage.Value = exception.Message;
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
                // Waiting here ensures the load no longer uses the token before the source is
                // disposed.
                await _loadTask;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
            _cancellationTokenSource.Dispose();
        }
    }
}
