/*
 * Keeps an observable list of note view models for one course and starts filling it in the
 * background as soon as it is built. The first load shows the session's cached notes, then
 * replaces them with an updated list when the update returns one. A refresh asks for the updated
 * list first and falls back to the cache. Only one load runs at a time: each new load, and
 * Dispose, cancels and awaits the previous one through the shared token source and task fields.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Web;
using QuataTix.Logic.Models.Web.DataSources;
using QuataTix.Logic.Services.Sessions;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.ViewModels.SelectNote.Note
{
	public sealed class NoteCollection : ObservableCollection<INoteViewModel>, IDisposable
	{
		readonly ISafeCommandFactory _safeCommandFactory;
		readonly ChangedEventSource _changedEventSource;
		readonly IUserSession _userSession;
		readonly Guid _courseId;
		readonly BooleanViewModel _isSelecting;
		readonly BooleanViewModel _isRenaming;
		readonly ICurrentNoteProxy _currentNote;
		readonly Action<Guid> _openAction;
		readonly Func<LocalNote, Task<DialogResult<LocalNote>>> _renameFunc;
		CancellationTokenSource _cancellationTokenSource;
		Task _loadTask;
		/// <summary>
		/// Set once the cached list has been shown, so RefreshAsync can use the update-first path
		/// instead of repeating the cache-first load.
		/// </summary>
		bool _cacheLoaded;

		public NoteCollection(
			ISafeCommandFactory safeCommandFactory,
			ChangedEventSource changedEventSource,
			ProcessState loadingState,
			ProcessState processState,
			IUserSession userSession,
			Guid courseId,
			BooleanViewModel isSelecting,
			BooleanViewModel isRenaming,
			ICurrentNoteProxy currentNote,
			Action<Guid> openAction,
			Func<LocalNote, Task<DialogResult<LocalNote>>> renameFunc)
		{
			_safeCommandFactory = safeCommandFactory;
			_changedEventSource = changedEventSource;
			LoadingState = loadingState;
			ProcessState = processState;
			_userSession = userSession;
			_courseId = courseId;
			_isSelecting = isSelecting;
			_isRenaming = isRenaming;
			_currentNote = currentNote;
			_openAction = openAction;
			_renameFunc = renameFunc;
			_cancellationTokenSource = new CancellationTokenSource();
			// The load is not awaited here; the stored task is what CancelLoadItemsAsync later
			// cancels and awaits.
			_loadTask = LoadItemsAsync(_cancellationTokenSource.Token);
			return;
		}

		public ProcessState LoadingState { get; private set; }
		public ProcessState ProcessState { get; private set; }
		async Task LoadItemsAsync(CancellationToken cancellationToken)
		{
			using (LoadingState.BeginProcessing())
			{
				try
				{
					LocalCourseNotesView cachedNotesView = await _userSession.ListCourseNotesAsync(_courseId, cancellationToken);
					// Clearing before adding keeps a repeated load from duplicating items; each
					// view model is told at creation whether its note is the current one.
					Clear();
					foreach (var note in cachedNotesView.Notes)
						Add(new NoteViewModel(_safeCommandFactory, _changedEventSource, ProcessState, note, _isSelecting, _isRenaming, _currentNote.IsCurrentNote(note.LocalId), _openAction, _renameFunc));
					_cacheLoaded = true;

					// A null result leaves the cached items in place, so the list is never emptied
					// when the update gives nothing back.
					LocalCourseNotesView notesView = await _userSession.TryUpdateAndListCourseNotesAsync(_courseId, cancellationToken);
					if (notesView != null)
					{
						Clear();
						foreach (var note in notesView.Notes)
							Add(new NoteViewModel(_safeCommandFactory, _changedEventSource, ProcessState, note, _isSelecting, _isRenaming, _currentNote.IsCurrentNote(note.LocalId), _openAction, _renameFunc));
					}
				}
				catch (OperationCanceledException)
				{
					// Cancellation is rethrown so the canceller's await sees it; any other error
					// is logged and swallowed, and items added before it stay in the list.
					throw;
				}
				catch (Exception ex)
				{
					Log.Warn(ex);
					return;
				}
			}
			return;
		}
		async Task RefreshItemsAsync(CancellationToken cancellationToken)
		{
			using (LoadingState.BeginProcessing())
			{
				try
				{
					LocalCourseNotesView notesView = await _userSession.TryUpdateAndListCourseNotesAsync(_courseId, cancellationToken);
					// When the update yields nothing, the cached notes are shown instead, so a
					// refresh always rebuilds the list from one of the two sources.
					if (notesView == null)
						notesView = await _userSession.ListCourseNotesAsync(_courseId, cancellationToken);
					Clear();
					foreach (var note in notesView.Notes)
						Add(new NoteViewModel(_safeCommandFactory, _changedEventSource, ProcessState, note, _isSelecting, _isRenaming, _currentNote.IsCurrentNote(note.LocalId), _openAction, _renameFunc));
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception ex)
				{
					Log.Warn(ex);
					return;
				}
			}
			return;
		}
		public async Task RefreshAsync()
		{
			// The old load must finish before a new token source and task take its place, or two
			// loads could clear and fill the same collection at once.
			await CancelLoadItemsAsync();
			_cancellationTokenSource = new CancellationTokenSource();
			if (_cacheLoaded)
				_loadTask = RefreshItemsAsync(_cancellationTokenSource.Token);
			else
				_loadTask = LoadItemsAsync(_cancellationTokenSource.Token);
			return;
		}
		async Task CancelLoadItemsAsync()
		{
			if (_cancellationTokenSource == null)
				return;
			CancellationTokenSource cancellationTokenSource = _cancellationTokenSource;
			// The field is nulled before awaiting, so a second call arriving during the await
			// returns at once instead of cancelling the same source again.
			_cancellationTokenSource = null;
			cancellationTokenSource.Cancel();
			try
			{
				if (_loadTask != null)
					await _loadTask;
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
			}
			// The source is disposed only after its task has ended, so the running load never sees
			// a disposed token.
			cancellationTokenSource.Dispose();
			_loadTask = null;
			return;
		}
		/// <summary>
		/// Being async void, Dispose returns at the first await; the cancelled load may still be
		/// ending when the caller moves on.
		/// </summary>
		public async void Dispose()
		{
			await CancelLoadItemsAsync();
		}
	}
}
