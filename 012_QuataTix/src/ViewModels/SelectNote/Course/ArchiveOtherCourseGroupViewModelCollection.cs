/*
 * Fills itself with course group view models for one year, loaded from the user session in two
 * passes: first whatever ListArchiveOtherCoursesAsync returns, then, when
 * TryUpdateAndListArchiveOtherCoursesAsync returns non-null, that list replaces the first. Loading
 * starts in the constructor and runs while the loading state is in processing. The outcome lands
 * in the shared empty-message string, which receives either a no-subjects text or an exception
 * message. DisposeAsync cancels the running load, waits for it to finish and then disposes the
 * token source.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOtherCourseGroupViewModelCollection : ObservableCollection<ViewModels.Common.IListItemGroupViewModel>, ViewModels.Common.IListItemGroupViewModelCollection
    {
        /// <summary>
        /// Makes a second DisposeAsync call return at once, so the token source is never cancelled
        /// or disposed twice.
        /// </summary>
        private bool _isDisposed = false;

        #region SafeProperties

        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly IResourceLoader _resourceLoader;
        private readonly StringViewModel _emptyMessage;

        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;

        private readonly Func<LocalCourseView, Task> _selectFunc;

        private readonly string _year;
        private readonly bool _isCourseOnly;

        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Kept so DisposeAsync can await the end of the load started in the constructor.
        /// </summary>
        private readonly Task _loadTask;

        #endregion

        #region private members

        private DravoNia.Foundation.ProcessState LoadingState { get; set; }
        private DravoNia.Foundation.ProcessState ProcessState { get; set; }

        #endregion

        public ArchiveOtherCourseGroupViewModelCollection(
            ISafeCommandFactory safeCommandFactory,
            IResourceLoader resourceLoader,
            DravoNia.Foundation.ProcessState loadingState,
            DravoNia.Foundation.ProcessState processState,
            StringViewModel emptyMessage,
            IUserSession userSession,
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc,
            string year,
            bool isCourseOnly)
        {
            _safeCommandFactory = safeCommandFactory;
            _resourceLoader = resourceLoader;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _year = year;
            _isCourseOnly = isCourseOnly;
            this.LoadingState = loadingState;
            this.ProcessState = processState;

            _cancellationTokenSource = new CancellationTokenSource();
            // Started without await; failures other than cancellation are logged and written to
            // the message inside LoadItemsAsync.
            _loadTask = this.LoadItemsAsync(_cancellationTokenSource.Token);
        }

        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // The loading state stays in processing across both passes and is released by the
            // using block on success, error or cancellation.
            using (this.LoadingState.BeginProcessing())
            {
                try
                {
                    // Removes any earlier text so an old error does not stay visible during the
                    // new load.
                    _emptyMessage.Clear();

                    var ownCurrent = await _userSession.ListArchiveOtherCoursesAsync(_year, cancellationToken);
                    {
                        // Clears before adding so that repeated loads do not stack duplicate
                        // groups.
                        this.Clear();
                        foreach (var group in ownCurrent)
                        {
                            // The flag passed is true when the collection is not course-only; the
                            // factory receives it as-is.
                            this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory, this.ProcessState, group, _currentNote, _selectFunc, _isCourseOnly == false, DravoNia.Foundation.ChangedEventSources.Empty));
                        }
                    }

                    // A null result keeps the first pass's groups: three groups from the first
                    // pass and null here leave three; a two-group result replaces them with two.
                    var ownNew = await _userSession.TryUpdateAndListArchiveOtherCoursesAsync(_year, cancellationToken);
                    if (ownNew != null)
                    {
                        this.Clear();
                        foreach (var group in ownNew)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory, this.ProcessState, group, _currentNote, _selectFunc, _isCourseOnly == false, DravoNia.Foundation.ChangedEventSources.Empty));
                        }
                    }

                    // Checked after both passes, so the no-subjects text appears only when the
                    // final list is empty.
                    if (this.Count <= 0)
                    {
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Rethrown so a cancellation is not shown as an error message; DisposeAsync
                    // absorbs it.
                    throw;
                }
                catch (Exception ex)
                {
                    DravoNia.Logging.Log.Warn(ex);
                    // Groups added before the error stay in the collection alongside this message.
                    _emptyMessage.Value = ex.Message;
                }
            }
        }

        #region IAsyncDisposable members

        public async Task DisposeAsync()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            // Cancelling before the await lets the load stop at its next token check instead of
            // running to completion.
            _cancellationTokenSource.Cancel();
            try
            {
                await _loadTask;
            }
            catch (OperationCanceledException)
            {
                ;
            }
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Warn(ex);
            }
            // Disposed only after the load task has ended, so the load never uses a disposed token
            // source.
            _cancellationTokenSource.Dispose();
        }

        #endregion
    }
}
