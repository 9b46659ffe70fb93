/*
 * Wraps one remote submission headline as a list row. It exposes the headline's state for binding
 * and raises change notifications when that state is mutated. The collection view model calls
 * NotifySubmitted and UpdateHeadline, and UpdateTime advances the server time. Each change writes
 * to the shared RemoteSubmissionHeadline first and then raises the properties that derive from it.
 * IsLastItem and Headline.IsLegacyCurrentSubmission decide whether the row can be deleted, and
 * EnableChanged tells the list to re-check that.
 */
using System;
using System.Globalization;
using DravoNia.Compat;
using QuataTix.Models.Remote;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using Windows.Globalization.DateTimeFormatting;

// ReSharper disable once CheckNamespace
namespace QuataTix.ViewModels.DataExchange
{
    public class SubmissionHeadlineViewModel : BindableBase , ICompatListItem , ICompatListItemEventSource , IHeaderedItem , IOpenableItem
    {
        private readonly IResourceLoader _resourceLoader;

        private string _headerText;

        private bool _withHeader;

        private bool _isLastItem;

        private bool _isSelected;


        public SubmissionHeadlineViewModel(IResourceLoader resourceLoader , ServerClock serverClock , RemoteSubmissionHeadline headline)
        {
            _resourceLoader = resourceLoader;

            ServerClock = serverClock;
            Headline    = headline;
        }


        /// <summary>
        /// A blank or whitespace message falls back to the headline timestamp, formatted as hour
        /// and minute.
        /// </summary>
        public string Text
        {
            get
            {
                var message = Headline.SubmissionMessage;
                return string.IsNullOrWhiteSpace(message)
                           ? new DateTimeFormatter("hour minute").Format(Headline.Timestamp)
                           : message;
            }
        }

        public bool HasHeader
        {
            get
            {
                return _withHeader;
            }
            set
            {
                SetProperty(ref _withHeader , value);
            }
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                SetProperty(ref _headerText , value);
            }
        }

        public bool IsEnabled(CompatListViewMode mode)
        {
            // Delete mode, which editing the list enters, disables rows that cannot be deleted,
            // namely legacy current submissions and the last item. Other modes always enable the row.
            if (mode.SelectionMode == CompatListViewSelectionMode.SingleSelectDelete && !CanDeleting) return false;
            return true;
        }

        /// <summary>
        /// Both conditions feed IsEnabled in delete mode.
        /// </summary>
        private bool CanDeleting => !Headline.IsLegacyCurrentSubmission && !IsLastItem;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected , value);
            }
        }

        /// <summary>
        /// EnableChanged fires only when the value actually changes, so the list re-queries
        /// IsEnabled. Without it the former last row would keep its old enabled state.
        /// </summary>
        public bool IsLastItem
        {
            get
            {
                return _isLastItem;
            }
            set
            {
                if (SetProperty(ref  _isLastItem , value))
                {
                    EnableChanged?.Invoke(this , EventArgs.Empty);
                }
            }
        }


        public ServerClock ServerClock
        {
            get;
        }


        public RemoteSubmissionHeadline Headline
        {
            get;
        }

        public bool IsOpened => Headline.IsOpened;

        public bool IsReveal => Headline.IsReveal;

        public bool HasExclamation => Headline.HasExclamation;

        public bool HasSubmitted => Headline.HasSubmitted;

        public bool WasSubmittedOnTime => Headline.WasSubmittedOnTime;


        /// <summary>
        /// Null when the headline is closed or has no expiry. Each band shows the whole-unit
        /// component. For 1 day 3 hours, TotalDays is 1.125, which is above 1, so DaysLeft shows 1.
        /// Exactly one day gives DayLeft. 90 minutes gives HoursLeft with 1. 59 minutes 30 seconds
        /// gives MinutesLeft with 59. Under a minute shows seconds.
        /// </summary>
        public string TimeLeftText
        {
            get
            {
                if (!Headline.IsOpened || Headline.ExpiryDate == null) return null;

                var timeLeft = Headline.TimeLeft;
                if (timeLeft.TotalDays             > 1.0) return string.Format(CultureInfo.CurrentUICulture , _resourceLoader.GetString("Code_DaysLeft")    , timeLeft.Days);
                if (timeLeft.TotalDays             >= 1.0) return string.Format(CultureInfo.CurrentUICulture , _resourceLoader.GetString("Code_DayLeft")     , timeLeft.Days);
                if (timeLeft.TotalHours            > 1.0) return string.Format(CultureInfo.CurrentUICulture , _resourceLoader.GetString("Code_HoursLeft")   , timeLeft.Hours);
                if (timeLeft.TotalHours            >= 1.0) return string.Format(CultureInfo.CurrentUICulture , _resourceLoader.GetString("Code_HourLeft")    , timeLeft.Hours);
                if (timeLeft.TotalMinutes          >= 1.0) return string.Format(CultureInfo.CurrentUICulture , _resourceLoader.GetString("Code_MinutesLeft")  , timeLeft.Minutes);
                return string.Format(CultureInfo.CurrentUICulture , _resourceLoader.GetString("Code_SecondsLeft")  , timeLeft.Seconds);
            }
        }


        /// <summary>
        /// Only open headlines are advanced, so closed ones stop refreshing. IsOpened is re-read
        /// after ServerNow is set to catch the moment it expires.
        /// </summary>
        public void UpdateTime(DateTimeOffset serverNow)
        {
            if (!Headline.IsOpened) return;

            Headline.ServerNow = serverNow;

            OnPropertyChanged(() => TimeLeftText);

            if (!Headline.IsOpened)
            {
                // 時間切れになった際は、リスト最大数を更新する必要がある
                OnPropertyChanged(() => IsOpened);
            }
        }

        /// <summary>
        /// Records the submission on the headline and refreshes the three state flags that depend
        /// on it.
        /// </summary>
        public void NotifySubmitted(DateTimeOffset timestamp)
        {
            Headline.HasSubmitted = true;
            Headline.SubmitDate   = timestamp;

            OnPropertyChanged(() => HasExclamation);
            OnPropertyChanged(() => WasSubmittedOnTime);
            OnPropertyChanged(() => HasSubmitted);
        }

        /// <summary>
        /// A null argument leaves that field unchanged. A new expiry affects open state, the
        /// warning, on-time status, the countdown and the text, so all of them are raised.
        /// HideAuthor raises no property change here. The result is true only when expiry was
        /// given, which tells the caller to re-sort.
        /// </summary>
        public bool UpdateHeadline(string submissionMessage , DateTimeOffset? expiry , bool? hideAuthor , RevealAnswer? revealAnswer)
        {
            if (submissionMessage != null)
            {
                Headline.SubmissionMessage = submissionMessage;
                OnPropertyChanged(() => Text);
            }

            if (expiry != null)
            {
                Headline.ExpiryDate = expiry.Value;
                OnPropertyChanged(() => IsOpened);
                OnPropertyChanged(() => HasExclamation);
                OnPropertyChanged(() => WasSubmittedOnTime);
                OnPropertyChanged(() => TimeLeftText);
                OnPropertyChanged(() => Text);
            }

            if (hideAuthor != null)
            {
                Headline.HideAuthor = hideAuthor.Value;
            }

            if (revealAnswer != null)
            {
                Headline.RevealAnswer = revealAnswer.Value;
                OnPropertyChanged(() => IsReveal);
            }

            return expiry != null;
        }

        public event EventHandler EnableChanged;
    }
}
