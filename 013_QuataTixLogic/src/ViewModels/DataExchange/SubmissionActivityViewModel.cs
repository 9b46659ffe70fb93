/*
 * Wraps one submission entry of an activity list for binding. It stores the constructor values and
 * exposes them read-only. Its click command passes the submission and the author-hiding flag to a
 * caller-supplied preview callback. Selection changes are reported through a shared change source,
 * and items given the same BooleanViewModel share one selecting state.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Globalization.DateTimeFormatting;
using Windows.UI.Xaml;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SubmissionActivityViewModel : BindableBase, IActivityViewModel, IClickableViewModel, ISelectableViewModel
    {
        private readonly ChangedEventSource _changedEventSource;
        /// <summary>
        /// Held by reference and exposed through IsSelecting, so toggling it elsewhere switches
        /// selection mode for every item that received the same instance.
        /// </summary>
        private readonly BooleanViewModel _isSelecting;

        /// <summary>
        /// May be null, in which case clicking the item does nothing.
        /// </summary>
        private readonly Func<SubmissionTag, bool, Task> _submissionPreviewFunc;

        private readonly ActivityType _activityType;
        private readonly RemoteUser _from;
        private readonly DateTimeOffset _timestamp;
        private readonly SubmissionTag _submission;
        private readonly bool _isActive;
        private readonly bool _hideAuthor;

        private bool _isSelected;
        private bool _withHeader;

        public SubmissionActivityViewModel(ISafeCommandFactory safeCommandFactory, ChangedEventSource changedEventSource, BooleanViewModel isSelecting, Func<SubmissionTag, bool, Task> submissionPreviewFunc, ActivityType activityType, RemoteUser from, DateTimeOffset timestamp, SubmissionTag submission, bool isActive, bool hideAuthor)
        {
            _changedEventSource = changedEventSource;
            _isSelecting = isSelecting;

            _submissionPreviewFunc = submissionPreviewFunc;

            _activityType = activityType;
            _from = from;
            _timestamp = timestamp;
            _submission = submission;
            _isActive = isActive;
            _hideAuthor = hideAuthor;

            // A fresh ProcessState is created here for this command rather than being taken from
            // the caller.
            ClickCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), ShowPreviewAsync);
        }

        private async Task ShowPreviewAsync()
        {
            if (_submissionPreviewFunc != null)
            {
                await _submissionPreviewFunc(_submission, _hideAuthor);
            }
        }

        public string Text
        {
            get
            {
                // A message that is null, empty or only whitespace is replaced by the activity
                // time as hours and minutes in the user's regional format, so the bound text is
                // never blank.
                if (string.IsNullOrWhiteSpace(_submission.Message))
                {
                    return new DateTimeFormatter("hour minute").Format(_timestamp);
                }
                return _submission.Message;
            }
        }

        public ActivityType ActivityType
        {
            get { return _activityType; }
        }

        public RemoteUser From
        {
            get { return _from; }
        }

        public IEnumerable<RemoteUser> To
        {
            // This entry has no recipient list, so anything bound to To must accept null.
            get { return null; }
        }

        public bool IsNewItem
        {
            get { return false; }
        }

        public bool WithHeader
        {
            get { return _withHeader; }
            set { SetProperty(ref _withHeader, value); }
        }

        public DateTimeOffset Timestamp
        {
            get { return _timestamp; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        public System.Windows.Input.ICommand ClickCommand { get; private set; }

        public IBooleanViewModel IsSelecting
        {
            get { return _isSelecting; }
        }

        public bool CanSelecting
        {
            // Active entries can't be selected, because CanSelecting is the inverse of the
            // isActive constructor argument.
            get { return !_isActive; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // value again raises no PropertyChanged and does not notify the change source.
                if (SetProperty(ref _isSelected, value))
                {
                    if (_changedEventSource != null)
                    {
                        _changedEventSource.NotifyChanged();
                    }
                }
            }
        }

        public long SubmissionNumber
        {
            get { return _submission.Number; }
        }

        public bool HideAuthor
        {
            get { return _hideAuthor; }
        }

        public void Validate()
        {
        }
    }
}
