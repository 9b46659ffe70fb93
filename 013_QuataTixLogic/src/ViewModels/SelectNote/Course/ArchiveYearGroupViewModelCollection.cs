/*
 * Loads the archive years for the signed-in session into at most one group, and starts as soon as
 * it is constructed. ListArchiveYearsAsync fills it first. TryUpdateAndListArchiveYearsAsync then
 * replaces the contents when it returns a non-null list. All years go into a single group built by
 * the factory, with the show-archive-course callback attached. DisposeAsync cancels the load
 * started in the constructor, waits for it, and then disposes the token source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.UI;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveYearGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
    {
        private bool _isDisposed = false;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly StringViewModel _emptyMessage;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<string, Task> _showArchiveCourseAction;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Task _loadTask;

        public ArchiveYearGroupViewModelCollection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState loadingState,
            ProcessState processState,
            StringViewModel emptyMessage,
            IUserSession userSession,
            ICurrentNoteProxy currentNote,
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
            // The load starts here; it clears the shared empty message and enters the loading
            // state before the constructor returns.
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

                    var years = await _userSession.ListArchiveYearsAsync(cancellationToken);
                    this.Clear();
                    // An empty year list adds no group and leaves Count at 0, so the no-subjects
                    // message is shown unless the update pass finds years.
                    if (years.Count > 0)
                    {
                        this.Add(CourseGroupViewModelFactory.CreateArchiveYearGroupViewModel(_resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, years, _showArchiveCourseAction));
                    }

                    var newYears = await _userSession.TryUpdateAndListArchiveYearsAsync(cancellationToken);
                    // Null means there is no updated list, so the first result stays; an empty
                    // non-null list clears it. Example: the first pass finds two years and the
                    // update returns an empty list, so the group is removed and Code_NoSubjects is
                    // shown.
                    if (newYears != null)
                    {
                        this.Clear();
                        if (newYears.Count > 0)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateArchiveYearGroupViewModel(_resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, newYears, _showArchiveCourseAction));
                        }
                    }

                    if (this.Count <= 0)
                    {
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation reaches the stored task instead of being reported as an error
                    // message.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    // Other failures are logged and their message is shown as the empty-state
                    // text, which also keeps them out of the stored task.
                    _emptyMessage.Value = ex.Message;
                }
            }
        }

        public async Task DisposeAsync()
        {
            // Guards against cancelling or disposing the token source a second time.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            _cancellationTokenSource.Cancel();
            try
            {
                // Awaited before the token source is disposed, so the load has stopped using its
                // token first; the expected cancellation is swallowed and anything else is only
                // logged.
                await _loadTask;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            _cancellationTokenSource.Dispose();
        }
    }
}
