/*
 * Editable notification settings with reset, cancel and apply commands, a process state, and an
 * error highlight flag.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels
{
    public interface INotificationSettingDialogViewModel
    {
        ICommand ResetCommand { get; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }
        IProcessState ProcessState { get; }

        bool CanChangeNotificationAcceralatorSettings { get; }
        bool IsEnabled { get; set; }
        string Host { get; set; }
        /// <summary>
        /// Port, byte count and both poll intervals are exposed as strings rather than numbers.
        /// </summary>
        string Port { get; set; }
        string SendBytes { get; set; }
        string LongPollIntervalMilliseconds { get; set; }
        string ShortPollIntervalMilliseconds { get; set; }

        bool HighlightError { get; }
    }
}
