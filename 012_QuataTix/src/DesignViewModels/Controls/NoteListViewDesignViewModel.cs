/*
 * Feeds a note list view with a fixed title, a subtitle and eight notes, created once in the
 * constructor. Every second note, from the second to the eighth, starts with IsItemChecked true,
 * and each title is longer than the one before, so checked and unchecked rows of growing length
 * sit side by side. The edit-mode flags all return false and every command returns null, so the
 * list stays in its plain browsing state.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.SelectNote.Note;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class NoteListViewDesignViewModel : INoteListViewViewModel
    {
        /// <summary>
        /// Property initializers create these per instance before the constructor body runs.
        /// </summary>
        public ProcessState LoadingState { get; } = new ProcessState();
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

        public NoteListViewDesignViewModel()
        {
            this.Title = "タイトル";
            this.Subtitle = "サブタイトル";

            this.Notes = new ObservableCollection<INoteViewModel>()
            {
                new NoteDesignViewModel(){Title = "１ノート"},
                new NoteDesignViewModel(){Title = "２ノートノート", IsItemChecked = true},
                new NoteDesignViewModel(){Title = "３ノートノートノート"},
                new NoteDesignViewModel(){Title = "４ノートノートノートノート", IsItemChecked = true},
                new NoteDesignViewModel(){Title = "５ノートノートノートノートノート"},
                new NoteDesignViewModel(){Title = "６ノートノートノートノートノートノート", IsItemChecked = true},
                new NoteDesignViewModel(){Title = "７ノートノートノートノートノートノートノート"},
                new NoteDesignViewModel(){Title = "８ノートノートノートノートノートノートノートノート", IsItemChecked = true},
            };
        }

        public string Title { get; }
        public string Subtitle { get; }
        /// <summary>
        /// Assigned once, so the property cannot be replaced, but the ObservableCollection itself
        /// can still be changed and raises its own change events.
        /// </summary>
        public ObservableCollection<INoteViewModel> Notes { get; }
        public bool IsEditing { get { return false; } }
        public bool IsRenaming { get { return false; } }
        public bool IsDeleting { get { return false; } }
        public bool IsCopying { get { return false; } }
        public ICommand CreateNoteCommand { get { return null; } }
        public ICommand BeginRenameNoteCommand { get { return null; } }
        public ICommand BeginCopyNoteCommand { get { return null; } }
        public ICommand CopyNotesCommand { get { return null; } }

        public ICommand BeginDeleteNoteCommand { get { return null; } }
        public ICommand DeleteNoteCommand { get { return null; } }
        public ICommand EndEditNoteCommand { get { return null; } }
    }
}
