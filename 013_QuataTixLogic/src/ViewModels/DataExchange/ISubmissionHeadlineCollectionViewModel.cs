/*
 * A headline list: HeadlineView holds the items and ProcessState reports loading. Editing is
 * governed by a CanEdit flag, an IsEditing boolean view model, and begin and end commands.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ISubmissionHeadlineCollectionViewModel
    {
        ProcessState ProcessState { get; }

        ICollectionView HeadlineView { get; }

        bool CanEdit { get; }
        BooleanViewModel IsEditing { get; }
        ICommand BeginEditSubmissionsCommand { get; }
        ICommand EndEditSubmissionsCommand { get; }
    }
}
