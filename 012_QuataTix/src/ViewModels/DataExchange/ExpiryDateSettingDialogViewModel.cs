/*
 * Lets the user pick a new expiry date and time for one submission and, on submit, sends it to the
 * server through the course session; the dialog's result is the value that was sent.
 * ShowDialogAsync stores the session, submission number, server clock and original expiry date,
 * then fills the Date and Time fields. The preset commands overwrite those fields from the server
 * clock. SubmitAsync joins the two fields into one local DateTimeOffset. OnReleaseDialogAsync
 * unbinds the session and submission number.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.DataExchange
{
    public class ExpiryDateSettingDialogViewModel : DialogSource<DateTimeOffset>, IExpiryDateSettingDialogViewModel
    {
        #region Members

        /// <summary>
        /// Progress state passed in from outside; SubmitAsync holds its processing scope only while
        /// the server update runs, apart from the dialog's own command state.
        /// </summary>
        private readonly ProcessState _showProgressState;
        private ICourseSession _courseSession;
        private DateTimeOffset _date;
        /// <summary>
        /// Expiry date the dialog opened with, or null when there was none; SubmitAsync compares
        /// against it to skip unchanged submissions.
        /// </summary>
        private DateTimeOffset? _initialDateTime;
        private ServerClock _serverClock;
        /// <summary>
        /// Zero means no submission is bound: OnReleaseDialogAsync resets it to zero, and
        /// SubmitAsync then returns without doing anything.
        /// </summary>
        private long _submissionNumber;
        private TimeSpan _time;

        #endregion

        #region Constructors

        public ExpiryDateSettingDialogViewModel(ISafeCommandFactory safeCommandFactory, ProcessState showProgressState)
        {
            _showProgressState = showProgressState;

            // A single ProcessState instance is shared by all five commands built here, rather
            // than each command getting its own.
            var processState = new ProcessState();
            CancelCommand = safeCommandFactory.FromSyncHandler(
                processState,
                Cancel);
            SubmitCommand = safeCommandFactory.FromAsyncHandler(
                processState,
                SubmitAsync);
            CloseImmediateCommand = safeCommandFactory.FromSyncHandler(
                processState,
                () => 
                {
                    // The clock is only set by ShowDialogAsync, so before that the preset commands
                    // do nothing.
                    if (_serverClock == null) { return; }
                    SetDateTime(_serverClock.ServerNow);
                });
            CloseAfter10MinutesCommand = safeCommandFactory.FromSyncHandler(
                processState,
                () => 
                {
                    if (_serverClock == null) { return; }
                    // Example: a local server time of 21:55 gives 22:05, which falls on the next
                    // day.
                    SetDateTime(_serverClock.ServerNow.ToLocalTime() + TimeSpan.FromMinutes(10));
                });
            CloseTodayCommand = safeCommandFactory.FromSyncHandler(
                processState,
                () => 
                {
                    if (_serverClock == null) { return; }
                    var serverTime = _serverClock.ServerNow.ToLocalTime();
                    // Builds 22:00 local time on the server's current local day.
                    var closingTime = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 22, 0, 0);
                    SetDateTime(new DateTimeOffset(closingTime, TimeZoneInfo.Local.GetUtcOffset(closingTime)));
                });
        }

        #endregion

        #region Properties

        public ICommand CloseImmediateCommand { get; }
        public ICommand CloseAfter10MinutesCommand { get; }
        public ICommand CloseTodayCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand SubmitCommand { get; }

        public DateTimeOffset Date
        {
            get { return _date; }
            set
            {
                if (SetProperty(ref _date, value))
                {
                    Log.Debug(_date.ToString());
                }
            }
        }

        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                if (SetProperty(ref _time, value))
                {
                    Log.Debug(_time.ToString());
                }
            }
        }

        #endregion

        #region Methods

        private void SetDateTime(DateTimeOffset dateTime)
        {
            // Date keeps the calendar day with the zone's base offset, ignoring daylight saving;
            // SubmitAsync reads only its Year, Month and Day, so that offset never reaches the
            // result.
            var localDateTime = dateTime.ToLocalTime();
            Date = new DateTimeOffset(localDateTime.DateTime, TimeZoneInfo.Local.BaseUtcOffset);
            // TimeOfDay keeps the seconds, but SubmitAsync later uses only Hours and Minutes.
            Time = localDateTime.TimeOfDay;
        }

        public async Task<DialogResult<DateTimeOffset>> ShowDialogAsync(ICourseSession courseSession,
            long submissionNumber, ServerClock serverClock, DateTimeOffset? expiryDate)
        {
            var result = await ShowDialogAsync(() =>
            {
                _courseSession = courseSession;
                _submissionNumber = submissionNumber;
                _serverClock = serverClock;
                _initialDateTime = expiryDate;
                // With no stored expiry date, the fields start at the server's current time.
                var dateTime = _initialDateTime ?? serverClock.ServerNow;
                SetDateTime(dateTime);
            });
            return result;
        }

        protected override Task OnReleaseDialogAsync()
        {
            // With these cleared, a later SubmitAsync returns early until the dialog is shown
            // again.
            _courseSession = null;
            _submissionNumber = 0;
            return Task.FromResult(0);
        }

        private async Task SubmitAsync()
        {
            if (_courseSession == null ||
                _submissionNumber == 0)
            {
                return;
            }
            // Seconds are dropped, so a Time of 14:37:45 gives 14:37:00 on the chosen day. The
            // offset is then looked up for that local moment, so it follows daylight saving.
            var localDateTime = new DateTime(Date.Year, Date.Month, Date.Day, Time.Hours, Time.Minutes, 0);
            var dateTime = new DateTimeOffset(localDateTime, TimeZoneInfo.Local.GetUtcOffset(localDateTime));
            // Compares the original value's fields, in the offset it was stored with, against the
            // new local fields to the minute; on a match the dialog cancels instead of sending an
            // unchanged date.
            if (_initialDateTime != null &&
                _initialDateTime.Value.Year == dateTime.Year &&
                _initialDateTime.Value.Month == dateTime.Month &&
                _initialDateTime.Value.Day == dateTime.Day &&
                _initialDateTime.Value.Hour == dateTime.Hour &&
                _initialDateTime.Value.Minute == dateTime.Minute)
            {
                Cancel();
                return;
            }
            // The server update runs inside the progress state's processing scope, and the sent
            // value becomes the dialog result once the update completes.
            await SubmitAsync(async (token) =>
            {
                using (_showProgressState.BeginProcessing())
                {
                    await _courseSession.UpdateExpiryDateInSubmissionAsync(_submissionNumber, dateTime, token);
                }
                return dateTime;
            });
        }

        #endregion
    }
}
