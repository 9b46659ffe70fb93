/*
 * Carries one submission's message, author-hiding flag, answer-reveal setting and document list as
 * read-only properties that the constructor sets once.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Models.Submissions
{
    public class SubmissionDetails
    {
        public SubmissionDetails(string submissionMessage, bool hideAuthor, RevealAnswer revealAnswer, List<SubmittedDocumentInfo> documents)
        {
            this.SubmissionMessage = submissionMessage;
            this.HideAuthor = hideAuthor;
            this.RevealAnswer = revealAnswer;
            // The list reference is stored rather than copied, so adding or removing items through
            // Documents or through the caller's list changes both.
            this.Documents = documents;

        }

        public string SubmissionMessage { get; }
        public bool HideAuthor { get; }
        public RevealAnswer RevealAnswer { get; }
        public List<SubmittedDocumentInfo> Documents { get; }
        
    }

}
