/*
 * Immutable result of opening a new submission. It holds the server clock, the submission number
 * and its message, an optional expiry, whether authors are hidden and the answer-reveal setting,
 * all stored as passed without checks.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class NewSubmissionResult
    {
        #region Constructors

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
            // A null expiry is kept as null; this class gives it no meaning of its own.
            Expiry = expiry;
            HideAuthor = hideAuthor;
            RevealAnswer = revealAnswer;
        }

        #endregion

        #region Public properties

        public ServerClock ServerClock { get; }

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; }

        public DateTimeOffset? Expiry { get; }

        public bool HideAuthor { get; }

        public RevealAnswer RevealAnswer { get; }

        #endregion
    }
}
