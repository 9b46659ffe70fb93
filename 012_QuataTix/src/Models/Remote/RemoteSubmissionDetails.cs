/*
 * Immutable details of one submission: its message, whether the author is hidden, the reveal
 * setting and the submitted documents. The properties are get-only, but holders can still modify
 * the Documents list itself.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteSubmissionDetails
    {
        public RemoteSubmissionDetails(string submissionMessage, bool hideAuthor, RevealAnswer revealAnswer, List<RemoteSubmittedDocument> documents)
        {
            this.SubmissionMessage = submissionMessage;
            this.HideAuthor = hideAuthor;
            this.RevealAnswer = revealAnswer;
            this.Documents = documents;
        }

        public string SubmissionMessage { get; }
        public bool HideAuthor { get; }
        public RevealAnswer RevealAnswer { get; }
        public List<RemoteSubmittedDocument> Documents { get; }
    }
}
