/*
 * Holds the note view models for one course, kept in step with the user session's note list. The
 * constructor starts a load at once. The load first shows the cached notes and then replaces them
 * with an updated list when one is returned. RefreshAsync and DisposeAsync share a single-slot
 * semaphore, so they run one at a time. Each of them cancels and awaits the running load before it
 * either starts another or marks the collection disposed. _loadTask, _cacheLoaded and _isDisposed
 * are shared state, and they change only inside that lock, except in the constructor and the load
 * methods.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Sessions;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote.Note
{
    public sealed class NoteViewModelCollection : ObservableCollection<INoteViewModel>, IAsyncDisposable
    {
        /// <summary>
        /// Checked both before and after taking the lock. This means a RefreshAsync queued behind
        /// DisposeAsync returns without starting a new load.
        /// </summary>
        private bool _isDisposed = false;

        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly ChangedEventSource _changedEventSource;
        private readonly IUserSession _userSession;
        private readonly Guid _courseId;
        private readonly BooleanViewModel _isRenaming;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Action<Guid> _openAction;
        private readonly Func<LocalNote, Task<DialogResult<LocalNote>>> _renameFunc;
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly SemaphoreContext _semaphoreContext;

        /// <summary>
        /// Holds the load or refresh that is currently running, or null. CancelLoadItemsAsync swaps
        /// it to null before awaiting, so a second cancel returns at once.
        /// </summary>
        private Task _loadTask;
        /// <summary>
        /// Becomes true once the cached list has been shown. After that, RefreshAsync skips the
        /// cache-first pass and goes straight to RefreshItemsAsync.
        /// </summary>
        private bool _cacheLoaded = false;


        public NoteViewModelCollection(
            ISafeCommandFactory safeCommandFactory,
            ChangedEventSource changedEventSource,
            ProcessState loadingState,
            ProcessState processState,
            IUserSession userSession,
            Guid courseId,
            BooleanViewModel isRenaming,
            ICurrentNoteProxy currentNote,
            Action<Guid> openAction,
            Func<LocalNote, Task<DialogResult<LocalNote>>> renameFunc)
        {
            this._safeCommandFactory = safeCommandFactory;
            this._changedEventSource = changedEventSource;
            this._userSession = userSession;
            this._courseId = courseId;
            this._isRenaming = isRenaming;
            this._currentNote = currentNote;
            this._openAction = openAction;
            this._renameFunc = renameFunc;
            this.LoadingState = loadingState;
            this.ProcessState = processState;
            this._cancellationTokenContext = new CancellationTokenContext();
            this._semaphoreContext = new SemaphoreContext(1, 1);
            // The task is stored and not awaited. Its exceptions appear only when
            // CancelLoadItemsAsync awaits it, where they are logged.
            this._loadTask = LoadItemsAsync();
        }

        public ProcessState LoadingState { get; }

        public ProcessState ProcessState { get; }

        private async Task LoadItemsAsync()
        {
            using (this.LoadingState.BeginProcessing())
            using (var cancellation = _cancellationTokenContext.GetTokenProvider())
            {
                // The first pass reads the cached course notes and fills the collection from them
                // before any update is attempted.
                var cacheCourseView = await _userSession.ListCourseNotesAsync(_courseId, cancellation.Token);
                this.Clear();
                foreach (var note in cacheCourseView.Notes)
                {
                    var loadedViewModel = new NoteViewModel(this._safeCommandFactory, this._changedEventSource, this.ProcessState, note, this._isRenaming, this._currentNote.IsCurrentNote(note.LocalId), this._openAction, this._renameFunc);
                    this.Add(loadedViewModel);
                }
                // This is set before the update call. So if the update is cancelled or fails, the
                // next refresh uses RefreshItemsAsync rather than repeating the cache pass.
                this._cacheLoaded = true;

                var courseView = await _userSession.TryUpdateAndListCourseNotesAsync(_courseId, cancellation.Token);
                // A null result leaves the cached items in place. Otherwise the collection is
                // rebuilt from the updated list.
                if (courseView != null)
                {
                    this.Clear();
                    foreach (var note in courseView.Notes)
                    {
                        var loadedViewModel = new NoteViewModel(this._safeCommandFactory, this._changedEventSource, this.ProcessState, note, this._isRenaming, this._currentNote.IsCurrentNote(note.LocalId), this._openAction, this._renameFunc);
                        this.Add(loadedViewModel);
                    }
                }
            }
        }

        private async Task RefreshItemsAsync()
        {
            using (this.LoadingState.BeginProcessing())
            using (var cancellation = _cancellationTokenContext.GetTokenProvider())
            {
                // When the update returns null, the cached list is used instead, so the collection
                // is always cleared and rebuilt.
                var courseView = await _userSession.TryUpdateAndListCourseNotesAsync(_courseId, cancellation.Token) ?? await _userSession.ListCourseNotesAsync(_courseId, cancellation.Token);
                this.Clear();
                foreach (var note in courseView.Notes)
                {
                    var loadedViewModel = new NoteViewModel(this._safeCommandFactory, this._changedEventSource, this.ProcessState, note, this._isRenaming, this._currentNote.IsCurrentNote(note.LocalId), this._openAction, this._renameFunc);
                    this.Add(loadedViewModel);
                }
            }
        }

        private async Task CancelLoadItemsAsync()
        {
            var loadTask = _loadTask;
            // Taking the task and clearing the field first means the same task is cancelled and
            // awaited only once.
            _loadTask = null;
            if (loadTask == null)
            {
                return;
            }
            // Cancellation is requested for the token the running load was given.
            // OperationCanceledException is expected and ignored, and other failures are only
            // logged, so a failed load never stops a refresh or a dispose.
            _cancellationTokenContext.Cancel();
            try
            {
                await loadTask;
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public async Task RefreshAsync()
        {
            if (this._isDisposed)
            {
                return;
            }

            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (this._isDisposed)
                {
                    return;
                }

                // The previous load is finished before a new one starts, so two loads never clear
                // and fill the collection at the same time.
                await this.CancelLoadItemsAsync();

                if (this._cacheLoaded)
                {
                    // The new load is stored, not awaited. RefreshAsync returns as soon as it has
                    // started, and LoadingState shows its progress.
                    _loadTask = this.RefreshItemsAsync();
                }
                else
                {
                    _loadTask = this.LoadItemsAsync();
                }
            }
        }


        public async Task DisposeAsync()
        {
            if (this._isDisposed)
            {
                return;
            }

            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (this._isDisposed)
                {
                    return;
                }
                // The flag is set before the load is cancelled. Any RefreshAsync waiting on the
                // semaphore sees it and returns.
                this._isDisposed = true;

                await this.CancelLoadItemsAsync();
            }
        }

    }
}
