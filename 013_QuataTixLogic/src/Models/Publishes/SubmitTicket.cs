/*
 * Ticket for submitting a card clip to a course, optionally carrying a submission tag whose number
 * it exposes. The success message depends on the tag. A non-empty tag message fills the
 * "Code_SubmittedFormat" resource; otherwise the plain "Code_Submitted" resource is returned.
 */
using System.Globalization;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Submissions;

namespace QuataTix.Logic.Models.Publishes
{
    public sealed class SubmitTicket : Ticket
    {

        private readonly SubmissionTag _submissionTag;
        
        public SubmitTicket(long remoteCourseId, CardClip document)
        {
            RemoteCourseId = remoteCourseId;
            // Without a tag, a tag with number 0 and an empty message is stored, so
            // SubmissionNumber is 0 and the plain message is used.
            _submissionTag = new SubmissionTag(0, string.Empty);
            Document = document;
        }


        public SubmitTicket(long remoteCourseId, SubmissionTag submissionTag, CardClip document)
        {
            _submissionTag = submissionTag;
            RemoteCourseId = remoteCourseId;
            Document = document;
        }

        public override TicketType TicketType
        {
            get { return TicketType.Submit; }
        }

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            if (!string.IsNullOrEmpty(_submissionTag.Message))
            {
                return string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_SubmittedFormat"), _submissionTag.Message);
            }

            return resourceLoader.GetString("Code_Submitted");
        }
        
        public long RemoteCourseId { get; }

        public CardClip Document { get; }

        public long SubmissionNumber => _submissionTag.Number;
    }
}
