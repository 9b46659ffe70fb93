/*
 * Records one submission activity on a remote timeline as an IRemoteActivity. The short
 * constructor sets only the six common fields. The long one also sets expiry, submit date, the
 * submitted flag and reveal status. All fields are readonly, so an instance never changes after
 * construction.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteSubmisionActivity : IRemoteActivity
    {
        private readonly DateTimeOffset _timestamp;
        private readonly string _message;
        private readonly long _number;
        private readonly long _publisher;
        private readonly bool _isActive;
        private readonly bool _hideAuthor;
        private readonly DateTimeOffset _expiry;
        private readonly DateTimeOffset _submitDate;
        private readonly bool _hasUserSubmitted;
        /// <summary>
        /// Kept as a raw number rather than the RevealAnswer enum used by the submission headline
        /// and details classes; its values are not interpreted in this class.
        /// </summary>
        private readonly long _revealStatus;

        /// <summary>
        /// Leaves Expiry and SubmitDate at default(DateTimeOffset), HasUserSubmitted false and
        /// RevealStatus 0. Readers cannot tell these defaults apart from the same values passed to
        /// the longer overload.
        /// </summary>
        public RemoteSubmisionActivity(DateTimeOffset timestamp, string message, long number, long publisher, bool isActive, bool hideAuthor)
        {
            _timestamp = timestamp;
            _message = message;
            _number = number;
            _publisher = publisher;
            _isActive = isActive;
            _hideAuthor = hideAuthor;
        }
        public RemoteSubmisionActivity(DateTimeOffset timestamp, string message, long number, long publisher, bool isActive, bool hideAuthor,
                                       DateTimeOffset expiry, DateTimeOffset submitDate, bool hasUserSubmitted, long revealStatus)
        {
            _timestamp = timestamp;
            _message = message;
            _number = number;
            _publisher = publisher;
            _isActive = isActive;
            _hideAuthor = hideAuthor;
            _expiry = expiry;
            _submitDate = submitDate;
            _hasUserSubmitted = hasUserSubmitted;
            _revealStatus = revealStatus;
        }

        public DateTimeOffset Timestamp => _timestamp;
        public string Message => _message;
        public long Number => _number;
        public long Publisher => _publisher;
        public bool IsActive => _isActive;
        public bool HideAuthor => _hideAuthor;
        public DateTimeOffset Expiry => _expiry;
        public DateTimeOffset SubmitDate => _submitDate;
        public bool HasUserSubmitted => _hasUserSubmitted;
        public long RevealStatus => _revealStatus;
    }
}
