/*
 * A timeline dialog exposing a process state, a hide command, entries through TimelineView, and
 * the shared document preview dialog contract.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ITimeline2DialogViewModel : IDialogSource
    {
        ProcessState ProcessState { get; }

        ICommand HideTimelineCommand { get; }
        ICollectionView TimelineView { get; }

        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }
    }
}
