/*
 * Adapts one assignment timeline entry for display, exposing its expiry, message, author name and
 * whether the author is a teacher. Each property reads the entry value when it is accessed rather
 * than caching it. The timestamp text is computed against the server clock's current time on each
 * read, so the same entry shows different text as time passes.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	/// <summary>
	/// 課題ビューの時間割エントリーを表す ViewModel を表します。
	/// </summary>
	public sealed class AssignmentTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel
	{
		AssignmentTimeline2EntryValue _entryValue;
		IResourceLoader _resourceLoader;
		ServerClock _serverClock;
		DateTimeOffset _timestamp;

		/// <summary>
		/// <see cref="AssignmentTimeline2EntryViewModel"/> クラスの新しいインスタンスを作成します。
		/// </summary>
		public AssignmentTimeline2EntryViewModel(long timelineId, DateTimeOffset timestamp, ActivityType activityType, AssignmentTimeline2EntryValue entryValue, bool isNewItem, ServerClock serverClock, IResourceLoader resourceLoader)
		{
			// The raw timestamp is kept and only turned into text on demand, so the text is always
			// relative to the server time at the moment it is read.
			_timestamp = timestamp;
			_entryValue = entryValue;
			_serverClock = serverClock;
			_resourceLoader = resourceLoader;

			this.TimelineId = timelineId;
			this.ActivityType = activityType;
			this.IsNewItem = isNewItem;
		}

		/// <summary>
		/// 課題の期限の文字列表現を取得します。
		/// </summary>
		public string ExpiryDateText
		{
			get
			{
				DateTimeOffset? expiry = _entryValue.Expiry;
				// An entry with no expiry yields null rather than an empty string, so a binding
				// can tell the two cases apart.
				return expiry == null ? null : expiry.Value.ToDateTimeString();
			}
		}

		/// <summary>
		/// メッセージを取得します。
		/// </summary>
		public string Message
		{
			get { return _entryValue.Message; }
		}

		/// <summary>
		/// 作者が教師であるかどうかを示す値を取得します。
		/// </summary>
		public bool FromTeacher
		{
			// A missing resolved author makes the null-conditional comparison false, so an
			// unresolved author never counts as a teacher.
			get { return _entryValue.ResolvedAuthor?.Role == Role.Teacher; }
		}

		/// <summary>
		/// タイムスタンプの文字列表現を取得します。
		/// </summary>
		public string TimestampText
		{
			// No change notification is raised for this property, so bound text refreshes only
			// when the binding reads the value again.
			get { return TimelineHelper.GetTimestampText(_resourceLoader, _timestamp, _serverClock.ServerNow); }
		}

		/// <summary>
		/// エントリーに与えられたタイトルを取得します。
		/// </summary>
		public string Title
		{
			// The title shown is the author's display name, not a heading stored on the entry.
			get { return _entryValue.AuthorDisplayName; }
		}

		/// <summary>
		/// エントリーを区別するための ID を取得します。
		/// </summary>
		public long TimelineId { get; }

		/// <summary>
		/// このアイテムに適用されるアクティビティの種類を取得します。
		/// </summary>
		public ActivityType ActivityType { get; }

		/// <summary>
		/// このアイテムが新着のものであることを示す値を取得します。
		/// </summary>
		public bool IsNewItem { get; }

		/// <summary>
		/// 検証を行った時刻を設定します。
		/// </summary>
		public void Validate()
		{
		}
	}
}
