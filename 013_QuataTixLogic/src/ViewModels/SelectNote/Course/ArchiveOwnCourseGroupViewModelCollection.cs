/*
 * Builds the list of course groups a user owns for one archive year, and starts loading it as soon
 * as the object is constructed. The constructor stores its dependencies and starts LoadItemsAsync
 * with a token from its own CancellationTokenSource. It keeps that task so DisposeAsync can cancel
 * it and wait for it. Loading fills the collection twice: first from ListArchiveOwnCoursesAsync,
 * then again from TryUpdateAndListArchiveOwnCoursesAsync if that returns a list. Each time,
 * teachers get an extra label group at the end. The StringViewModel passed in receives either the
 * no-subjects text or an error message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Common;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.UI;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.Models.Local.Views;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOwnCourseGroupViewModelCollection : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
    {
        private bool _isDisposed = false;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly StringViewModel _emptyMessage;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNote;
        private readonly Func<LocalCourseView, Task> _selectFunc;
        private readonly Func<string, Task> _showOtherCourseAction;
        private readonly string _year;
        private readonly bool _isCourseOnly;
        /// <summary>
        /// Owned by this collection; it is cancelled and disposed only in DisposeAsync, after the
        /// load task has finished.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Task _loadTask;

        public ArchiveOwnCourseGroupViewModelCollection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState loadingState,
            ProcessState processState,
            StringViewModel emptyMessage,
            IUserSession userSession,
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc,
            Func<string, Task> showOtherCourseAction,
            string year,
            bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _emptyMessage = emptyMessage;
            _userSession = userSession;
            _currentNote = currentNote;
            _selectFunc = selectFunc;
            _showOtherCourseAction = showOtherCourseAction;
            _year = year;
            _isCourseOnly = isCourseOnly;
            this.LoadingState = loadingState;
            this.ProcessState = processState;
            _cancellationTokenSource = new CancellationTokenSource();
            // The async method runs synchronously up to its first await, so the loading state is
            // entered and the empty message cleared before the constructor returns; every field it
            // reads must be assigned above this line.
            _loadTask = this.LoadItemsAsync(_cancellationTokenSource.Token);
        }

        private ProcessState LoadingState { get; set; }

        private ProcessState ProcessState { get; set; }

        /// <summary>
        /// Errors other than cancellation are written to the empty message rather than left in the
        /// returned task, so DisposeAsync normally sees only cancellation.
        /// </summary>
        private async Task LoadItemsAsync(CancellationToken cancellationToken)
        {
            // Disposing the returned object at the end of the using block ends the loading state
            // whether the load completes, fails or is cancelled.
            using (this.LoadingState.BeginProcessing())
            {
                try
                {
                    _emptyMessage.Clear();

                    var r = await _userSession.ListArchiveOwnCoursesAsync(_year, cancellationToken);
                    this.Clear();
                    foreach (var g in r)
                    {
                        // Each group gets the shared ProcessState and select callback; the
                        // negation of _isCourseOnly and the fixed false BooleanViewModel are
                        // passed straight to the factory.
                        this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory, this.ProcessState, g, _currentNote, _selectFunc, !_isCourseOnly, BooleanViewModel.FalseValue, ChangedEventSources.Empty));
                    }
                    // Teachers always get the archive-other-course label group after their own
                    // groups, so for them Count is at least one and the no-subjects message is
                    // never set.
                    if (_userSession.SignedInUser.PersonalUser.Role == Role.Teacher)
                    {
                        this.Add(CourseGroupViewModelFactory.CreateArchiveOtherCourseLabelGroupViewModel(_resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, _year, _showOtherCourseAction));
                    }

                    // A null result leaves the first list in place; a non-null one, even an empty
                    // one, replaces it completely, and the teacher label is rebuilt too.
                    r = await _userSession.TryUpdateAndListArchiveOwnCoursesAsync(_year, cancellationToken);
                    if (r != null)
                    {
                        this.Clear();
                        foreach (var g in r)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateCourseGroupViewModel(_safeCommandFactory, this.ProcessState, g, _currentNote, _selectFunc, !_isCourseOnly, BooleanViewModel.FalseValue, ChangedEventSources.Empty));
                        }
                        if (_userSession.SignedInUser.PersonalUser.Role == Role.Teacher)
                        {
                            this.Add(CourseGroupViewModelFactory.CreateArchiveOtherCourseLabelGroupViewModel(_resourceLoader, _safeCommandFactory, this.ProcessState, _currentNote, _year, _showOtherCourseAction));
                        }
                    }

                    // Example: a non-teacher with no courses after both passes leaves Count at 0
                    // and gets the localized Code_NoSubjects text.
                    if (this.Count <= 0)
                    {
                        _emptyMessage.Value = _resourceLoader.GetString("Code_NoSubjects");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Rethrown so the stored load task ends as cancelled; DisposeAsync expects
                    // this and swallows it.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    // The exception message is shown in place of the empty-state text; groups
                    // added before the failure stay in the collection.
                    _emptyMessage.Value = ex.Message;
                }
            }
        }

        public async Task DisposeAsync()
        {
            // A second call returns at once instead of cancelling or disposing the token source
            // again.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            _cancellationTokenSource.Cancel();
            try
            {
                // Waiting here lets the load stop before the token source is disposed below, so
                // the running call never holds a token from a disposed source.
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
