/*
 * Loads and exposes the course groups that ListArchiveOtherCoursesAsync returns for one year, as a
 * bindable list of group view models. Loading starts in the constructor and runs in two passes:
 * the session's listing is shown first, then replaced by the updated listing when
 * TryUpdateAndListArchiveOtherCoursesAsync returns one. LoadingState stays busy for the whole
 * load, and the shared empty message is cleared at the start, then set when no groups remain or a
 * failure occurs. DisposeAsync cancels the load, waits for it to end, and only then disposes the
 * token source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Models.Local.Views;
using DravoNia.Logging;
using QuataTix.Logic.ViewModels.Common;
using DravoNia.UI.Lite;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOtherCourseGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
    {
        private bool _isDisposed;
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
        /// Kept so that DisposeAsync can await the load started in the constructor before the token
        /// source it uses is disposed.
        /// </summary>
        private readonly Task _loadTask;

        public ArchiveOtherCourseGroupViewModelCollection(ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, ProcessState loadingState, ProcessState processState, StringViewModel emptyMessage, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, string year, bool isCourseOnly)
        {
            this._safeCommandFactory = safeCommandFactory;
            this._resourceLoader = resourceLoader;
            this._emptyMessage = emptyMessage;
            this._userSession = userSession;
            this._currentNote = currentNote;
            this._selectFunc = selectFunc;
            this._year = year;
            this._isCourseOnly = isCourseOnly;
            this.LoadingState = loadingState;
            this.ProcessState = processState;

            this._cancellationTokenSource = new CancellationTokenSource();
            // Started without awaiting; failures other than cancellation are caught inside the
            // load, and cancellation reaches only DisposeAsync's await.
            this._loadTask = this.LoadItemsAsync(this._cancellationTokenSource.Token);
        }

        private ProcessState LoadingState { get; set; }

        private ProcessState ProcessState { get; set; }

        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // The scope covers both passes, so LoadingState reads busy until the updated listing
            // has arrived or the load has failed.
            using (this.LoadingState.BeginProcessing())
            {
                // Cleared first so an earlier error or empty text is not shown beside freshly
                // loaded items.
                this._emptyMessage.Clear();

                try
                {
                    var localGroups = await this._userSession.ListArchiveOtherCoursesAsync(this._year, cancellationToken);
                    // Clearing after the await, not before, keeps the old items visible while the
                    // listing is fetched.
                    this.Clear();
                    foreach (var group in localGroups)
                    {
                        this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                            this._safeCommandFactory, this.ProcessState, group, this._currentNote, this._selectFunc, !this._isCourseOnly, BooleanViewModel.FalseValue, ChangedEventSources.Empty));
                    }
                    var dowloadedLocalGroups = await this._userSession.TryUpdateAndListArchiveOtherCoursesAsync(this._year, cancellationToken);
                    // Null means no updated listing, and the first-pass items then stay as the
                    // result.
                    if (dowloadedLocalGroups != null)
                    {
                        this.Clear();
                        foreach (var group in dowloadedLocalGroups)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                                this._safeCommandFactory, this.ProcessState, group, this._currentNote, this._selectFunc, !this._isCourseOnly, BooleanViewModel.FalseValue, ChangedEventSources.Empty));
                        }
                    }
                    // Checked after both passes, so the text appears only when the final list is
                    // empty.
                    if (this.Count <= 0)
                    {
                        this._emptyMessage.Value = this._resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Rethrown so that cancellation never becomes the shown message; DisposeAsync
                    // absorbs it.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    // The exception text replaces the empty message, and any items added by the
                    // first pass remain in the list.
                    this._emptyMessage.Value = ex.Message;
                }
            }
        }

        public async Task DisposeAsync()
        {
            // A repeated call returns at once, so Cancel and Dispose on the token source each run
            // only once.
            if (this._isDisposed)
                return;

            this._isDisposed = true;
            this._cancellationTokenSource.Cancel();

            try
            {
                await this._loadTask;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            // Runs only after the load task has finished, so LoadItemsAsync never holds a token
            // from a disposed source.
            this._cancellationTokenSource.Dispose();
        }
    }
}
