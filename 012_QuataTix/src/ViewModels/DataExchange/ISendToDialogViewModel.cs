/*
 * Contract for a dialog that picks recipients by checking them in a collection view. It reports
 * the checked count and whether all or any are checked, with toggle, send and cancel commands.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.UI.Xaml.Data;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ISendToDialogViewModel : IDialogSource
    {
        ProcessState ProcessState { get; }
        ICommand SendCommand { get; }
        ICommand CancelCommand { get; }
        ICollectionView SendToView { get; }
        int CheckedCount { get; }
        bool IsCheckedAll { get; }
        ICommand ToggleCheckCommand { get; }
        bool IsCheckedAny { get; }
    }
}
