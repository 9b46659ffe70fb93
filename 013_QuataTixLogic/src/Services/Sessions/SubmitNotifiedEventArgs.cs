/*
 * Immutable event data carrying a submission number and the submitted document's info, both set
 * once through get-only auto-properties.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using System;
    using Models.Submissions;

    public sealed class SubmitNotifiedEventArgs : EventArgs
    {
        /// <summary>
        /// Neither argument is checked, so DocumentInfo may be null.
        /// </summary>
        public SubmitNotifiedEventArgs(long submissionNumber, SubmittedDocumentInfo documentInfo)
        {
            this.SubmissionNumber = submissionNumber;
            this.DocumentInfo = documentInfo;
        }

        public SubmittedDocumentInfo DocumentInfo { get; }

        public long SubmissionNumber { get; }
    }
}
