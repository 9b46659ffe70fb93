/*
 * Dialog source with the same four members as ITimeline2DialogViewModel in another order: timeline
 * view, hide command, preview dialog view model and process state.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.DataExchange
{
    public interface ITimelineDialogViewModel : IDialogSource
    {
        ICollectionView TimelineView { get; }

        ICommand HideTimelineCommand { get; }

        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }

        ProcessState ProcessState { get; }
    }
}
