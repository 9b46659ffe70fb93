/*
 * Immutable record linking a recently submitted document to its course, submission number and
 * author. The four ids are stored as passed and exposed through get-only properties.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RecentSubmittedDocument
    {
        #region Constructors

        public RecentSubmittedDocument(long courseId, long submissionNumber, long documentId, long authorId)
        {
            CourseId = courseId;
            SubmissionNumber = submissionNumber;
            DocumentId = documentId;
            AuthorId = authorId;
        }

        #endregion

        #region Public properties

        public long CourseId { get; }

        public long SubmissionNumber { get; }

        public long DocumentId { get; }

        public long AuthorId { get; }

        #endregion
    }
}
