/*
 * Wraps an assignment timeline entry for display, showing its message, author name, expiry text
 * and timestamp text. The time-dependent properties read ServerClock.ServerNow on every get, so
 * their values reflect the moment they are read rather than the moment of construction. The
 * constructor only stores its arguments, and Validate has nothing to refresh.
 */
using QuataTix.Models.Remote;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// 課題配布情報を参照するためのビューモデルです。
    /// </summary>
    public sealed class AssignmentTimeline2EntryViewModel : BindableBase, ITimeline2EntryViewModel
    {
        private readonly AssignmentTimeline2EntryValue _entryValue;
        private readonly IResourceLoader _resourceLoader;
        private readonly ServerClock _serverClock;
        private readonly DateTimeOffset _timestamp;

        public AssignmentTimeline2EntryViewModel(long timelineId, DateTimeOffset timestamp, ActivityType activityType, AssignmentTimeline2EntryValue entryValue, bool isNewItem, ServerClock serverClock, IResourceLoader resourceLoader)
        {
            _timestamp = timestamp;
            _entryValue = entryValue;
            _serverClock = serverClock;
            _resourceLoader = resourceLoader;
            this.TimelineId = timelineId;
            this.ActivityType = activityType;
            this.IsNewItem = isNewItem;
        }

        /// <summary>
        /// Returns an empty string when the entry has no expiry. Otherwise the text depends on both
        /// the expiry and the server's current time, so reading it later can give a different
        /// result.
        /// </summary>
        public string ExpiryDateText => _entryValue.Expiry.HasValue ? TimelineHelper.GetExpiryText(_resourceLoader, _entryValue.Expiry.Value, _serverClock.ServerNow) : string.Empty;

        public string Message => _entryValue.Message;

        #region ITimeline2EntryViewModel

        /// <summary>
        /// An entry whose author could not be resolved (ResolvedAuthor is null) is treated as
        /// coming from the teacher.
        /// </summary>
        public bool FromTeacher => (_entryValue.ResolvedAuthor == null) || (_entryValue.ResolvedAuthor.Role == Role.Teacher);

        public string TimestampText => TimelineHelper.GetTimestampText(_resourceLoader, _timestamp, _serverClock.ServerNow);

        public string Title => _entryValue.AuthorDisplayName;

        public long TimelineId { get; }

        public ActivityType ActivityType { get; }

        public bool IsNewItem { get; }

        /// <summary>
        /// 課題の期限がまだ過ぎていないかどうかを取得します。
        /// </summary>
        public bool IsOpen => _entryValue.Expiry.HasValue ? (_entryValue.Expiry.Value.Subtract(_serverClock.ServerNow.ToLocalTime()) > TimeSpan.Zero) : false;

        public void Validate() { }
        #endregion
    }
}
