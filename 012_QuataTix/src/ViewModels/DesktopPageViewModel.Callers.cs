// Members of DesktopPageViewModel that its pieces use and that no version of the class holds;
// written from those pieces.
namespace QuataTix.ViewModels
{
    using QuataTix.ViewModels.SelectNote;

    public sealed partial class DesktopPageViewModel
    {
        private bool _isOpenNoteInProgress;
        private SelectNoteViewMode _noteOpeningMode;

        // view states besides the desktop; IsDesktopViewState holds while none of them does
        private bool IsSessionViewState { get; set; }
        private bool IsSettingsViewState { get; set; }
        private bool IsManualViewState { get; set; }
        private bool IsLungerViewState { get; set; }

        /// <summary>
        /// Whether a note is being opened; a cancelled open clears it.
        /// </summary>
        public bool IsOpenNoteInProgress
        {
            get { return _isOpenNoteInProgress; }
            private set { SetProperty(ref _isOpenNoteInProgress, value); }
        }

        /// <summary>
        /// How the note picker opens the next note; an open that fails with a handled error
        /// returns it to Default.
        /// </summary>
        public SelectNoteViewMode NoteOpeningMode
        {
            get { return _noteOpeningMode; }
            private set { SetProperty(ref _noteOpeningMode, value); }
        }
    }
}

namespace QuataTix.ViewModels.SelectNote
{
    /// <summary>
    /// How the note picker opens a note.
    /// </summary>
    public enum SelectNoteViewMode
    {
        Default
    }
}
