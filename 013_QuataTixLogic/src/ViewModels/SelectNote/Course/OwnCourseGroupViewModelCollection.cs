/*
 * Builds and keeps the list of course groups offered when picking a note's course: one group per
 * own course, then an optional add/join group, an "other courses" group and a free-course group.
 * Every load goes through a SerialExecutor, and each new load first cancels the pending one. The
 * core routine marks LoadingState busy, clears the empty message, fetches courses from the user
 * session and rebuilds the list through ShowCourses. It sets the empty message when the list ends
 * empty or the fetch fails. DisposeAsync cancels pending work and waits for it to finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OwnCourseGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection, IReadOnlyList<IListItemGroupViewModel>, IAsyncDisposable
    {
        /// <summary>
        /// Guards DisposeAsync so its cancel-and-flush runs only once.
        /// </summary>
        private bool _isDisposed;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly StringViewModel _emptyMessage;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, Task> _selectFunc;
        private readonly Func<Task> _showOtherCourseFunc;
        private readonly Func<Task> _showArchiveCourseFunc;
        /// <summary>
        /// The add and join callbacks report success, but only a successful join reloads the list.
        /// </summary>
        private readonly Func<Task<bool>> _addCourseFunc;
        private readonly Func<Task<bool>> _joinUserGroupFunc;
        /// <summary>
        /// When true, the add/join group is left out, and the course and free groups get false for
        /// their flag, which is passed as !_isCourseOnly.
        /// </summary>
        private readonly bool _isCourseOnly;
        private readonly IBooleanViewModel _isSelecting;
        private readonly ChangedEventSource _changedEventSource;
        /// <summary>
        /// Runs the load routines one after another and passes each one a cancellation token, which
        /// CancelAll triggers.
        /// </summary>
        private readonly SerialExecutor _serialExecutor;

        public OwnCourseGroupViewModelCollection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState loadingState,
            ProcessState processState,
            StringViewModel emptyMessage,
            IUserSession userSession,
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc,
            Func<Task> showOtherCourseFunc,
            Func<Task> showArchiveCourseFunc,
            Func<Task<bool>> addCourseFunc,
            Func<Task<bool>> joinUserGroupFunc,
            bool isCourseOnly,
            IBooleanViewModel isSelecting,
            ChangedEventSource changedEventSource)
        {
            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._emptyMessage = emptyMessage;
            this._userSession = userSession;
            this._currentNote = currentNote;
            this._selectFunc = selectFunc;
            this._showOtherCourseFunc = showOtherCourseFunc;
            this._showArchiveCourseFunc = showArchiveCourseFunc;
            this._addCourseFunc = addCourseFunc;
            this._joinUserGroupFunc = joinUserGroupFunc;
            this._isCourseOnly = isCourseOnly;
            this._isSelecting = isSelecting;
            this._changedEventSource = changedEventSource;

            this.LoadingState = loadingState;
            this.ProcessState = processState;

            this._serialExecutor = new SerialExecutor();

            // Loading starts here. LoadItems is async void, so the constructor returns before
            // loading completes, and every field must be assigned before this call.
            this.LoadItems();
        }

        private async Task AddCourseAsync()
        {
            // The result is not used, and no reload follows adding a course.
            var isSucceeded = await this._addCourseFunc();
        }

        private async Task JoinUserGroupAsync()
        {
            var isSucceeded = await this._joinUserGroupFunc();
            if (isSucceeded) {
                this.ReloadItems();
            }
        }

        private ProcessState LoadingState
        {
            get;
            set;
        }

        private ProcessState ProcessState
        {
            get;
            set;
        }

        /// <summary>
        /// Being async void, no exception can reach the caller, so all are handled here.
        /// OperationCanceledException is expected when a newer load cancels this one.
        /// </summary>
        public async void ReloadItems()
        {
            // Cancelling first lets the most recent load win over an older one still running.
            this._serialExecutor.CancelAll();
            try {
                await this._serialExecutor.RunAsync(this.ReloadItemsCoreAsync);
            } catch (OperationCanceledException) {
                ;
            } catch (Exception exception) {
                Log.Warn(exception);
            }
        }

        private async void LoadItems()
        {
            this._serialExecutor.CancelAll();
            try {
                await this._serialExecutor.RunAsync(this.LoadItemsCoreAsync);
            } catch (OperationCanceledException) {
                ;
            } catch (Exception exception) {
                Log.Warn(exception);
            }
        }

        /// <summary>
        /// Any exception while reading the signed-in user's capabilities is logged and treated as
        /// "not supported".
        /// </summary>
        private bool IsCourseAddingSupported
        {
            get
            {
                try {
                    var capabilities = this._userSession.SignedInUser.GetCapabilities();
                    return capabilities.IsCourseAddingSupported;
                } catch (Exception exception) {
                    Log.Warn(exception);
                    return false;
                }
            }
        }

        /// <summary>
        /// Appends without clearing, so callers clear first. Order is course groups, extension
        /// group, other group, free group. For example, three courses with _isCourseOnly false and
        /// adding supported give six items; with _isCourseOnly true, five.
        /// </summary>
        private void ShowCourses(IEnumerable<LocalCourseGroupView> courses)
        {
            foreach (var course in courses)
            {
                base.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(
                    this._safeCommandFactory,
                    this.ProcessState,
                    course,
                    this._currentNote,
                    this._selectFunc,
                    !this._isCourseOnly,
                    this._isSelecting,
                    this._changedEventSource));
            }

            // The && short-circuits, so capabilities are not queried in course-only mode.
            if (!this._isCourseOnly && this.IsCourseAddingSupported) {
                base.Add(CourseGroupViewModelFactory.CreateCouserExtensionGroupViewModel(
                    this._resourceLoader,
                    this._safeCommandFactory,
                    this.ProcessState,
                    this.AddCourseAsync,
                    this.JoinUserGroupAsync,
                    this._userSession.SignedInUser.PersonalUser.Role,
                    this._isSelecting));
            }

            base.Add(CourseGroupViewModelFactory.CreateOtherCourseGroupViewModel(
                this._resourceLoader,
                this._safeCommandFactory,
                this.ProcessState,
                this._currentNote,
                this._showOtherCourseFunc,
                this._showArchiveCourseFunc,
                this._userSession.SignedInUser.PersonalUser.Role,
                this._isSelecting));

            base.Add(CourseGroupViewModelFactory.CreateFreeCourseGroupViewModel(
                this._resourceLoader,
                this._safeCommandFactory,
                this.ProcessState,
                this._currentNote,
                this._selectFunc,
                !this._isCourseOnly,
                this._isSelecting));
        }

        public async Task DisposeAsync()
        {
            if (!this._isDisposed) {
                this._isDisposed = true;
                // Cancel before flushing so a running load stops at its next token check instead
                // of running to completion.
                this._serialExecutor.CancelAll();
                await this._serialExecutor.FlushAsync();
            }
        }

        private async Task ReloadItemsCoreAsync(CancellationToken cancellationToken)
        {
            // The using scope keeps LoadingState busy over the whole fetch and rebuild, and ends
            // it even on cancellation or error.
            using (this.LoadingState.BeginProcessing()) {
                try {
                    this._emptyMessage.Clear();
                    // A null result from the update attempt means no updated list, so the plain
                    // listing is used instead.
                    var courses
                        = await this._userSession.TryUpdateAndListOwnCoursesAsync(cancellationToken)
                        ?? await this._userSession.ListOwnCoursesAsync(cancellationToken);
                    // Clearing only after the fetch succeeds means a failed fetch leaves the
                    // previous groups in place, next to the error message.
                    this.Clear();
                    this.ShowCourses(courses);
                    if (this.Count <= 0) {
                        this._emptyMessage.Value = this._resourceLoader.GetString("Code_NoSubjects");
                    }
                } catch (OperationCanceledException) {
                    // Rethrown so a cancelled load writes no empty message and the cancellation
                    // reaches ReloadItems, which ignores it.
                    throw;
                } catch (Exception exception) {
                    Log.Warn(exception);
                    // The exception message is shown to the user in the empty-message slot.
                    this._emptyMessage.Value = exception.Message;
                }
            }
        }

        private async Task LoadItemsCoreAsync(CancellationToken cancellationToken)
        {
            using (this.LoadingState.BeginProcessing()) {
                try {
                    this._emptyMessage.Clear();
                    // The plain listing is shown first, so the user sees courses before the update
                    // attempt finishes.
                    var courses = await this._userSession.ListOwnCoursesAsync(cancellationToken);
                    this.Clear();
                    this.ShowCourses(courses);
                    var updatedCourses = await this._userSession.TryUpdateAndListOwnCoursesAsync(cancellationToken);
                    // On null the list from the plain listing stays. Otherwise it is rebuilt from
                    // the updated courses.
                    if (updatedCourses != null) {
                        this.Clear();
                        this.ShowCourses(updatedCourses);
                    }
                    if (this.Count <= 0) {
                        this._emptyMessage.Value = this._resourceLoader.GetString("Code_NoSubjects");
                    }
                } catch (OperationCanceledException) {
                    throw;
                } catch (Exception exception) {
                    Log.Warn(exception);
                    this._emptyMessage.Value = exception.Message;
                }
            }
        }
    }
}
