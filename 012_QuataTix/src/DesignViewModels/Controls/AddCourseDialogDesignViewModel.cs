/*
 * Gives the add-course dialog a fixed state. The constructor creates a new ProcessState, allows
 * going back at stack depth 1, and fills both content slots with sample page view models. The
 * commands, ShowProgressState and both nested dialog view models stay null, and IsCompleted stays
 * false, because nothing assigns them.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class AddCourseDialogDesignViewModel : IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        public AddCourseDialogDesignViewModel()
        {
            ProcessState = new ProcessState();
            CanGoBack = true;
            Content1 = new SelectItemPageDesignViewModel();
            Content2 = new ListPageContentDesignViewModel();
            // A depth of 1 together with CanGoBack set to true presents the dialog as one level
            // into its page stack.
            StackDepth = 1;
        }

        public ProcessState ProcessState { get; private set; }

        public int StackDepth { get; private set; }

        public bool CanGoBack { get; private set; }

        public ICommand GoBackCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public IPageContentViewModel Content1 { get; private set; }

        public IPageContentViewModel Content2 { get; private set; }

        public ProcessState ShowProgressState { get; private set; }

        public bool IsCompleted{ get; private set; }

        public QuataTix.ViewModels.Controls.IQueryTextDialogViewModel GroupNameDialogViewModel { get; private set; }

        public IUserGroupCodeDialogViewModel GroupCodeDialogViewModel { get; private set; }
    }
}
