/*
 * Carries, as one immutable object, the session, clock, submission details and display flags that
 * a submission preview is opened with. The constructor stores each argument unchanged and without
 * checks in a get-only property, so null references are passed on exactly as given.
 */
using System;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class ShowSubmissionPreviewArgs
	{
		/// <summary>
		/// Argument order differs from assignment order, but each parameter goes only to its
		/// same-named property, and expiryDate may be null.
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

		public DateTimeOffset? ExpiryDate { get; }

		public bool HideAuthor { get; }

		public RevealAnswer RevealAnswer { get; }

		public bool HasSubmitted { get; }

		public bool IsMultiSubmissionEnabled { get; }
	}
}
