/*
 * Builds and keeps up to date the list of course groups shown for the signed-in user's own
 * courses. Every load runs as a job on one TaskQueue. Each load first cancels what is queued, then
 * posts a job that fetches courses from the user session, clears the list and refills it through
 * ShowCourses. The first load starts in the constructor, and a reload can be triggered by callers
 * or by a successful join. DisposeAsync stops the queue and waits for the running job to finish.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote.Course
{
    /// <summary>
    /// Clear and ShowCourses run only inside jobs posted to _serialExecutor, so list changes from
    /// separate loads do not interleave.
    /// </summary>
    public sealed class OwnCourseGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
    {
        /// <summary>
        /// Set once by DisposeAsync, so later calls return at once.
        /// </summary>
        bool _isDisposed;

        readonly IResourceLoader _resourceLoader;
        readonly ISafeCommandFactory _safeCommandFactory;
        readonly StringViewModel _emptyMessage;
        readonly IUserSession _userSession;
        readonly ICurrentNoteProxy _currentNote;
        readonly Func<LocalCourseView, Task> _selectFunc;
        readonly Func<Task> _showOtherCourseFunc;
        readonly Func<Task> _showArchiveCourseFunc;
        readonly Func<Task<bool>> _addCourseFunc;
        readonly Func<Task<bool>> _joinUserGroupFunc;
        /// <summary>
        /// When true, no extension group is added, and false is passed to the factories where this
        /// collection passes !_isCourseOnly.
        /// </summary>
        readonly bool _isCourseOnly;
        readonly IChangedEventSource _changedEventSource;

        /// <summary>
        /// Shared by LoadItems, ReloadItems and DisposeAsync; calling CancelAll before Post leaves
        /// only the newest load pending.
        /// </summary>
        readonly TaskQueue _serialExecutor;

        public OwnCourseGroupViewModelCollection(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState loadingState, ProcessState processState, StringViewModel emptyMessage, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView,Task> selectFunc, Func<Task> showOtherCourseFunc, Func<Task> showArchiveCourseFunc, Func<Task<bool>> addCourseFunc, Func<Task<bool>> joinUserGroupFunc, bool isCourseOnly, IChangedEventSource changedEventSource)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _showOtherCourseFunc = showOtherCourseFunc;
            _showArchiveCourseFunc = showArchiveCourseFunc;
            _addCourseFunc = addCourseFunc;
            _joinUserGroupFunc = joinUserGroupFunc;
            _isCourseOnly = isCourseOnly;
            _changedEventSource = changedEventSource;

            LoadingState = loadingState;
            ProcessState = processState;

            _serialExecutor = new TaskQueue();

            // Runs last so that every field the posted job reads is already assigned.
            LoadItems();
        }

        async Task AddCourseAsync()
        {
            var add = await _addCourseFunc();
        }

        async Task JoinUserGroupAsync()
        {
            var result = await _joinUserGroupFunc();
            // The list is reloaded only when the join function reports true.
            if (result)
            {
                ReloadItems();
            }
        }

        /// <summary>
        /// LoadingState marks each load job as busy; ProcessState is handed to every group view
        /// model created in ShowCourses.
        /// </summary>
        ProcessState LoadingState { get; }
        ProcessState ProcessState { get; }

        public void ReloadItems()
        {
            // 受信処理をキャンセル
            _serialExecutor.CancelAll();
            // 受信処理を登録
            _serialExecutor.Post(async cancellationToken =>
            {
                // ProgressState反映
                using (LoadingState.BeginProcessing())
                {
                    try
                    {
                        _emptyMessage.Clear();

                        // Prefers the updated list and falls back to ListOwnCoursesAsync when the
                        // update returns null.
                        var courses = (await _userSession.TryUpdateAndListOwnCoursesAsync(cancellationToken))
                                   ?? (await _userSession.ListOwnCoursesAsync(cancellationToken));
                        // Clearing happens only after the fetch, so the old items stay visible if
                        // the fetch throws.
                        Clear();
                        ShowCourses(courses);

                        if (Count <= 0)
                        {
                            _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Rethrown so that cancellation reaches the queue instead of being shown
                        // as an error message.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        // The exception text becomes the empty message, and the log keeps the
                        // details.
                        _emptyMessage.Value = ex.Message;
                    }
                }
            }, args =>
            {
                // The second delegate receives the job's outcome; any exception left in it is only
                // logged.
                if (args.Exception != null)
                {
                    Log.Warn(args.Exception);
                }
            });
        }

        void LoadItems()
        {
            // 受信処理をキャンセル
            _serialExecutor.CancelAll();
            // 受信処理を登録
            _serialExecutor.Post(async cancellationToken =>
            {
                // ProgressState反映
                using (LoadingState.BeginProcessing())
                {
                    try
                    {
                        _emptyMessage.Clear();
                        // The list is filled twice: first from ListOwnCoursesAsync, then replaced
                        // by the update result when that is non-null.
                        var courses = await _userSession.ListOwnCoursesAsync(cancellationToken);
                        Clear();
                        ShowCourses(courses);

                        // それから更新
                        var wait_courses = await _userSession.TryUpdateAndListOwnCoursesAsync(cancellationToken);
                        // A null update leaves the first list in place.
                        if (wait_courses != null)
                        {
                            Clear();
                            ShowCourses(wait_courses);
                        }

                        if (Count <= 0)
                        {
                            _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        _emptyMessage.Value = ex.Message;
                    }
                }
            }, args =>
            {
                if (args.Exception != null)
                {
                    Log.Warn(args.Exception);
                }
            });
        }

        /// <summary>
        /// Any failure while reading the capabilities is logged and counts as unsupported, so the
        /// current load continues without the extension group.
        /// </summary>
        bool IsCourseAddingSupported
        {
            get
            {
                try
                {
                    var capabilities = _userSession.SignedInUser.GetCapabilities();
                    return capabilities.IsCourseAddingSupported;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Appends one group per course, then the optional extension group, then the other-courses
        /// and free groups. For example, three courses with _isCourseOnly false and adding
        /// supported give 6 items; with _isCourseOnly true they give 5.
        /// </summary>
        void ShowCourses(IEnumerable<LocalCourseGroupView> courses)
        {
            foreach (var course in courses)
            {
                Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory, ProcessState, course, _currentNote, _selectFunc, !_isCourseOnly, _changedEventSource));
            }

            if (!_isCourseOnly && IsCourseAddingSupported)
            {
                // AddCourseAsync and JoinUserGroupAsync become the actions of this group.
                Add(CourseGroupViewModelFactory.CreateCouserExtensionGroupViewModel(_resourceLoader, _safeCommandFactory, ProcessState, AddCourseAsync, JoinUserGroupAsync, _userSession.SignedInUser.PersonalUser.Role));
            }

            Add(CourseGroupViewModelFactory.CreateOtherCourseGroupViewModel(_resourceLoader, _safeCommandFactory, ProcessState, _currentNote, _showOtherCourseFunc, _showArchiveCourseFunc, _userSession.SignedInUser.PersonalUser.Role));
            Add(CourseGroupViewModelFactory.CreateFreeCourseGroupViewModel(_resourceLoader, _safeCommandFactory, ProcessState, _currentNote, _selectFunc, !_isCourseOnly));
        }

        public async Task DisposeAsync()
        {
            // Makes repeated disposal a no-op.
            if (this._isDisposed)
            {
                return;
            }

            // Set before any await, so a second call made while the flush is pending returns at
            // once.
            this._isDisposed = true;

            // 予約済みタスクをキャンセル
            this._serialExecutor.CancelAll();

            // 実行中タスクの終了を待つ
            await this._serialExecutor.FlushAsync();
        }
    }
}
