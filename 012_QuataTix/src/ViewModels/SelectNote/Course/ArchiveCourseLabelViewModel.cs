/*
 * A list row that opens the archived-course view: its text comes from a resource string, clicking
 * it awaits the injected navigation delegate through a command built by the safe command factory
 * with the given process state, and its checked state follows whether the opened note is archived.
 */
using DravoNia.Compat;
using Prism.Windows.AppModel;
using System;
using System.Text;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote.Course
{
    public sealed class ArchiveCourseLabelViewModel : ViewModels.Common.IListItemViewModel
    {
        #region SafeProperties

        private readonly IResourceLoader _resourceLoader;
        private readonly ICurrentNoteProxy _currentNote;
        /// <summary>
        /// Awaited with no arguments on every click; the row itself carries no navigation target.
        /// </summary>
        private readonly Func<Task> _navigateFunc;

        #endregion

        public ArchiveCourseLabelViewModel(
            IResourceLoader resourceLoader,
            DravoNia.UI.ISafeCommandFactory safeCommandFactory,
            DravoNia.Foundation.ProcessState processState,
            ICurrentNoteProxy currentNote,
            Func<Task> navigateFunc)
        {
            _resourceLoader = resourceLoader;
            _currentNote = currentNote;
            _navigateFunc = navigateFunc;
            // SelectAsync is wrapped together with processState; what the factory does with that
            // state is decided inside the factory.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler(processState, this.SelectAsync);
        }

        private async Task SelectAsync()
        {
            await _navigateFunc();
        }


        #region IListItemViewModel members

        public System.Windows.Input.ICommand ClickCommand { get; }

        public string ItemText => _resourceLoader.GetString("Code_ArchiveCourses");
        public string ItemSubText => string.Empty;

        public bool IsCommand => false;
        public bool IsChoice => false;
        public bool IsItemChecked
        {
            get
            {
                // With no opened note there is no view to read, so the row reports unchecked
                // before GetView is called.
                if (_currentNote.IsOpened == false)
                {
                    return false;
                }

                var note = _currentNote.GetView();
                // Checked for any archived note, own or not, whereas the other-courses row also
                // tests ownership and year.
                return note.IsArchive;
            }
        }

        public bool HasNext => true;

        /// <summary>
        /// Enablement depends only on the list's selection mode, not on any state held by this row.
        /// </summary>
        public bool IsEnabled(DravoNia.Compat.CompatListViewMode mode)
        {
            return DravoNia.Compat.CompatListViewItemCaps.Select.IsEnabled(mode.SelectionMode);
        }

        public bool IsSelected { get; set; }

        #endregion
    }
}
