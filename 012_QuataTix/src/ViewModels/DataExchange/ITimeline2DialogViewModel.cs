/*
 * Dialog source for a timeline: it exposes its process state, the collection view the timeline
 * binds, a hide command and a nested preview dialog view model.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.DataExchange
{
    public interface ITimeline2DialogViewModel : IDialogSource
    {
        ProcessState ProcessState { get; }

        ICommand HideTimelineCommand { get; }

        ICollectionView TimelineView { get; }


        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }

    }
}
