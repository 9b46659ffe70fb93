/*
 * Backs the courses page for one archive year. It is built like the other-courses page, but uses
 * the courses title and passes an extra showOtherCourseAction delegate to an
 * ArchiveOwnCourseGroupViewModelCollection. The page owns a fresh loading state and empty-message
 * holder, shares them with the collection, and exposes the collection as ItemGroups. DisposeAsync
 * forwards to the collection.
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
    public sealed class ArchiveOwnCourseListViewViewModel : IListPageContentViewModel
    {
        readonly IResourceLoader _resourceLoader;
        readonly string _year;

        readonly StringViewModel _emptyMessage;
        readonly ArchiveOwnCourseGroupViewModelCollection _itemGroups;

        public ArchiveOwnCourseListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, IUserSession userSession, ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, Func<string, Task> showOtherCourseAction, string year, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _year = year;
            _emptyMessage = new StringViewModel();
            // Set before the collection is constructed, because the same instance is passed to it;
            // assigning it afterwards would give the collection null.
            LoadingState = new ProcessState();
            IsSelecting = BooleanViewModel.FalseValue;
            // The argument order differs from the other-courses collection: resourceLoader comes
            // before safeCommandFactory, and showOtherCourseAction sits between selectFunc and
            // year.
            _itemGroups = new ArchiveOwnCourseGroupViewModelCollection(resourceLoader, safeCommandFactory, LoadingState, processState, _emptyMessage, userSession, currentNote, selectFunc, showOtherCourseAction, year, isCourseOnly);
        }

        public IEnumerable<IListItemGroupViewModel> ItemGroups { get { return _itemGroups; } }

        public async Task DisposeAsync()
        {
            await _itemGroups.DisposeAsync();
        }
        #region IPageContentViewModel
        public string Title { get { return _resourceLoader.GetString("Code_Courses"); } }
        /// <summary>
        /// The localized format gets _year as its first argument; for year "2014", that value fills
        /// a {0} placeholder.
        /// </summary>
        public string Subtitle { get { return string.Format(_resourceLoader.GetString("Code_ArchiveYearFormat"), _year); } }
        public bool HasMessage { get { return false; } }
        public string Message { get { return string.Empty; } }
        public IStringViewModel EmptyMessage { get { return _emptyMessage; } }
        public IBooleanViewModel IsSelecting { get; }
        public bool HasHeaderButton { get { return false; } }
        public string HeaderButtonText { get { return string.Empty; } }
        public ICommand HeaderButtonClickCommand { get { return null; } }
        /// <summary>
        /// A getter-only property assigned once in the constructor, so the page and its collection
        /// keep referring to the same ProcessState.
        /// </summary>
        public ProcessState LoadingState { get; }
        #endregion
    }
}
