/*
 * A send-to dialog. SendToView lists the targets, CheckedCount, IsCheckedAll and IsCheckedAny
 * report the check state, ToggleCheckCommand changes it, and send and cancel commands sit beside a
 * ProcessState.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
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
