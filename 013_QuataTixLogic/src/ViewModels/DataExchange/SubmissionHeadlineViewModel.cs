/*
 * Wraps one RemoteSubmissionHeadline as a bindable list item, passing its flags through and
 * deriving display text and a remaining-time label from it. The owner pushes changes through
 * UpdateTime, NotifySubmitted and UpdateHeadline. These change the headline in place and then
 * raise change notifications for the properties that read from it. A click runs through a command
 * from the safe command factory. In selection mode the click goes to the deleting callback,
 * otherwise to the selected callback. Selection mode is read from the BooleanViewModel passed in,
 * and its Value is checked at click time.
 */
using System;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using DravoNia.UI.Lite;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System.Globalization;
using System.Threading.Tasks;
using Windows.Globalization.DateTimeFormatting;
using Windows.UI.Popups;

namespace QuataTix.Logic.ViewModels.DataExchange {
    public class SubmissionHeadlineViewModel : BindableBase, IClickableViewModel, ISelectableViewModel {
        private readonly BooleanViewModel _isSelecting;
        private readonly Func<SubmissionHeadlineViewModel, Task> _onDeletingFunc;
        private readonly IResourceLoader _resourceLoader;
        private readonly Func<SubmissionHeadlineViewModel, Task> _onSelectedFunc;

