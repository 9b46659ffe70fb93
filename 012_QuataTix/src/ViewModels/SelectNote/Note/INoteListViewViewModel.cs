/*
 * Note list for a course, with a title and subtitle, a loading state, an observable note
 * collection, a view mode, and flags for editing, renaming, copying and deleting. Each mode has a
 * begin command, while CopyNotesCommand and DeleteNoteCommand carry out the action and
 * EndEditNoteCommand leaves edit mode.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Compat;
using Windows.UI.Xaml;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote.Note
{
    public interface INoteListViewViewModel
    {
        string Title { get; }

        string Subtitle { get; }

        // ノート一覧のロード状況。
        ProcessState LoadingState { get; }

        ObservableCollection<INoteViewModel> Notes { get; }

        BindableCompatListViewMode ViewMode { get; }


        // ノートが編集中か否かを示す値。
        bool IsEditing { get; }

        // ノートのタイトルを編集中か否かを示す値。
        bool IsRenaming { get; }

        // ノートを複製中か否かを示す値。
        bool IsCopying { get; }


        bool IsDeleting { get; }


        // ノートを追加する。
        ICommand CreateNoteCommand { get; }

        // ノートの名前を変更を開始する。
        ICommand BeginRenameNoteCommand { get; }

        // ノートの複製を開始する。
        ICommand BeginCopyNoteCommand { get; }

        // ノートを複製する。
        ICommand CopyNotesCommand { get; }

        // ノートの削除を開始する。
        ICommand BeginDeleteNoteCommand { get; }

        // ノートの編集を終了する。
        ICommand EndEditNoteCommand { get; }

        // ノートを削除する
        ICommand DeleteNoteCommand { get; }
    }
}
