/*
 * Holds one submission's message, author-hiding flag, reveal-answer setting and document list, all
 * set once at construction.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Submissions
{
    public class SubmissionDetails
    {
        public SubmissionDetails(string submissionMessage, bool hideAuthor, QuataTix.Models.Remote.RevealAnswer revealAnswer, List<SubmittedDocumentInfo> documents)
        {
            SubmissionMessage = submissionMessage;
            HideAuthor = hideAuthor;
            RevealAnswer = revealAnswer;
            Documents = documents;
        }

        public string SubmissionMessage { get; }

        public bool HideAuthor { get; }

        public QuataTix.Models.Remote.RevealAnswer RevealAnswer { get; }

        /// <summary>
        /// The caller's list is stored without copying, so later changes to that list show here.
        /// </summary>
        public List<SubmittedDocumentInfo> Documents { get; }
    }
}
