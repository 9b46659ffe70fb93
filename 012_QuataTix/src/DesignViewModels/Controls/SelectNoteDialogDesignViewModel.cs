/*
 * Populates the note selection dialog. The constructor creates separate dialog, loading and
 * process states and sets IsEnabled, CanGoBack, CanCancel and CanEdit to true. It places a list
 * page design view model in Content1 and a note list design view model in Content2, and sets
 * StackDepth to 1.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.SelectNote;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SelectNoteDialogDesignViewModel : ISelectNoteDialogViewModel
    {
        public SelectNoteDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();

            IsEnabled = true;

            LoadingState = new ProcessState();
            ProcessState = new ProcessState();
            CanGoBack = true;
            CanCancel = true;

            // Both slots are typed object, so any view model can be placed here.
            Content1 = new ListPageContentDesignViewModel();
            Content2 = new NoteListViewDesignViewModel();

            StackDepth = 1;

            CanEdit = true;
        }

        public IDialogEvent DialogEvent { get; private set; }
        public ProcessState DialogState { get; private set; }
        public bool IsEnabled { get; private set; }
        public ProcessState LoadingState { get; private set; }
        public ProcessState ProcessState { get; private set; }
        public int StackDepth { get; private set; }
        public object Content1 { get; private set; }
        public object Content2 { get; private set; }
        public bool CanGoBack { get; private set; }
        /// <summary>
        /// Never assigned, so GoBackCommand and CancelCommand are null regardless of CanGoBack and
        /// CanCancel.
        /// </summary>
        public IAsyncCommand GoBackCommand { get; private set; }
        public bool CanCancel { get; private set; }
        public ISyncCommand CancelCommand { get; private set; }
        public bool CanEdit { get; private set; }

        /// <summary>
        /// The query text, course and user group dialog view models are never assigned and stay
        /// null.
        /// </summary>
        public IQueryTextDialogViewModel QueryTextDialogViewModel { get; private set; }

        public ViewModels.Common.IListPageNavigationDialogViewModel SelectCourseDialogViewModel { get; private set; }
        public ViewModels.Common.IListPageNavigationDialogViewModel AddCourseDialogViewModel { get; private set; }
        public IQueryTextDialogViewModel JoinUserGroupDialogViewModel { get; private set; }
    }
}
