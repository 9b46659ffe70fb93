/*
 * Event data pairing a submission number with the submitted document's info, both fixed at
 * construction through get-only properties.
 */
using System;
using QuataTix.Models.Submissions;

namespace QuataTix.Services.Sessions {
    public sealed class SubmitNotifiedEventArgs : EventArgs {
        public SubmitNotifiedEventArgs(long submissionNumber, SubmittedDocumentInfo documentInfo) {

            SubmissionNumber = submissionNumber;
            DocumentInfo = documentInfo;

        }

        public SubmittedDocumentInfo DocumentInfo { get; }
        public long SubmissionNumber { get; }
    }
}
