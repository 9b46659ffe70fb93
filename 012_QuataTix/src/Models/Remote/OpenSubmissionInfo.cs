/*
 * Immutable summary of open submissions, set once through the constructor and exposed through
 * get-only properties. It combines counts, a message, the remaining time, a completion-mark flag,
 * a tag for direct preview, the server clock and whether multiple submissions are supported.
 */
using System;

namespace QuataTix.Models.Remote
{
    public class OpenSubmissionInfo
    {
        /// <summary>
        /// Shared instance for the state where nothing is open. Both counts are zero; the message,
        /// time left, preview tag and clock are null; both flags are false. Because every property
        /// is get-only, this one instance can be handed to every caller.
        /// </summary>
        public static readonly OpenSubmissionInfo AllClosed = new OpenSubmissionInfo(
            0, 0, null, null, false, null, null, false);

        #region Public properties

        public int OpenCount { get; }

        public int UnsubmittedCount { get; }

        public string SubmissionMessage { get; }

        public TimeSpan? TimeLeft { get; }

        public bool HasCompletionCheckMark { get; }

        public OpenSubmissionTag DirectPreviewSubmissionTag { get; }

        public ServerClock ServerClock { get; }

        /// <summary>
        /// 複数提出に対応しているか
        /// </summary>
        public bool IsMultiSubmissionSupported { get; }

        #endregion

        public OpenSubmissionInfo(
            int openCount,
            int unsubmittedCount,
            string submissionMessage,
            TimeSpan? timeLeft,
            bool hasCompletionCheckMark,
            OpenSubmissionTag directPreviewSubmissionTag,
            ServerClock serverClock,
            bool isMultiSubmissionSupported)
        {
            OpenCount = openCount;
            UnsubmittedCount = unsubmittedCount;
            SubmissionMessage = submissionMessage;
            TimeLeft = timeLeft;
            HasCompletionCheckMark = hasCompletionCheckMark;
            DirectPreviewSubmissionTag = directPreviewSubmissionTag;
            ServerClock = serverClock;
            IsMultiSubmissionSupported = isMultiSubmissionSupported;
        }
    }
}
