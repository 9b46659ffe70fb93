/*
 * Client-side view of submissions. RemoteSubmissionDetails holds one submission's message, reveal
 * setting and documents. RemoteSubmissionHeadline derives display state (open, reveal, overdue
 * marker, time left) from its dates, compared against a server-time value. SubmissionList bundles
 * a page of headlines with paging flags and a ServerClock. Because ServerNow is settable, callers
 * can refresh a headline's derived state without rebuilding it. Headlines sort with open ones
 * first in ascending order and closed ones newest first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace QuataTix.Logic.Models.Remote
{
    public sealed class RemoteSubmissionDetails
    {
        public string SubmissionMessage { get; }
        public bool HideAuthor { get; }
        public RevealAnswer RevealAnswer { get; }
        public List<RemoteSubmittedDocument> Documents { get; }

        public RemoteSubmissionDetails(string submissionMessage, bool hideAuthor, RevealAnswer revealAnswer, List<RemoteSubmittedDocument> documents)
        {
            this.SubmissionMessage = submissionMessage;
            this.HideAuthor = hideAuthor;
            this.RevealAnswer = revealAnswer;
            this.Documents = documents;
        }
    }

    public class RemoteSubmissionHeadline : IComparable<RemoteSubmissionHeadline>
    {
        /// <summary>
        /// Fixed at construction; only HasExclamation reads it, and teachers never get the marker.
        /// </summary>
        private readonly bool _isTeacher;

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

        /// <summary>
        /// Legacy current submissions count as open whatever their dates. Otherwise a submission
        /// without an expiry is closed, and one with an expiry stays open up to and including that
        /// instant in server time.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                if (this.IsLegacyCurrentSubmission)
                {
                    return true;
                }

                if (!this.ExpiryDate.HasValue)
                {
                    return false;
                }

                return this.ServerNow <= this.ExpiryDate.Value;
            }
        }
            
        public bool IsReveal
        {
            get
            {
                switch(this.RevealAnswer)
                {
                case RevealAnswer.Yes: return true;

                // Depends on IsOpened, so because ServerNow is settable, this turns true once
                // ServerNow passes ExpiryDate.
                case RevealAnswer.YesIfClosed:
                    return !this.IsOpened;

                default: return false;
                }
            }
        }
        /// <summary>
        /// True only for non-teachers on a submission with an expiry that they have not submitted;
        /// it does not check whether the expiry has passed.
        /// </summary>
        public bool HasExclamation
        {
            get
            {
                if (_isTeacher)
                {
                    return false;
                }

                if (!this.ExpiryDate.HasValue)
                {
                    return false;
                }

                return !this.HasSubmitted;
            }
        }

        /// <summary>
        /// Requires an expiry, the submitted flag and a submit date; a submit date equal to the
        /// expiry still counts as on time.
        /// </summary>
        public bool WasSubmittedOnTime
        {
            get
            {
                if(!this.ExpiryDate.HasValue)
                {
                    return false;
                }

                if(!this.HasSubmitted)
                {
                    return false;
                }
                
                if(!this.SubmitDate.HasValue)
                {
                    return false;
                }

                return this.ExpiryDate.Value >= this.SubmitDate.Value;
            }
        }

        /// <summary>
        /// Sort key used by CompareTo: the expiry when there is one, otherwise the creation date.
        /// </summary>
        public DateTimeOffset Timestamp => this.ExpiryDate ?? this.CreationDate;

        /// <summary>
        /// Zero when there is no expiry or once ServerNow reaches it. For example, an expiry of
        /// 10:30 with ServerNow at 10:00 gives 30 minutes.
        /// </summary>
        public TimeSpan TimeLeft
        {
            get
            {
                if(!this.ExpiryDate.HasValue)
                {
                    return TimeSpan.Zero;
                }

                if(this.ServerNow >= this.ExpiryDate.Value)
                {
                    return TimeSpan.Zero;
                }

                return this.ExpiryDate.Value - this.ServerNow;
            }
        }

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

        public int CompareTo(RemoteSubmissionHeadline other)
        {
            // Both keys are moved to local time so that the same-day test below uses the local
            // calendar day.
            var someTimestamp = this.Timestamp.ToLocalTime();
            var otherTimestamp = other.Timestamp.ToLocalTime();

            if(this.IsOpened && other.IsOpened)
            {
                return someTimestamp.CompareTo(otherTimestamp); // aligned order
            }

            if(this.IsOpened)
            {
                return -1; // current submission in first
            }

            if(other.IsOpened)
            {
                return 1; // current submission in first
            }

            // Among closed submissions on the same local day, ones with an expiry sort before ones
            // without; when both or neither have one, the descending comparison below decides.
            if(someTimestamp.Day == otherTimestamp.Day && someTimestamp.Month == otherTimestamp.Month && someTimestamp.Year == otherTimestamp.Year)
            {
                if (this.ExpiryDate.HasValue)
                {
                    if (!other.ExpiryDate.HasValue)
                    {
                        return -1;
                    }
                }

                if (!this.ExpiryDate.HasValue)
                {
                    if (other.ExpiryDate.HasValue)
                    {
                        return 1;
                    }
                }
            }
            // Closed submissions on different days, or tied on having an expiry, sort newest
            // first: a key on day 5 comes before one on day 3.
            return otherTimestamp.CompareTo(someTimestamp); // reverse order
        }
    }

    /// <summary>
    /// 現在の「ごんぼっくす」表示対象を表現する
    /// </summary>
    public class SubmissionList
    {
        public bool IsLatest { get; }
        public bool IsOldest { get; }
        public ServerClock ServerClock { get; }
        public List<RemoteSubmissionHeadline> Headlines { get; }
        public long? LastSubmissionNumber { get; }

        public SubmissionList(bool isLatest, bool isOldest, ServerClock serverClock, List<RemoteSubmissionHeadline> headlines, long? lastSubmissionNumber)
        {
            this.IsLatest = isLatest;
            this.IsOldest = isOldest;
            this.ServerClock = serverClock;
            this.Headlines = headlines;
            this.LastSubmissionNumber = lastSubmissionNumber;
        }
    }
}
