/*
 * One page of submission headlines with flags for whether it reaches the newest or the oldest end,
 * the server clock and the last submission number.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public class SubmissionList
    {
        public SubmissionList(
            bool isLatest,
            bool isOldest,
            ServerClock serverClock,
            List<RemoteSubmissionHeadline> headlines,
            long? lastSubmissionNumber)
        {
            IsLatest = isLatest;
            IsOldest = isOldest;
            ServerClock = serverClock;
            Headlines = headlines;
            LastSubmissionNumber = lastSubmissionNumber;
        }

        public bool IsLatest { get; }

        public bool IsOldest { get; }

        public ServerClock ServerClock { get; }

        public List<RemoteSubmissionHeadline> Headlines { get; }

        /// <summary>
        /// Nullable, so a page can carry no last submission number.
        /// </summary>
        public long? LastSubmissionNumber { get; }
    }
}
