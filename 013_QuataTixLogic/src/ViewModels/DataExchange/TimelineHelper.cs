/*
 * Formats a timestamp relative to now for display. It compares local-time fields from largest to
 * smallest and uses the coarsest format at which the two values differ, falling back to elapsed
 * minutes or seconds.
 */
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Globalization;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public static class TimelineHelper
    {
        public static string GetTimestampText(IResourceLoader resourceLoader, DateTimeOffset timestamp, DateTimeOffset now)
        {
            // Both values are converted to local time, so the year, day and hour comparisons
            // follow the local calendar.
            var local = timestamp.ToLocalTime();
            var localNow = now.ToLocalTime();

            if (local.Year != localNow.Year)
            {
                return DateTimeFormatHelper.ToDateTimeString(local);
            }

            // This is reached only when the years match, so comparing DayOfYear is enough to tell
            // the days apart.
            if (local.DayOfYear != localNow.DayOfYear)
            {
                return DateTimeFormatHelper.ToMonthDateTimeString(local);
            }

            if (local.Hour != localNow.Hour)
            {
                return DateTimeFormatHelper.ToTimeString(local);
            }

            // Same hour but a different minute gives the difference of the minute fields. For
            // example, 10:42 against a now of 10:45 gives 3.
            if (local.Minute != localNow.Minute)
            {
                var minutes = localNow.Minute - local.Minute;
                return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_ElapsedMinutesBeforeFormat"), minutes);
            }

            else
            {
                // Same minute gives the difference of the second fields. For example, :12 against
                // a now of :50 gives 38.
                var seconds = localNow.Second - local.Second;
                return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_ElapsedSecondsBeforeFormat"), seconds);
            }
        }
    }
}
