/*
 * Extension methods that render a DateTimeOffset as text through the Windows Runtime
 * DateTimeFormatter, each choosing which date and time parts appear.
 */
using Windows.Globalization.DateTimeFormatting;

namespace DravoNia.Foundation
{
    public static class DateTimeFormatHelper
    {
        public static string ToDateString(this System.DateTimeOffset dateTimeOffset)
        {
            // Each call builds a new formatter from a template naming the parts; the formatter
            // picks their order and style for the current language.
            return new DateTimeFormatter("day month year").Format(dateTimeOffset);
        }

        public static string ToDateTimeString(this System.DateTimeOffset dateTimeOffset)
        {
            return new DateTimeFormatter("day month year hour minute").Format(dateTimeOffset);
        }

        public static string ToMonthDateTimeString(this System.DateTimeOffset dateTimeOffset)
        {
            // Same as ToDateTimeString but without the year.
            return new DateTimeFormatter("day month hour minute").Format(dateTimeOffset);
        }

        public static string ToTimeString(this System.DateTimeOffset dateTimeOffset)
        {
            return new DateTimeFormatter("hour minute").Format(dateTimeOffset);
        }
    }
}
