/*
 * One immutable timeline item: an id, a timestamp, an activity type, an entry type and an
 * ITimeline2EntryValue payload such as ReplyTimeline2EntryValue. The constructor does not check
 * that EntryType matches the payload's runtime type, so the two are only as consistent as the
 * caller made them.
 */
using System;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class Timeline2Entry
    {
        public Timeline2Entry(
            long id,
            DateTimeOffset timestamp,
            ActivityType activityType,
            Timeline2EntryType entryType,
            ITimeline2EntryValue entryValue)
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
