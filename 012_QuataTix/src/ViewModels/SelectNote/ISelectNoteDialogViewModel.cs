/*
 * Dialog that navigates a stack of pages, with separate loading and process states, go-back,
 * cancel and edit availability flags, and nested dialogs for queries, course selection, course
 * adding and group joining.
 */
using DravoNia.UI;
using DravoNia.Foundation;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Local.Views;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;

namespace QuataTix.ViewModels.SelectNote
{
    public interface ISelectNoteDialogViewModel : IDialogSource
    {
        ProcessState LoadingState { get; }

        ProcessState ProcessState { get; }


        /// <summary>
        /// Page stack depth, beside two object-typed content slots that the view binds.
        /// </summary>
        int StackDepth { get; }

        object Content1 { get; }

        object Content2 { get; }

        bool CanGoBack { get; }

        /// <summary>
        /// GoBackCommand is an IAsyncCommand while CancelCommand below is an ISyncCommand.
        /// </summary>
        IAsyncCommand GoBackCommand { get; }


        bool CanCancel { get; }

        ISyncCommand CancelCommand { get; }


        bool CanEdit { get; }


        // クエリダイアログ
        IQueryTextDialogViewModel QueryTextDialogViewModel { get; }

        // コース選択ダイアログ
        IListPageNavigationDialogViewModel SelectCourseDialogViewModel { get; }

        // コース追加ダイアログ
        IListPageNavigationDialogViewModel AddCourseDialogViewModel { get; }

        // グループ参加ダイアログ。
        IQueryTextDialogViewModel JoinUserGroupDialogViewModel { get; }

    }
}
