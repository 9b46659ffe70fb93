using System;
using DravoNia.Foundation;
using Windows.Data.Json;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// 提出一覧のヘッドラインのうちの１つのまとめクラス。
    /// </summary>
    public class OpenSubmissionTag : IComparable<OpenSubmissionTag>
    {
        #region Constructors

        /// <summary>
        /// ServerNow is the server's time at creation, so IsOpened and TimeLeft compare against it
        /// and not the device clock.
        /// </summary>
        public OpenSubmissionTag(
            long submissionNumber,
            string submissionMessage,
            DateTimeOffset? expiryDate,
            bool hasSubmitted,
            DateTimeOffset serverNow)
        {
            SubmissionNumber = submissionNumber;
            SubmissionMessage = submissionMessage;
            ExpiryDate = expiryDate;
            HasSubmitted = hasSubmitted;
            ServerNow = serverNow;
        }

        #endregion

        #region Public properties

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; set; }

        public DateTimeOffset? ExpiryDate { get; set; }

        public bool HasSubmitted { get; set; }

        public DateTimeOffset ServerNow { get; set; }

        /// <summary>
        /// With no deadline a tag is always opened, otherwise it closes exactly at ExpiryDate.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                if (!ExpiryDate.HasValue) { return true; }
                return ServerNow < ExpiryDate.Value;
            }
        }

        public TimeSpan TimeLeft
        {
            get
            {
                // Never negative: no deadline or a passed one gives zero, for example 10:00 now
                // and a 10:30 deadline gives 30 minutes.
                if (!ExpiryDate.HasValue) { return TimeSpan.Zero; }
                if (ServerNow >= ExpiryDate.Value) { return TimeSpan.Zero; }
                return ExpiryDate.Value - ServerNow;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// One entry of a submissions list as the server sends it (submission_number,
        /// submission_message, expiry, submitted). Null when the entry is not an object or has no
        /// number. The tag keeps no course, so courseIdSelector has nothing to map here.
        /// </summary>
        public static OpenSubmissionTag Parse(IJsonValue value, Func<long, long> courseIdSelector, DateTimeOffset serverNow)
        {
            var entry = value.SafeGetObject();
            var submissionNumber = entry?.SafeGetNamedNullableInt64("submission_number");
            if (submissionNumber == null)
            {
                return null;
            }
            return new OpenSubmissionTag(
                submissionNumber.Value,
                entry.SafeGetNamedString("submission_message", string.Empty),
                entry.SafeGetNamedNullableDateTimeOffset("expiry"),
                entry.SafeGetNamedBoolean("submitted", false),
                serverNow);
        }

        /// <summary>
        /// Sort order is open before closed, then tags with a deadline before those without, then
        /// earliest deadline first. A null other throws.
        /// </summary>
        public int CompareTo(OpenSubmissionTag other)
        {
            // 締め切り済みが常に下。
            if (this.IsOpened && !other.IsOpened) { return -1; }
            // This check puts closed tags after open ones.
            if (!this.IsOpened && other.IsOpened) { return 1; }

            // 無期限枠が常に下。
            if (!this.ExpiryDate.HasValue && !other.ExpiryDate.HasValue) { return 0; }
            // This check and the next one put tags without deadlines last.
            if (this.ExpiryDate.HasValue && !other.ExpiryDate.HasValue) { return -1; }
            if (!this.ExpiryDate.HasValue && other.ExpiryDate.HasValue) { return 1; }

            // どちらも有期限だったら締切日時の昇順
            return this.ExpiryDate.Value.ToLocalTime().CompareTo(other.ExpiryDate.Value.ToLocalTime());
        }

        #endregion
    }
}
