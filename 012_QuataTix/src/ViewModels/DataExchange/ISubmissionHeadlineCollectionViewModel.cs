/*
 * Contract for a list of submission headlines shown through a collection view. It has a process
 * state and a view mode, an edit mode with Begin and End commands and a CanEdit flag, and item
 * click and delete commands.
 */
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using Windows.UI.Xaml.Data;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ISubmissionHeadlineCollectionViewModel
    {
        ProcessState ProcessState { get; }

        BindableCompatListViewMode ViewMode { get; }
        ICollectionView HeadlineView { get; }
        bool CanEdit { get; }
        bool IsEditing { get; }
        ICommand BeginEditSubmissionsCommand { get; }
        ICommand EndEditSubmissionsCommand { get; }
        ICommand ItemClickCommand { get; }
        ICommand ItemDeleteCommand { get; }
    }
}
