/*
 * Implements IExpiryDateSettingDialogViewModel with bare auto-properties. Every getter returns its
 * default, so the commands and the dialog state are null and IsEnabled is false. Only Date and
 * Time have setters, so a bound picker can write values back.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.DataExchange;
using System;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ExpiryDateSettingDialogDesignViewModel : IExpiryDateSettingDialogViewModel
    {
        public IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; }
        public ICommand CancelCommand { get; }
        public ICommand SubmitCommand { get; }
        /// <summary>
        /// Starts at default(DateTimeOffset), the minimum value, until a binding sets it. Time
        /// starts at TimeSpan.Zero.
        /// </summary>
        public DateTimeOffset Date { get; set; }
        public TimeSpan Time { get; set; }
        public ICommand CloseImmediateCommand { get; }
        public ICommand CloseAfter10MinutesCommand { get; }
        public ICommand CloseTodayCommand { get; }
    }
}
