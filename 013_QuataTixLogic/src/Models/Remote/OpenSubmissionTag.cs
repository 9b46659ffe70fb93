using System;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// Sort key for submissions: open ones first, then those with a deadline, earliest deadline
    /// first.
    /// </summary>
    public class OpenSubmissionTag : IComparable<OpenSubmissionTag>
    {
        /// <summary>
        /// His/Her Submission Number.
        /// 今表示するしているのが何番ユーザーの提出物か。
        /// </summary>
        public long SubmissionNumber { get; }

        /// <summary>
        /// 提出物の名前。1/5のように番号。
        /// </summary>
        public string SubmissionMessage { get; set; }

        /// <summary>
        /// 提出期限。期限がないならNull.
        /// </summary>
        public DateTimeOffset? ExpiryDate { get; set; }

        /// <summary>
        /// 提出済みならTrue, 未提出ならFalse.
        /// </summary>
        public bool HasSubmitted { get; set; }

        /// <summary>
        /// Server time used for every open and remaining-time calculation here. It is settable, so
        /// results change when it is updated.
        /// </summary>
        public DateTimeOffset ServerNow { get; set; }

        public OpenSubmissionTag(long submissionNumber, string submissionMessage, DateTimeOffset? expiryDate, bool hasSubmitted, DateTimeOffset serverNow)
        {
            SubmissionNumber = submissionNumber;
            SubmissionMessage = submissionMessage;
            ExpiryDate = expiryDate;
            HasSubmitted = hasSubmitted;
            ServerNow = serverNow;
        }

        /// <summary>
        /// A submission with no expiry is always open. Otherwise it is open only while ServerNow is
        /// strictly before the expiry.
        /// </summary>
        public bool IsOpened => this.ExpiryDate == null ? true : this.ServerNow < this.ExpiryDate.Value;

        public TimeSpan TimeLeft
        {
            get
            {
                if (this.ExpiryDate == null)
                {
                    return TimeSpan.Zero;
                }
                // Never negative. For example, with an expiry at 10:00 and ServerNow at 09:45 it
                // gives 15 minutes, and at 10:05 it gives zero.
                return this.ServerNow >= this.ExpiryDate.Value ? TimeSpan.Zero : this.ExpiryDate.Value - this.ServerNow;
            }
        }

        /// <summary>
        /// other must not be null, since it is dereferenced without a check.
        /// </summary>
        public int CompareTo(OpenSubmissionTag other)
        {
            if (this.IsOpened && !other.IsOpened)
            {
                // this is Opened, other is Closed.
                return -1;
            }
            if (!this.IsOpened && other.IsOpened)
            {
                // this is Closed, other is Opened.
                return 1;
            }

            // Both sides are open or both are closed. A missing deadline sorts after any deadline.
            if (this.ExpiryDate == null && other.ExpiryDate == null)
            {
                return 0;
            }
            if (this.ExpiryDate != null && other.ExpiryDate == null)
            {
                return -1;
            }
            if (this.ExpiryDate == null)
            {
                return 1;
            }
            // Order by = Expiry Date
            return this.ExpiryDate.Value.ToLocalTime().CompareTo(other.ExpiryDate.Value.ToLocalTime());
        }
    }
}
