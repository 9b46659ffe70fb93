/*
 * Drives a dialog that picks an expiry date and time for one submission and returns the chosen
 * value as its result. ShowDialogAsync stores the session, submission number, server clock and
 * current expiry, then fills Date and Time from the expiry or from the server's current time. The
 * shortcut commands overwrite Date and Time from the server clock. SubmitAsync joins Date and Time
 * back into one local value, cancels when it matches the initial value to the minute, and
 * otherwise sends the update before completing. Releasing the dialog clears the session and
 * submission number, so a later submit does nothing.
 */
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ReactiveProperty;
using QuataTix.Logic.Services.Sessions;
using DravoNia.UI;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Logging;
using DravoNia.Foundation;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public class ExpiryDateSettingDialogViewModel : DialogSource<DateTimeOffset>, IExpiryDateSettingDialogViewModel
    {
        /// <summary>
        /// Caller-supplied progress state, held busy only around the server update in SubmitAsync.
        /// </summary>
        private readonly ProcessState _showProgressState;
        private ICourseSession _courseSession;
        private DateTimeOffset _date;
        private DateTimeOffset? _initialDateTime;
        private ServerClock _serverClock;
        private long _submissionNumber;
        private TimeSpan _time;

        public ExpiryDateSettingDialogViewModel(ISafeCommandFactory safeCommandFactory, ProcessState showProgressState)
        {
            _showProgressState = showProgressState;

            // All five commands share this one processing state, which is separate from
            // _showProgressState.
            var processState = new ProcessState();
            CancelCommand = safeCommandFactory.FromSyncHandler(processState, base.Cancel);
            SubmitCommand = safeCommandFactory.FromAsyncHandler(processState, SubmitAsync);
            CloseImmediateCommand = safeCommandFactory.FromSyncHandler(processState, () =>
            {
                // The clock is only set by ShowDialogAsync, so before the dialog is shown the
                // shortcuts do nothing.
                if (_serverClock == null) return;
                SetDateTime(_serverClock.ServerNow);
            });
            CloseAfter10MinutesCommand = safeCommandFactory.FromSyncHandler(processState, () =>
            {
                if (_serverClock == null) return;
                SetDateTime(_serverClock.ServerNow.ToLocalTime() + TimeSpan.FromMinutes(10));
            });
            CloseTodayCommand = safeCommandFactory.FromSyncHandler(processState, () =>
            {
                if (_serverClock == null) return;
                // Builds 22:00 on today's local date: a server time of 15:20 local gives 22:00 the
                // same day, and after 22:00 the result is earlier than now.
                var now = _serverClock.ServerNow.ToLocalTime();
                SetDateTime(new DateTimeOffset(new DateTime(now.Year, now.Month, now.Day, 22, 0, 0, DateTimeKind.Local)));
            });
        }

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

        private void SetDateTime(DateTimeOffset dateTime)
        {
            // Splits the value into the local calendar date, stamped with the zone's base offset
            // whatever the daylight-saving state, and the local time of day with seconds.
            // SubmitAsync uses only the hours and minutes of Time.
            var date = dateTime.ToLocalTime();
            Date = new DateTimeOffset(date.DateTime, TimeZoneInfo.Local.BaseUtcOffset);
            Time = date.TimeOfDay;
        }

        public async Task<DialogResult<DateTimeOffset>> ShowDialogAsync(ICourseSession courseSession, long submissionNumber, ServerClock serverClock, DateTimeOffset? expiryDate)
        {
            return await ShowDialogAsync(() =>
            {
                _courseSession = courseSession;
                _submissionNumber = submissionNumber;
                _serverClock = serverClock;
                _initialDateTime = expiryDate;
                SetDateTime(_initialDateTime ?? serverClock.ServerNow);
            });
        }

        protected override Task OnReleaseDialogAsync()
        {
            // With these cleared, the guard in SubmitAsync fails, so a submit after release sends
            // nothing.
            _courseSession = null;
            _submissionNumber = 0;
            return Task.FromResult(0);
        }

        private async Task SubmitAsync()
        {
            if (_courseSession != null && _submissionNumber != 0)
            {
                // Seconds are dropped, so a Time of 14:05:42 becomes 14:05:00 local on the chosen
                // date.
                var dateTime = new DateTimeOffset(new DateTime(Date.Year, Date.Month, Date.Day, Time.Hours, Time.Minutes, 0, DateTimeKind.Local));

                // initial値と比較して変わらないなら更新しない
                if (_initialDateTime != null
                    && _initialDateTime.Value.Year == dateTime.Year
                    && _initialDateTime.Value.Month == dateTime.Month
                    && _initialDateTime.Value.Day == dateTime.Day
                    && _initialDateTime.Value.Hour == dateTime.Hour
                    && _initialDateTime.Value.Minute == dateTime.Minute)
                {
                    // For example, an initial 14:05:30 and a chosen 14:05 match to the minute, so
                    // the dialog is cancelled without calling the server.
                    Cancel();
                    return;
                }

                await SubmitAsync(async token =>
                {
                    // The lambda returns the submitted value for the base SubmitAsync only after
                    // the server update has completed without throwing.
                    using (_showProgressState.BeginProcessing())
                    {
                        await _courseSession.UpdateExpiryDateInSubmissionAsync(_submissionNumber, dateTime, token);

                    }
                    return dateTime;
                });
            }
        }
    }
}
