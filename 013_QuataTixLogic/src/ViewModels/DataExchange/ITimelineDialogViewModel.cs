/*
 * Declares the same four members as ITimeline2DialogViewModel, in another order, as a separate
 * interface.
 */
using DravoNia.UI;
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ITimelineDialogViewModel : IDialogSource
    {
        ICollectionView TimelineView { get; }
        ICommand HideTimelineCommand { get; }
        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }
        DravoNia.Foundation.ProcessState ProcessState { get; }
    }
}
