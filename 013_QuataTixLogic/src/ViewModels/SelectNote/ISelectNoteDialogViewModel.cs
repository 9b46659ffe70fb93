/*
 * Dialog source for choosing a note through stacked pages, with loading and process states and
 * back and cancel commands. It nests dialogs for text queries, course selection, course adding and
 * joining a user group.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface ISelectNoteDialogViewModel : IDialogSource
    {
        ProcessState LoadingState { get; }
        ProcessState ProcessState { get; }
        int StackDepth { get; }
        object Content1 { get; }
        object Content2 { get; }
        bool CanGoBack { get; }
        /// <summary>
        /// Back is an async command, while cancel is a sync command.
        /// </summary>
        IAsyncCommand GoBackCommand { get; }
        bool CanCancel { get; }
        ISyncCommand CancelCommand { get; }
        bool CanEdit { get; }
        IQueryTextDialogViewModel QueryTextDialogViewModel { get; }
        IListPageNavigationDialogViewModel SelectCourseDialogViewModel { get; }
        IListPageNavigationDialogViewModel AddCourseDialogViewModel { get; }
        IQueryTextDialogViewModel JoinUserGroupDialogViewModel { get; }
    }
}
