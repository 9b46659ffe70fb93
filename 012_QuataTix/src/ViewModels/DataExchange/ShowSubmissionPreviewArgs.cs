/*
 * Bundles everything needed to show a submission preview into one object that cannot change after
 * construction: the session, screen-sharing state, server clock, submission number and message,
 * optional expiry, and flags for author hiding, answer reveal and submission state.
 */
using System;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class ShowSubmissionPreviewArgs
    {
        /// <summary>
        /// Every value is stored as passed, with no checks, so nulls and any number are accepted.
        /// </summary>
        public ShowSubmissionPreviewArgs(
            INoteSession noteSession,
            BooleanViewModel isScreenSharing,
            ServerClock serverClock,
            long submissionNumber,
            string submissionMessage,
            DateTimeOffset? expiryDate,
            bool hideAuthor,
            RevealAnswer revealAnswer,
            bool hasSubmitted,
            bool isMultiSubmissionEnabled)
        {
            NoteSession = noteSession;
            HideAuthor = hideAuthor;
            RevealAnswer = revealAnswer;
            HasSubmitted = hasSubmitted;
            IsMultiSubmissionEnabled = isMultiSubmissionEnabled;
            IsScreenSharing = isScreenSharing;
            ServerClock = serverClock;
            SubmissionNumber = submissionNumber;
            SubmissionMessage = submissionMessage;
            ExpiryDate = expiryDate;
        }

        public INoteSession NoteSession { get; }

        public BooleanViewModel IsScreenSharing { get; }

        public ServerClock ServerClock { get; }

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; }

        /// <summary>
        /// Null when no expiry is given, so code reading it must allow for that.
        /// </summary>
        public DateTimeOffset? ExpiryDate { get; }

        public bool HideAuthor { get; }

        public RevealAnswer RevealAnswer { get; }

        public bool HasSubmitted { get; }

        public bool IsMultiSubmissionEnabled { get; }
    }
}
