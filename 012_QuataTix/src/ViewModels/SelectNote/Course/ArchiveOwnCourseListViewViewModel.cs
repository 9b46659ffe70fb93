/*
 * Supplies the archived-course page for one year: a fixed title, a subtitle built from the year,
 * and the course groups loaded by ArchiveOwnCourseGroupViewModelCollection. It creates the empty
 * message and loading state itself and hands them to that collection. The collection fills them
 * while this class exposes them to binding. DisposeAsync forwards to the collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Windows.AppModel;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using WindowsListViewMode = Windows.UI.Xaml.Controls.ListViewSelectionMode;

namespace QuataTix.ViewModels.SelectNote.Course
{
    /// <summary>
    /// Mounted c.f. <see cref="CourseListViewViewModel" />.
    /// c.f. <see cref="CourseGroupViewModelCollection" />
    /// </summary>
    public sealed class ArchiveOwnCourseListViewViewModel : IListPageContentViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly string _year;
        private readonly ArchiveOwnCourseGroupViewModelCollection _itemGroups;

        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

        public ArchiveOwnCourseListViewViewModel(
            IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ProcessState processState, IUserSession userSession,
            ICurrentNoteProxy currentNote, Func<LocalCourseView, Task> selectFunc, Func<string, Task> showOtherCourseAction, string year, bool isCourseOnly)
        {
            _resourceLoader = resourceLoader;
            _year = year;
            // The concrete StringViewModel goes to the collection, which sets and clears it, while
            // the page sees it only through the IStringViewModel property.
            var emptyMessage = new StringViewModel();
            this.EmptyMessage = emptyMessage;
            this.LoadingState = new ProcessState();

            // Building the collection starts its load at once, so LoadingState and EmptyMessage
            // must already be set above.
            _itemGroups = new ArchiveOwnCourseGroupViewModelCollection(resourceLoader, safeCommandFactory, this.LoadingState, processState, emptyMessage, userSession, currentNote, selectFunc, showOtherCourseAction, year, isCourseOnly);
        }

        public IEnumerable<IListItemGroupViewModel> ItemGroups => _itemGroups;

        public string Title => _resourceLoader.GetString("Code_Courses");

        /// <summary>
        /// Formats _year into the localized string at its placeholder; a format with no placeholder
        /// returns unchanged and ignores the year.
        /// </summary>
        public string Subtitle => string.Format(_resourceLoader.GetString("Code_ArchiveYearFormat"), _year);

        /// <summary>
        /// This page shows no message, no header button and no delete action, so these members
        /// return fixed empty values and null commands.
        /// </summary>
        public bool HasMessage => false;

        public string Message => string.Empty;

        public IStringViewModel EmptyMessage { get; }

        public bool HasHeaderButton => false;

        public string HeaderButtonText => string.Empty;

        public ICommand HeaderButtonClickCommand => null;

        public ICommand ItemDeleteCommand => null;

        public ProcessState LoadingState { get; }

        public async Task DisposeAsync()
        {
            await _itemGroups.DisposeAsync();
        }
    }
}
