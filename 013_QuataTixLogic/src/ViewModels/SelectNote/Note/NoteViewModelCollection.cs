/*
 * Holds one note view model per note of one course and starts loading them as soon as it is
 * constructed. A load first fills the collection from ListCourseNotesAsync, then asks
 * TryUpdateAndListCourseNotesAsync for an updated list and rebuilds the items if one comes back.
 * RefreshAsync and DisposeAsync both wait on the same semaphore, then cancel and await whichever
 * load is pending before going on. Every item gets the same ProcessState, selecting and renaming
 * flags, open action and rename function.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Services.Sessions;

namespace QuataTix.Logic.ViewModels.SelectNote.Note
{
    using Note = QuataTix.Logic.Models.Local.Entities.LocalNote;

    /// <summary>
    /// Provides a collection view model of notes.
    /// </summary>
    public sealed class NoteViewModelCollection : ObservableCollection<INoteViewModel>, IAsyncDisposable
    {
        /// <summary>
        /// Creates a new view model collection instance.
        /// </summary>
        public NoteViewModelCollection(ISafeCommandFactory safeCommandFactory,
            ChangedEventSource changedEventSource, ProcessState loadingState, ProcessState processState,
            IUserSession userSession, Guid courseId,
            BooleanViewModel isSelecting, BooleanViewModel isRenaming,
            ICurrentNoteProxy currentNote, Action<Guid> openAction,
            Func<Note, Task<DialogResult<Note>>> renameFunc)
        {
            this._safeCommandFactory = safeCommandFactory;
            this._changedEventSource = changedEventSource;
            this._userSession = userSession;
            this._courseId = courseId;
            this._isSelecting = isSelecting;
            this._isRenaming = isRenaming;
            this._currentNote = currentNote;
            this._openAction = openAction;
            this._renameFunc = renameFunc;
            this.LoadingState = loadingState;
            this.ProcessState = processState;
            // Guards RefreshAsync and DisposeAsync, which both wait on this semaphore before
            // touching _loadTask.
            this._semaphoreContext = new SemaphoreContext(1, 1);
            this._cancellationTokenContext = new CancellationTokenContext();
            // The load is not awaited here; the task is kept so a later refresh or dispose can
            // cancel it and wait for it to end.
            this._loadTask = this.LoadItemsAsync();
        }

        #region Fields

        private bool _isDisposed;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly ChangedEventSource _changedEventSource;
        private readonly IUserSession _userSession;
        private readonly Guid _courseId;
        private readonly BooleanViewModel _isSelecting;
        private readonly BooleanViewModel _isRenaming;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Action<Guid> _openAction;
        private readonly Func<Note, Task<DialogResult<Note>>> _renameFunc;

        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly SemaphoreContext _semaphoreContext;

        /// <summary>
        /// The most recent load or refresh task; CancelLoadItemsAsync sets it to null when it takes
        /// it.
        /// </summary>
        private Task _loadTask;
        /// <summary>
        /// Once true, RefreshAsync starts RefreshItemsAsync instead of LoadItemsAsync.
        /// </summary>
        private bool _cacheLoaded;
        
        #endregion

        /// <summary>
        /// Gets the processing state of the loading.
        /// </summary>
        public ProcessState LoadingState { get; private set; }

        /// <summary>
        /// Gets the processing state of the process.
        /// </summary>
        public ProcessState ProcessState { get; private set; }

        #region Private Methods

        /// <summary>
        /// Load the items.
        /// </summary>
        private async Task LoadItemsAsync()
        {
            // The loading state stays in processing across both awaits, so it covers the first
            // list and the update attempt.
            using (this.LoadingState.BeginProcessing())
            using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
            {
                var localCourseNotesView = await this._userSession.ListCourseNotesAsync(
                    this._courseId, tokenProvider.Token);

                // Clearing first makes each load replace the items instead of appending; each item
                // is marked current by checking its LocalId against the current note.
                this.Clear();
                foreach (var item in localCourseNotesView.Notes)
                    this.Add(new NoteViewModel(this._safeCommandFactory, this._changedEventSource,
                        this.ProcessState, item,
                        this._isSelecting, this._isRenaming,
                        this._currentNote.IsCurrentNote(item.LocalId),
                        this._openAction, this._renameFunc));
                // Set as soon as the first list is shown, so if the update below is cancelled or
                // throws, a later refresh still takes the update-first path.
                this._cacheLoaded = true;

                var updatedLocalCourseNotesView = await this._userSession.TryUpdateAndListCourseNotesAsync(
                    this._courseId, tokenProvider.Token);
                // A null result means no updated list, and the items from the first list stay as
                // they are.
                if (updatedLocalCourseNotesView == null) return;
                
                this.Clear();
                foreach (var item in updatedLocalCourseNotesView.Notes)
                    this.Add(new NoteViewModel(this._safeCommandFactory, this._changedEventSource,
                        this.ProcessState, item,
                        this._isSelecting, this._isRenaming,
                        this._currentNote.IsCurrentNote(item.LocalId),
                        this._openAction, this._renameFunc));
            }
        }

        /// <summary>
        /// Refresh the items.
        /// </summary>
        private async Task RefreshItemsAsync()
        {
            using (this.LoadingState.BeginProcessing())
            using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
            {
                var updatedLocalCourseNotesView = await this._userSession.TryUpdateAndListCourseNotesAsync(
                    this._courseId, tokenProvider.Token);
                // Unlike LoadItemsAsync, a null update falls back to ListCourseNotesAsync, so a
                // refresh always rebuilds the collection.
                if (updatedLocalCourseNotesView == null)
                    updatedLocalCourseNotesView = await this._userSession.ListCourseNotesAsync(
                        this._courseId, tokenProvider.Token);

                this.Clear();
                foreach (var item in updatedLocalCourseNotesView.Notes)
                    this.Add(new NoteViewModel(this._safeCommandFactory, this._changedEventSource,
                    this.ProcessState, item,
                    this._isSelecting, this._isRenaming,
                    this._currentNote.IsCurrentNote(item.LocalId),
                    this._openAction, this._renameFunc));
            }
        }

        /// <summary>
        /// Cancel the loading.
        /// </summary>
        private async Task CancelLoadItemsAsync()
        {
            // The field is cleared before any await, so a second call finds null and returns at
            // once.
            var loadTask = this._loadTask;
            this._loadTask = null;
            if (loadTask == null) return;

            // Cancelling before awaiting lets the pending session calls see their token cancelled
            // instead of running to completion.
            this._cancellationTokenContext.Cancel();
            try
            {
                // Cancellation is expected and swallowed; any other exception is only logged, so
                // the caller still goes on to start a new load or finish disposing.
                await loadTask;
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Refreshes the view model.
        /// </summary>
        /// <returns>The task object.</returns>
        public async Task RefreshAsync()
        {
            // Quick check without waiting; it is repeated inside the lock because DisposeAsync may
            // have run while this call waited.
            if (this._isDisposed) return;

            using (var semaphoreToken = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore))
            {
                if (this._isDisposed) return;

                // Cancelling and awaiting inside the lock means two loads never clear and refill
                // the collection at the same time.
                await this.CancelLoadItemsAsync();

                // Example: if the constructor's load was cancelled before its first list arrived,
                // _cacheLoaded is still false and LoadItemsAsync runs again.
                if (this._cacheLoaded)
                    this._loadTask = this.RefreshItemsAsync();
                else
                    this._loadTask = this.LoadItemsAsync();
            }
        }

        #endregion

        #region IAsyncDisposable members

        /// <summary>
        /// Performs tasks associated with freeing, releasing, and resetting unmanaged resources asynchronously.
        /// </summary>
        /// <returns>The task object.</returns>
        public async Task DisposeAsync()
        {
            if (this._isDisposed) return;

            using (var semaphoreToken = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore))
            {
                if (this._isDisposed) return;
                // The flag is set inside the lock, so a RefreshAsync waiting behind this call
                // returns at its second check; the items already in the collection are left as
                // they are.
                this._isDisposed = true;

                await this.CancelLoadItemsAsync();
            }
        }

        #endregion
    }
}
