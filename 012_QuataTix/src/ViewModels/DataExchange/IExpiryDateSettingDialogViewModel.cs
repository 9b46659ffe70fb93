/*
 * Contract for a dialog that sets an expiry as a date plus a time of day, with submit and cancel
 * commands. Preset commands close immediately, after 10 minutes or today.
 */
using System;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Models.Submissions;
namespace QuataTix.ViewModels.DataExchange
{
    public interface IExpiryDateSettingDialogViewModel : IDialogSource
    {
        ICommand CancelCommand { get; }
        ICommand SubmitCommand { get; }
        DateTimeOffset Date { get; set; }
        TimeSpan Time { get; set; }
        ICommand CloseImmediateCommand { get; }
        ICommand CloseAfter10MinutesCommand { get; }
        ICommand CloseTodayCommand { get; }
    }
}
