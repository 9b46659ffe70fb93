/*
 * Holds a deadline as a settable Date and a separate settable Time, with submit and cancel
 * commands and three preset close commands beside them.
 */
using DravoNia.UI;
using System;
using Windows.UI.Xaml.Data;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IExpiryDateSettingDialogViewModel : IDialogSource
    {
        ICommand CancelCommand { get; }

        ICommand SubmitCommand { get; }

        /// <summary>
        /// The date is a DateTimeOffset and the time of day a TimeSpan, so a full moment needs both
        /// values.
        /// </summary>
        DateTimeOffset Date { get; set; }

        TimeSpan Time { get; set; }

        ICommand CloseImmediateCommand { get; }

        ICommand CloseAfter10MinutesCommand { get; }

        ICommand CloseTodayCommand { get; }
    }
}
