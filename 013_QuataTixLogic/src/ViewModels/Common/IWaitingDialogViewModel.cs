/*
 * Read-only state for a waiting dialog: a message, optional progress and a cancel command; only
 * the cancel button label can be set.
 */
using System;
using System.Windows.Input;
using DravoNia.Foundation;

namespace QuataTix.Logic.ViewModels.Common
{
    public interface IWaitingDialogViewModel
    {
        ICommand CancelCommand { get; }
        Double ProgressPercentage { get; }
        String Message { get; }
        String CancelLabel { get; set; }
        Boolean CanCancel { get; }
        Boolean HasProgressPercentage { get; }
    }
}
