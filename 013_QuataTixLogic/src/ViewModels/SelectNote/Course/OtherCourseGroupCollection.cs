/*
 * Fills itself asynchronously with course groups for the session's other courses, starting the
 * load from the constructor. Each listed item becomes a CourseGroupViewModel that shares the same
 * command factory, process state, current-note proxy and select callback. The load holds
 * LoadingState throughout and, on success, failure or cancellation, sets the shared empty flag
 * from the final count. Dispose cancels the load through the owned token source, waits for it,
 * then disposes the source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OtherCourseGroupCollection : ObservableCollection<ICourseGroupViewModel>, ICourseGroupCollection, IDisposable
	{
		private readonly ISafeCommandFactory _safeCommandFactory;
		private readonly BooleanViewModel _isEmpty;
		private readonly IUserSession _userSession;
		private readonly ICurrentNoteProxy _currentNote;
		private readonly Func<LocalCourseView, Task> _selectFunc;
		private readonly bool _isCourseOnly;
		/// <summary>
		/// Dispose sets this to null, so a second Dispose call returns at once.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;
		private readonly Task _loadTask;

		public OtherCourseGroupCollection(ISafeCommandFactory safeCommandFactory, ProcessState loadingState, ProcessState processState, BooleanViewModel isEmpty, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, bool isCourseOnly)
		{
			_safeCommandFactory = safeCommandFactory;
			_isEmpty = isEmpty;
			_userSession = userSession;
			_currentNote = currentNote;
			_selectFunc = selectFunc;
			_isCourseOnly = isCourseOnly;

			LoadingState = loadingState;
			ProcessState = processState;
			// All fields and both states must be assigned before the next line, because the load
			// starts there and reads them.
			_cancellationTokenSource = new CancellationTokenSource();

			_loadTask = LoadItemsAsync(_cancellationTokenSource.Token);
		}

		private ProcessState LoadingState { get; set; }
		private ProcessState ProcessState { get; set; }

		private async Task LoadItemsAsync(CancellationToken cancellationToken)
		{
            // The scope encloses try, catch and finally, so the loading state is held until the
            // empty flag has been written.
            using (this.LoadingState.BeginProcessing())
            {
                try
                {
                    var items = await _userSession.ListOtherCoursesAsync(cancellationToken);

                    // A null list falls back to an update-and-list call; if that also returns
                    // null, the existing items stay as they are.
                    if (items == null)
                    {
                        items = await _userSession.TryUpdateAndListOtherCoursesAsync(cancellationToken);
                    }

                    if (items != null)
                    {
                        this.Clear();
                        foreach (var item in items)
                        {
                            // hasNext is the inverse of isCourseOnly, so with isCourseOnly true
                            // every group is built with hasNext false.
                            var courseGroupViewModel = new CourseGroupViewModel(safeCommandFactory: _safeCommandFactory,
                                                                                processState: this.ProcessState,
                                                                                item: item,
                                                                                currentNote: _currentNote,
                                                                                selectFunc: _selectFunc,
                                                                                hasNext: !_isCourseOnly);
                            this.Add(courseGroupViewModel);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation propagates to the await in Dispose, while any other exception
                    // is only logged and leaves whatever groups were already added.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
                finally
                {
                    // Runs on every path: for example, a failed first listing leaves Count at 0
                    // and sets the flag to true.
                    _isEmpty.Value = (this.Count <= 0);
                }
            }
		}

		public async void Dispose()
		{
			if(_cancellationTokenSource == null)
			{
				return;
			}

			var cancellationTokenSource = _cancellationTokenSource;
			_cancellationTokenSource = null;
			cancellationTokenSource.Cancel();

			try
			{
				await _loadTask;
			}
			catch (OperationCanceledException) { }
			catch (Exception ex)
			{
				Log.Warn(ex);
			}
			cancellationTokenSource.Dispose();
		}
	}
}
