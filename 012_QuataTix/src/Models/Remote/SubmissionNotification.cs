/*
 * An immutable submission event on a course: what happened to which numbered submission, with a
 * message. Expiry, author hiding, answer reveal and a replaced submission number are nullable and
 * stored exactly as passed, so null means the notification did not set that value.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class SubmissionNotification : IRemoteCourseNotification
    {
        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.Submission;

        public SubmissionNotificationAction SubmissionAction { get; }

        public long SubmissionNumber { get; }

        public string SubmissionMessage { get; }

        public DateTimeOffset? Expiry { get; }

        public bool? HideAuthor { get; }

        public RevealAnswer? RevealAnswer { get; }

        public long? ReplaceSubmissionNumber { get; }

        public SubmissionNotification(
            SubmissionNotificationAction submissionAction,
            long submissionNumber,
            string submissionMessage,
            DateTimeOffset? expiry,
            bool? hideAuthor,
            RevealAnswer? revealAnswer,
            long? replaceSubmissionNumber)
        {
            SubmissionAction = submissionAction;
            SubmissionNumber = submissionNumber;
            SubmissionMessage = submissionMessage;
            Expiry = expiry;
            HideAuthor = hideAuthor;
            RevealAnswer = revealAnswer;
            ReplaceSubmissionNumber = replaceSubmissionNumber;
        }
    }
}