        public SubmissionHeadlineViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            Func<SubmissionHeadlineViewModel, Task> onSelectedFunc,
            Func<SubmissionHeadlineViewModel, Task> onDeletingFunc,
            BooleanViewModel isSelecting,
            ServerClock serverClock,
            RemoteSubmissionHeadline headline) {
            _resourceLoader = resourceLoader;
            _onSelectedFunc = onSelectedFunc;
            _onDeletingFunc = onDeletingFunc;
            _isSelecting = isSelecting;
            ServerClock = serverClock;
            Headline = headline;

            // Each item gets its own ProcessState, so one item's running click handler does not
            // share processing state with other items.
            ClickCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), OnClickAsync, null);
        }

        private string _headerText;
        private bool _withHeader;
        private bool _isLastItem;

        /// <summary>
        /// A null, empty or whitespace message falls back to the timestamp formatted as hour and
        /// minute. The formatter is created again on every read.
        /// </summary>
        public string Text {
            get {
                var message = Headline.SubmissionMessage;
                if (string.IsNullOrWhiteSpace(message)) {
                    var shortTimeFormatter = new DateTimeFormatter("hour minute");
                    var formatted = shortTimeFormatter.Format(Headline.Timestamp);
                    return formatted;
                }
                return message;
            }
        }

        public bool WithHeader {
            get { return _withHeader; }
            set { SetProperty(ref _withHeader, value); }
        }

        public string HeaderText {
            get { return _headerText; }
            set { SetProperty(ref _headerText, value); }
        }

        public IBooleanViewModel IsSelecting {
            get { return _isSelecting; }
        }

        /// <summary>
        /// Legacy current submissions and the last item can never be selected. Because this depends
        /// on IsLastItem, the IsLastItem setter re-announces it.
        /// </summary>
        public bool CanSelecting {
            get { return !Headline.IsLegacyCurrentSubmission && !IsLastItem; }
        }

        /// <summary>
        /// Plain auto-property, so setting it raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }

        public bool IsLastItem {
            get { return _isLastItem; }
            set {
                // SetProperty returns true only when the value actually changed, so CanSelecting
                // is re-announced only on a real change.
                if (SetProperty(ref _isLastItem, value)) {
                    OnPropertyChanged("CanSelecting");
                }
            }
        }

        public ICommand ClickCommand { get; }

        public ServerClock ServerClock { get; }

        public RemoteSubmissionHeadline Headline { get; }

        /// <summary>
        /// In selection mode the click always returns here, even when the item cannot be selected,
        /// so it never falls through to the selected callback. Null callbacks are skipped.
        /// </summary>
        private async Task OnClickAsync() {
            if (_isSelecting.Value) {
                if (CanSelecting) {
                    if (_onDeletingFunc != null) {
                        await _onDeletingFunc(this);
                    }
                }
                return;
            }
            if (_onSelectedFunc != null) {
                await _onSelectedFunc(this);
            }
        }

        public bool IsOpened {
            get { return Headline.IsOpened; }
        }

        public bool IsReveal {
            get { return Headline.IsReveal; }
        }

        public bool HasExclamation {
            get { return Headline.HasExclamation; }
        }

        public bool HasSubmitted {
            get { return Headline.HasSubmitted; }
        }

        public bool WasSubmittedOnTime {
            get { return Headline.WasSubmittedOnTime; }
        }

        /// <summary>
        /// Returns null for a closed headline or one without expiry. Only the largest unit is
        /// shown, using its whole component. For example, 1 day 5 hours has TotalDays 1.2 and shows
        /// DaysLeft with 1; exactly 24 hours shows DayLeft; 3h20m shows HoursLeft with 3; 45
        /// minutes shows MinutesLeft; under a minute shows SecondsLeft.
        /// </summary>
        public string TimeLeftText {
            get {
                if (!Headline.IsOpened || !Headline.ExpiryDate.HasValue) {
                    return null;
                }

                var timeSpan = Headline.TimeLeft;
                if (timeSpan.TotalDays > 1) {
                    return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_DaysLeft"), timeSpan.Days);
                }
                if (timeSpan.TotalDays >= 1) {
                    return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_DayLeft"), timeSpan.Days);
                }

                if (timeSpan.TotalHours > 1) {
                    return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_HoursLeft"), timeSpan.Hours);
                }
                if (timeSpan.TotalHours >= 1) {
                    return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_HourLeft"), timeSpan.Hours);
                }
                if (timeSpan.TotalMinutes >= 1) {
                    return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_MinutesLeft"), timeSpan.Minutes);
                }
                return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_SecondsLeft"), timeSpan.Seconds);
            }
        }

        /// <summary>
        /// Closed headlines are ignored. IsOpened is read again after ServerNow is written, so
        /// IsOpened is announced only when this update moves the headline from open to closed.
        /// </summary>
        public void UpdateTime(DateTimeOffset serverNow) {
            if (!Headline.IsOpened) {
                return;
            }
            Headline.ServerNow = serverNow;
            OnPropertyChanged("TimeLeftText");
            if (!Headline.IsOpened) {
                OnPropertyChanged("IsOpened");
            }
        }

        /// <summary>
        /// HasExclamation and WasSubmittedOnTime are re-announced along with HasSubmitted because
        /// they are read from the headline fields written here.
        /// </summary>
        public void NotifySubmitted(DateTimeOffset timestamp) {
            Headline.HasSubmitted = true;
            Headline.SubmitDate = timestamp;
            OnPropertyChanged("HasExclamation");
            OnPropertyChanged("WasSubmittedOnTime");
            OnPropertyChanged("HasSubmitted");
        }

        /// <summary>
        /// A null argument leaves that field unchanged. A new expiry re-announces every
        /// time-dependent property, including Text. A hideAuthor change raises no notification.
        /// </summary>
        public bool UpdateHeadline(
            string submissionMessage,
            DateTimeOffset? expiry,
            bool? hideAuthor,
            RevealAnswer? revealAnswer
            ) {
            if (submissionMessage != null) {
                Headline.SubmissionMessage = submissionMessage;
                OnPropertyChanged("Text");
            }
            if (expiry.HasValue) {
                Headline.ExpiryDate = expiry.Value;
                OnPropertyChanged("IsOpened");
                OnPropertyChanged("HasExclamation");
                OnPropertyChanged("WasSubmittedOnTime");
                OnPropertyChanged("TimeLeftText");
                OnPropertyChanged("Text");
            }
            if (hideAuthor.HasValue) {
                Headline.HideAuthor = hideAuthor.Value;
            }
            if (revealAnswer.HasValue) {
                Headline.RevealAnswer = revealAnswer.Value;
                OnPropertyChanged("IsReveal");
            }
            // True only when an expiry was supplied, whatever the other arguments were.
            return expiry.HasValue;
        }
    }
}
