/*
 * A Submit ticket for a card clip in a remote course, optionally tagged with a SubmissionTag. The
 * tag's message and number shape the success text and SubmissionNumber.
 */
using System.Globalization;
using QuataTix.Models.Cards;
using QuataTix.Models.Submissions;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Publishes
{
    public sealed class SubmitTicket : Ticket
    {
        private readonly SubmissionTag _submissionTag;

        public SubmitTicket(long remoteCourseId, CardClip document)
        {
            RemoteCourseId = remoteCourseId;
            // Without a tag, number 0 and an empty message are used, so SubmissionNumber reads 0
            // and the success text is the plain Code_Submitted.
            _submissionTag = new SubmissionTag(0, string.Empty);
            Document = document;
        }

        public SubmitTicket(long remoteCourseId, SubmissionTag submissionTag, CardClip document)
        {
            _submissionTag = submissionTag;
            RemoteCourseId = remoteCourseId;
            Document = document;
        }

        public override TicketType TicketType => TicketType.Submit;

        public override string GetSucceededMessage(IResourceLoader resourceLoader)
        {
            // A non-empty tag message is inserted into the Code_SubmittedFormat resource,
            // formatted with the current UI culture.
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
