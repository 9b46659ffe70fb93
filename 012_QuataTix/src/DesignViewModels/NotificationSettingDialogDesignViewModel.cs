/*
 * Gives the notification setting dialog an empty constructor, so every property starts at its
 * default: null strings, false flags and null commands. The text fields have public setters so
 * that bound input can change them. Because they are plain auto-properties, their setters raise no
 * change notification from this class.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels
{
    public sealed class NotificationSettingDialogDesignViewModel : ValidatableBindableBase, INotificationSettingDialogViewModel
    {
        public IProcessState ProcessState { get; private set; }

        public bool CanChangeNotificationAcceralatorSettings { get; private set; }

        public bool IsEnabled { get; set; }

        public string Host { get; set; }

        public string Port { get; set; }

        /// <summary>
        /// Port, SendBytes and both poll intervals are kept as strings, so any typed text is stored
        /// here without parsing or range checks.
        /// </summary>
        public string SendBytes { get; set; }

        public string LongPollIntervalMilliseconds { get; set; }

        public string ShortPollIntervalMilliseconds { get; set; }

        public bool HighlightError { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand ApplyCommand { get; private set; }

        public ICommand ResetCommand { get; private set; }

        public NotificationSettingDialogDesignViewModel()
        {
        }
    }
}
