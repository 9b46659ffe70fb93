/*
 * A list row for other users' archived courses of one year: clicking it passes the stored year to
 * the navigation delegate through a command from the safe command factory, and it shows as checked
 * only when the opened note is archived, not the user's own, and created in the same year as the
 * row.
 */
using DravoNia.Compat;
using Prism.Windows.AppModel;
using System;
using System.Text;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class ArchiveOtherCourseLabelViewModel : ViewModels.Common.IListItemViewModel
    {
        #region SafeProperties

        private readonly IResourceLoader _resourceLoader;
        private readonly ICurrentNoteProxy _currentNote;
        /// <summary>
        /// Used both as the navigation argument and as the value compared against the note's
        /// creation year.
        /// </summary>
        private readonly string _year;
        private readonly Func<string, Task> _navigateFunc;
        
        #endregion

        public ArchiveOtherCourseLabelViewModel(
            IResourceLoader resourceLoader,
            DravoNia.UI.ISafeCommandFactory safeCommandFactory,
            DravoNia.Foundation.ProcessState processState,
            ICurrentNoteProxy currentNote,
            string year,
            Func<string, Task> navigateFunc)
        {
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _year = year;
            _navigateFunc = navigateFunc;
            this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _navigateFunc(_year);
        }


        #region IListItemViewModel members

        public System.Windows.Input.ICommand ClickCommand { get; }

        public string ItemText => _resourceLoader.GetString("Code_OtherCourses");
        public string ItemSubText => string.Empty;

        public bool IsCommand => false;
        public bool IsChoice => false;
        public bool IsItemChecked
        {
            get
            {
                // With no opened note there is no view to read, so the row is unchecked before
                // GetView is called.
                if (_currentNote.IsOpened == false)
                {
                    return false;
                }

                var note = _currentNote.GetView();
                if (note.IsArchive == false)
                {
                    return false;
                }
                // Own archived notes leave this row unchecked; ArchiveCourseLabelViewModel covers
                // every archived note regardless of owner.
                if (note.IsOwn)
                {
                    return false;
                }

                var year = QuataTix.Models.Local.Views.LocalCourseExtension.GetCourseCreationYear(note);
                // Plain string equality, so a row built for one year value is checked only for
                // notes whose creation year string matches exactly.
                return _year == year;
            }
        }

        public bool HasNext => true;

        /// <summary>
        /// Enablement depends only on the list's selection mode.
        /// </summary>
        public bool IsEnabled(DravoNia.Compat.CompatListViewMode mode)
        {
            return DravoNia.Compat.CompatListViewItemCaps.Select.IsEnabled(mode.SelectionMode);
        }

        public bool IsSelected { get; set; }

        #endregion
    }
}
