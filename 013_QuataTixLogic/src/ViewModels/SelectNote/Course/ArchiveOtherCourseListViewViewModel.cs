/*
 * Backs the other-courses page for one archive year. The constructor creates its own loading state
 * and empty-message holder. It passes both to an ArchiveOtherCourseGroupViewModelCollection,
 * together with the shared ProcessState, session, current note, select delegate and year, and that
 * collection is exposed as ItemGroups. DisposeAsync forwards to the collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOtherCourseListViewViewModel : IListPageContentViewModel
    {
        readonly IResourceLoader _resourceLoader;
        readonly string _year;

        readonly StringViewModel _emptyMessage;
        readonly ArchiveOtherCourseGroupViewModelCollection _itemGroups;
        /// <summary>
        /// A fresh ProcessState owned by this page and exposed as LoadingState, distinct from the
        /// processState parameter; both are handed to the collection.
        /// </summary>
        readonly ProcessState _loadingState;

        public ArchiveOtherCourseListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, string year, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _year = year;
            _emptyMessage = new StringViewModel();
            // Assigned before the collection is built, because the collection receives this same
            // instance; moving this line after it would hand the collection null.
            _loadingState = new ProcessState();
            // Set to the shared false value and never reassigned, so this page's IsSelecting stays
            // false.
            IsSelecting = BooleanViewModel.FalseValue;
            // The collection gets the same _emptyMessage instance that EmptyMessage returns, so
            // whatever text it writes there is what the page exposes.
            _itemGroups = new ArchiveOtherCourseGroupViewModelCollection(safeCommandFactory, resourceLoader, _loadingState, processState, _emptyMessage, userSession, currentNote, selectFunc, year, isCourseOnly);
        }

        public async Task DisposeAsync()
        {
            await _itemGroups.DisposeAsync();
        }
        #region IPageContentViewModel
        public string Title { get { return _resourceLoader.GetString("Code_OtherCourses"); } }
        /// <summary>
        /// The localized format string receives _year as its first argument, so a year of "2015"
        /// fills a {0} placeholder in it.
        /// </summary>
        public string Subtitle { get { return string.Format(_resourceLoader.GetString("Code_ArchiveYearFormat"), _year); } }
        public bool HasMessage { get { return false; } }
        public string Message { get { return string.Empty; } }
        public IStringViewModel EmptyMessage { get { return _emptyMessage; } }
        public IBooleanViewModel IsSelecting { get; }
        public bool HasHeaderButton { get { return false; } }
        public string HeaderButtonText { get { return string.Empty; } }
        /// <summary>
        /// Null pairs with HasHeaderButton being false, so no header button is offered that could
        /// invoke it.
        /// </summary>
        public ICommand HeaderButtonClickCommand { get { return null; } }
        #endregion

        public IEnumerable<IListItemGroupViewModel> ItemGroups { get { return _itemGroups; } }
        public ProcessState LoadingState { get { return _loadingState; } }

        public string Year { get { return _year; } }
    }
}
