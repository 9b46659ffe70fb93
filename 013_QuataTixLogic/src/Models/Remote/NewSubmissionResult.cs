/*
 * Immutable result of creating a submission. It holds the server clock, the assigned submission
 * number and message, an optional expiry, whether the author is hidden, and the answer-reveal
 * setting, all stored unchanged by the constructor.
 */
using System;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class NewSubmissionResult
    {
        public NewSubmissionResult(
            ServerClock serverClock,
            long submissionNumber,
            string submissionMessage,
            DateTimeOffset? expiry,
            bool hideAuthor,
            RevealAnswer revealAnswer)
        {
            ServerClock = serverClock;
            SubmissionNumber = submissionNumber;
            SubmissionMessage = submissionMessage;
            Expiry = expiry;
            HideAuthor = hideAuthor;
            RevealAnswer = revealAnswer;
        }

        public ServerClock ServerClock { get; }

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; }

        /// <summary>
        /// Null means the result carries no expiry; nothing here compares it with ServerClock.
        /// </summary>
        public DateTimeOffset? Expiry { get; }

        public bool HideAuthor { get; }

        public RevealAnswer RevealAnswer { get; }
    }
}
