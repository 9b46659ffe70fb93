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
			DateTimeOffset local = timestamp.ToLocalTime();
			DateTimeOffset localNow = now.ToLocalTime();
			if (local.Year != localNow.Year)
			{
				return DateTimeFormatHelper.ToDateTimeString(local);
			}
			if (local.DayOfYear != localNow.DayOfYear)
			{
				return DateTimeFormatHelper.ToMonthDateTimeString(local);
			}
			if (local.Hour != localNow.Hour)
			{
				return DateTimeFormatHelper.ToTimeString(local);
			}
			if (local.Minute != localNow.Minute)
			{
				int minutes = localNow.Minute - local.Minute;
				return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_ElapsedMinutesBeforeFormat"), new object[]
				{
					minutes
				});
			}
			int seconds = localNow.Second - local.Second;
			return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_ElapsedSecondsBeforeFormat"), new object[]
			{
				seconds
			});
		}

		public static string GetExpiryText(IResourceLoader resourceLoader, DateTimeOffset expiry, DateTimeOffset now)
		{
			DateTimeOffset local = expiry.ToLocalTime();
			DateTimeOffset localNow = now.ToLocalTime();
			if (local.Year == localNow.Year)
			{
				return DateTimeFormatHelper.ToMonthDateTimeString(local);
			}
			return DateTimeFormatHelper.ToDateString(local);
		}
	}
}
