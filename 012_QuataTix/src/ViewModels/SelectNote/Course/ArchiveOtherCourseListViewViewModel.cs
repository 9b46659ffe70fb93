/*
 * Page content for one year's list of other archived courses. It creates its own loading state and
 * empty-message string and hands both to a new ArchiveOtherCourseGroupViewModelCollection, whose
 * load starts as soon as it is constructed. It exposes that collection as the item groups, a
 * title, a subtitle formatted with the year, and fixed values for the message, header button and
 * delete command. DisposeAsync forwards to the collection, which cancels and awaits its load.
 */
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using QuataTix.ViewModels.Common;
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.Models.Local.Views;
using DravoNia.Foundation;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOtherCourseListViewViewModel : IListPageContentViewModel
    {
        #region SafeProperties

        private readonly IResourceLoader _resourceLoader;

        /// <summary>
        /// Used for the subtitle and the Year property; the same value is passed to the collection
        /// to choose which year to load.
        /// </summary>
        private readonly string _year;

        private readonly ArchiveOtherCourseGroupViewModelCollection _itemGroups;

        private readonly ProcessState _loadingState;
        
        #endregion
        

        public ArchiveOtherCourseListViewViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState,
            QuataTix.Services.Sessions.IUserSession userSession,
            ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc,
            string year,
            bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _year = year;

            // The same StringViewModel is handed to the collection, so messages the collection
            // writes show up here as EmptyMessage.
            var subjectListViewEmptyMessage = new StringViewModel();
            this.EmptyMessage = subjectListViewEmptyMessage;

            // A fresh loading state for this list, separate from the processState handed on to the
            // item commands; LoadingState exposes it so the page can show loading progress.
            _loadingState = new ProcessState();
            // Constructing the collection starts its load, so building this view model already
            // sends the session request.
            _itemGroups = new ArchiveOtherCourseGroupViewModelCollection(safeCommandFactory, resourceLoader, _loadingState, processState, subjectListViewEmptyMessage, userSession, currentNote, selectFunc, year, isCourseOnly);
        }

        #region IPageContentViewModel members

        public string Title => _resourceLoader.GetString("Code_OtherCourses");
        /// <summary>
        /// The resource string is used as a composite format with the year as its only argument.
        /// </summary>
        public string Subtitle => string.Format(_resourceLoader.GetString("Code_ArchiveYearFormat"), _year);

        #region IMessageContent members

        /// <summary>
        /// The page never shows a message here; load errors and the no-subjects text appear through
        /// EmptyMessage instead.
        /// </summary>
        public bool HasMessage => false;
        public string Message => string.Empty;

        #endregion

        public IStringViewModel EmptyMessage { get; }

        /// <summary>
        /// The null command goes with HasHeaderButton being false, so there is no header button to
        /// click.
        /// </summary>
        public ICommand HeaderButtonClickCommand => null;
        public bool HasHeaderButton => false;
        public string HeaderButtonText => string.Empty;
        public ICommand ItemDeleteCommand => null;

        #endregion

        public DravoNia.Compat.BindableCompatListViewMode ViewMode { get; } = new DravoNia.Compat.BindableCompatListViewMode();

        /// <summary>
        /// Always returns the same collection instance, so groups replaced by the second load pass
        /// show up through it.
        /// </summary>
        public IEnumerable<Common.IListItemGroupViewModel> ItemGroups => _itemGroups;

        public ProcessState LoadingState => _loadingState;

        public string Year => _year;

        #region IAsyncDisposable members

        public async Task DisposeAsync()
        {
            // Awaited so the collection's load is cancelled and finished before disposal
            // completes.
            await _itemGroups.DisposeAsync();
        }

        #endregion
    }
}
