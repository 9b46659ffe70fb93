/*
 * Describes the bindable surface of a note list view: the notes collection, its title and
 * subtitle, and flags for selecting, renaming, deleting and copying. It also exposes commands to
 * create notes, to begin or end editing, and to delete or copy notes, where delete and copy are
 * asynchronous commands.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.ViewModels.SelectNote.Note;
using DravoNia.Foundation;
 
namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface INoteListViewViewModel
    {
        BooleanViewModel IsSelecting { get; }
        string Title { get; }
        string Subtitle { get; }
        ObservableCollection<INoteViewModel> Notes { get; }
        BooleanViewModel IsRenaming { get; }
        bool IsDeleting { get; }
        ICommand CreateNoteCommand { get; }
        ICommand BeginRenameNoteCommand { get; }
        ICommand BeginDeleteNoteCommand { get; }
        ICommand EndEditNoteCommand { get; }
        IAsyncCommand DeleteNotesCommand { get; }
        ProcessState LoadingState { get; }
        IAsyncCommand CopyNotesCommand { get; }
        ICommand BeginCopyNoteCommand { get; }
        bool IsCopying { get; }
    }
}
