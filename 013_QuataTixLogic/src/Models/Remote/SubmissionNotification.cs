/*
 * Notice about a submission in a course, with Action fixed to Submission. SubmissionAction says
 * what happened, and SubmissionNumber identifies which submission. Expiry, HideAuthor,
 * RevealAnswer and ReplaceSubmissionNumber are nullable, so each may be absent.
 */
using System;
using QuataTix.Logic.Services.Remotes;

namespace QuataTix.Logic.Models.Remote;

public sealed class SubmissionNotification : IRemoteCourseNotification
{
    public RemoteCourseNotificationAction Action
    {
        get { return RemoteCourseNotificationAction.Submission; }
    }

    public SubmissionNotificationAction SubmissionAction { get; }

    public long SubmissionNumber { get; }

    public string SubmissionMessage { get; }

    public DateTimeOffset? Expiry { get; }

    public bool? HideAuthor { get; }

    public RevealAnswer? RevealAnswer { get; }

    public long? ReplaceSubmissionNumber { get; }

    /// <summary>
    /// Stores every argument as given, with no checks.
    /// </summary>
    public SubmissionNotification(SubmissionNotificationAction submissionAction, long submissionNumber, string submissionMessage, DateTimeOffset? expiry, bool? hideAuthor, RevealAnswer? revealAnswer, long? replaceSubmissionNumber)
    {
        this.SubmissionAction = submissionAction;

        this.SubmissionNumber = submissionNumber;

        this.SubmissionMessage = submissionMessage;

        this.Expiry = expiry;

        this.HideAuthor = hideAuthor;

        this.RevealAnswer = revealAnswer;

        this.ReplaceSubmissionNumber = replaceSubmissionNumber;
    }
}
