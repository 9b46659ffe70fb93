/*
 * Holds a navigation dialog with two sample list pages and one fresh ProcessState. It reports that
 * it can go back, but both of its commands are null.
 */
using QuataTix.ViewModels.Common;
using DravoNia.Foundation;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ListPageNavigationDialogDesignViewModel : IListPageNavigationDialogViewModel
    {

        public ListPageNavigationDialogDesignViewModel()
        {
            this.ProcessState = new ProcessState();
            this.CanGoBack = true;
            // Two separate page instances, so the content slots are not the same object and each
            // builds its own groups.
            this.Content1 = new ListPageContentDesignViewModel();
            this.Content2 = new ListPageContentDesignViewModel();
            // A depth of 1 is set together with CanGoBack true, so the back control appears even
            // though GoBackCommand is null.
            this.StackDepth = 1;
        }

        public ProcessState ProcessState { get; private set; }

        public int StackDepth { get; private set; }

        public bool CanGoBack { get; private set; }

        /// <summary>
        /// GoBackCommand and CancelCommand are never assigned.
        /// </summary>
        public ICommand GoBackCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public IPageContentViewModel Content1 { get; private set; }

        public IPageContentViewModel Content2 { get; private set; }
    }
}
