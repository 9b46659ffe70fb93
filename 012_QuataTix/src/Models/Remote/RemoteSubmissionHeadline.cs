/*
 * Summarizes one submission task for a list and defines its sort order. IsOpened compares
 * ExpiryDate with ServerNow, and IsReveal, TimeLeft and CompareTo build on that state. Most
 * properties are settable, so derived values are recomputed on each read and follow later changes
 * to ServerNow, ExpiryDate or HasSubmitted.
 */
using System;

namespace QuataTix.Models.Remote
{
    public class RemoteSubmissionHeadline : IComparable<RemoteSubmissionHeadline>
    {
        private readonly bool _isTeacher;

        public RemoteSubmissionHeadline(bool isTeacher, long submissionNumber, string submissionMessage, DateTimeOffset creationDate, DateTimeOffset? expiryDate, bool hasSubmitted, DateTimeOffset? submitDate, bool hideAuthor, RevealAnswer revealAnswer, DateTimeOffset serverNow)
        {
            _isTeacher = isTeacher;
            this.SubmissionNumber = submissionNumber;
            this.SubmissionMessage = submissionMessage;
            this.CreationDate = creationDate;
            this.ExpiryDate = expiryDate;
            this.HasSubmitted = hasSubmitted;
            this.SubmitDate = submitDate;
            this.HideAuthor = hideAuthor;
            this.RevealAnswer = revealAnswer;
            this.ServerNow = serverNow;
        }

        public long SubmissionNumber { get; }
        public bool IsLegacyCurrentSubmission { get; set; }
        public string SubmissionMessage { get; set; }
        public DateTimeOffset CreationDate { get; }
        public DateTimeOffset? ExpiryDate { get; set; }
        public bool HasSubmitted { get; set; }
        public DateTimeOffset? SubmitDate { get; set; }
        public bool HideAuthor { get; set; }
        public RevealAnswer RevealAnswer { get; set; }
        public DateTimeOffset ServerNow { get; set; }

        public bool IsOpened
        {
            get
            {
                // A legacy current submission is always open. Otherwise an item without an expiry
                // is closed, and an item is still open at the exact expiry instant because the
                // test is <=.
                if (this.IsLegacyCurrentSubmission) return true;
                if (this.ExpiryDate.HasValue == false) return false;
                return this.ServerNow <= this.ExpiryDate.Value;
            }
        }
        public bool IsReveal
        {
            get
            {
                switch (this.RevealAnswer)
                {
                    case RevealAnswer.Yes:
                        return true;
                    case RevealAnswer.YesIfClosed:
                        // YesIfClosed reveals the answer only once IsOpened is false, so a legacy
                        // current submission never reveals under this setting.
                        return this.IsOpened == false;
                    default:
                        return false;
                }
            }
        }
        public bool HasExclamation
        {
            get
            {
                // Teachers never get the mark. Students get it for any unsubmitted task with a
                // deadline, whether or not the deadline has passed.
                if (_isTeacher) return false;
                if (this.ExpiryDate.HasValue == false) return false;
                return this.HasSubmitted == false;
            }
        }
        public bool WasSubmittedOnTime
        {
            get
            {
                // Submitting exactly at the expiry instant counts as on time. A missing deadline
                // or a missing submit date counts as not on time.
                if (this.ExpiryDate.HasValue == false) return false;
                if (this.HasSubmitted == false) return false;
                if (this.SubmitDate.HasValue == false) return false;
                return this.ExpiryDate.Value >= this.SubmitDate.Value;
            }
        }
        public DateTimeOffset Timestamp => this.ExpiryDate ?? this.CreationDate;
        public TimeSpan TimeLeft
        {
            get
            {
                // Never negative. For example, expiry 10:00 with ServerNow 09:15 gives 45 minutes,
                // and any time at or past the expiry gives zero.
                if (this.ExpiryDate.HasValue == false) return TimeSpan.Zero;
                if (this.ServerNow >= this.ExpiryDate.Value) return TimeSpan.Zero;
                return this.ExpiryDate.Value - this.ServerNow;
            }
        }

        /// <summary>
        /// Items with a deadline come before those without. Between two deadlines the later one
        /// comes first, because right is compared to left. For example, this expiring on the 5th
        /// and other on the 7th returns 1.
        /// </summary>
        private int CompareExpiryDateTo(RemoteSubmissionHeadline other)
        {
            if (this.ExpiryDate.HasValue && other.ExpiryDate.HasValue)
            {
                var left = this.ExpiryDate.Value.ToLocalTime();
                var right = other.ExpiryDate.Value.ToLocalTime();
                return right.CompareTo(left);
            }
            else if (this.ExpiryDate.HasValue)
            {
                return -1;
            }
            else if (other.ExpiryDate.HasValue)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        private int CompareCreationDateTo(RemoteSubmissionHeadline other)
        {
            // Uses submission numbers rather than CreationDate; the higher number sorts first.
            return other.SubmissionNumber.CompareTo(this.SubmissionNumber);
        }
        private int CompareTimestampTo(RemoteSubmissionHeadline other)
        {
            int e = this.CompareExpiryDateTo(other);
            if (e != 0) return e;
            return this.CompareCreationDateTo(other);
        }

        /// <summary>
        /// Open items precede closed ones. Two open items use the reversed timestamp order, so the
        /// earliest deadline comes first and, on equal deadlines, the lower submission number comes
        /// first.
        /// </summary>
        public int CompareTo(RemoteSubmissionHeadline other)
        {
            if (this.IsOpened && other.IsOpened)
            {
                return this.CompareTimestampTo(other) * -1;
            }
            else if (this.IsOpened)
            {
                return -1;
            }
            else if (other.IsOpened)
            {
                return 1;
            }

            // Closed items are grouped by the local calendar day of Timestamp. Within one day, the
            // unreversed order puts the later deadline and the higher number first. Across days,
            // the later day comes first.
            var left = this.Timestamp.ToLocalTime();
            var right = other.Timestamp.ToLocalTime();
            if (left.Day == right.Day && left.Month == right.Month && left.Year == right.Year)
            {
                return this.CompareTimestampTo(other);
            }
            else
            {
                return right.CompareTo(left);
            }
        }
    }
}
