using DravoNia.Foundation;
using Prism.Windows.AppModel;
using System;
using System.Globalization;

namespace QuataTix.ViewModels.DataExchange
{
	public static class TimelineHelper
	{
		public static string GetTimestampText(IResourceLoader resourceLoader, DateTimeOffset timestamp, DateTimeOffset now)
		{
			DateTimeOffset dateTimeOffset = timestamp.ToLocalTime();
			DateTimeOffset dateTimeOffset2 = now.ToLocalTime();
			if (dateTimeOffset.Year != dateTimeOffset2.Year)
			{
				return DateTimeFormatHelper.ToDateTimeString(dateTimeOffset);
			}
			if (dateTimeOffset.DayOfYear != dateTimeOffset2.DayOfYear)
			{
				return DateTimeFormatHelper.ToMonthDateTimeString(dateTimeOffset);
			}
			if (dateTimeOffset.Hour != dateTimeOffset2.Hour)
			{
				return DateTimeFormatHelper.ToTimeString(dateTimeOffset);
			}
			if (dateTimeOffset.Minute != dateTimeOffset2.Minute)
			{
				int num = dateTimeOffset2.Minute - dateTimeOffset.Minute;
				return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_ElapsedMinutesBeforeFormat"), new object[]
				{
					num
				});
			}
			int num2 = dateTimeOffset2.Second - dateTimeOffset.Second;
			return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_ElapsedSecondsBeforeFormat"), new object[]
			{
				num2
			});
		}

		public static string GetExpiryText(IResourceLoader resourceLoader, DateTimeOffset expiry, DateTimeOffset now)
		{
			DateTimeOffset dateTimeOffset = expiry.ToLocalTime();
			DateTimeOffset dateTimeOffset2 = now.ToLocalTime();
			if (dateTimeOffset.Year == dateTimeOffset2.Year)
			{
				return DateTimeFormatHelper.ToMonthDateTimeString(dateTimeOffset);
			}
			return DateTimeFormatHelper.ToDateString(dateTimeOffset);
		}
	}
}
