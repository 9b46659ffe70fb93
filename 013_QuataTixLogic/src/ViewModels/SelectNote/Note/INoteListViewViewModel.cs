/*
 * Note list with a title, a subtitle and an observable collection of notes. It has rename, copy
 * and delete modes with their begin and end commands, and async commands that delete or copy
 * notes.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote.Note
{
    public interface INoteListViewViewModel
    {
        /// <summary>
        /// Selection mode is a bindable Boolean object rather than a plain bool.
        /// </summary>
        BooleanViewModel IsSelecting { get; }
        string Title { get; }
        string Subtitle { get; }
        ObservableCollection<INoteViewModel> Notes { get; }
        bool IsEditing { get; }
        bool IsRenaming { get; }
        bool IsCopying { get; }
        bool IsDeleting { get; }
        ICommand CreateNoteCommand { get; }
        ICommand BeginRenameNoteCommand { get; }
        ICommand BeginDeleteNoteCommand { get; }
        ICommand EndEditNoteCommand { get; }
        IAsyncCommand DeleteNotesCommand { get; }
        ProcessState LoadingState { get; }
        IAsyncCommand CopyNotesCommand { get; }
        ICommand BeginCopyNoteCommand { get; }
    }
}
