/*
 * Supplies a separator row whose only content is a timestamp label, formatted in local time
 * relative to the server's current time; Validate has nothing to check.
 */
using DravoNia.Foundation;
using QuataTix.Models.Remote;
using Prism.Windows.AppModel;
using System;
using System.Globalization;

namespace QuataTix.ViewModels.DataExchange {
	public sealed class SeparatorTimeline2EntryViewModel : ITimeline2EntryViewModel {
		private readonly IResourceLoader _resourceLoader;
		private readonly ServerClock _serverClock;
		private readonly DateTimeOffset _timestamp;

		public SeparatorTimeline2EntryViewModel(DateTimeOffset timestamp, ServerClock serverClock, IResourceLoader resourceLoader) {
			this._timestamp = timestamp;
			this._serverClock = serverClock;
			this._resourceLoader = resourceLoader;
		}

		public string TimestampText {
			get {
				// Both times go to local time before comparing, so year and day limits follow the
				// device's clock.
				DateTimeOffset entryTime = this._timestamp.ToLocalTime();
				DateTimeOffset serverNowTime = this._serverClock.ServerNow.ToLocalTime();
				if(entryTime.Year != serverNowTime.Year) {
					return DateTimeFormatHelper.ToDateTimeString(entryTime);
				}
				else if(entryTime.DayOfYear != serverNowTime.DayOfYear) {
					return DateTimeFormatHelper.ToMonthDateTimeString(entryTime);
				}
				else {
					return String.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_TodayTimeFormat"), DateTimeFormatHelper.ToTimeString(entryTime));
				}
			}
		}

		public void Validate() {
		}
	}
}
