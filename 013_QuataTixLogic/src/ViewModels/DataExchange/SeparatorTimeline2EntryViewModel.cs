/*
 * A divider entry in the timeline that carries only a timestamp and no document. Its text format
 * depends on how the entry's local time compares with the server's current local time.
 */
using System;
using System.Text;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SeparatorTimeline2EntryViewModel : ITimeline2EntryViewModel
    {
        public SeparatorTimeline2EntryViewModel(DateTimeOffset timestamp, ServerClock serverClock, IResourceLoader resourceLoader)
        {
            _timestamp = timestamp;
            _serverClock = serverClock;
            _resourceLoader = resourceLoader;
        }

        private readonly DateTimeOffset _timestamp;
        private readonly ServerClock _serverClock;
        private readonly IResourceLoader _resourceLoader;

        public string TimestampText
        {
            get
            {
                var t = _timestamp.ToLocalTime();
                var n = _serverClock.ServerNow.ToLocalTime();
                // Checks run from coarse to fine. A different year gives the full date and time.
                // The same year but a different day gives month, date and time. Otherwise the time
                // goes into the localized "today" format string.
                if (t.Year != n.Year)
                    return DateTimeFormatHelper.ToDateTimeString(t);
                if (t.DayOfYear != n.DayOfYear)
                    return DateTimeFormatHelper.ToMonthDateTimeString(t);
                return string.Format(System.Globalization.CultureInfo.CurrentUICulture,
                    _resourceLoader.GetString("Code_TodayTimeFormat"),
                    DateTimeFormatHelper.ToTimeString(t));
            }
        }

        /// <summary>
        /// A separator has nothing to validate.
        /// </summary>
        public void Validate()
        {
        }
    }
}
