/*
 * One timeline item with its id, timestamp, activity type and entry type. The type-specific data
 * sits behind ITimeline2EntryValue, such as ReplyTimeline2EntryValue, and all values are fixed at
 * construction.
 */
using System;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.Models.Remote
{
    public sealed class Timeline2Entry
    {
        public Timeline2Entry(long id, DateTimeOffset timestamp, ActivityType activityType, Timeline2EntryType entryType, ITimeline2EntryValue entryValue)
        {
            Id = id;
            Timestamp = timestamp;
            ActivityType = activityType;
            EntryType = entryType;
            EntryValue = entryValue;
        }

        public long Id { get; }

        public DateTimeOffset Timestamp { get; }

        public ActivityType ActivityType { get; }

        public Timeline2EntryType EntryType { get; }

        public ITimeline2EntryValue EntryValue { get; }
    }
}
