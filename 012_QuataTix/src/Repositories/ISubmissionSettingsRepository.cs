using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents submission listing criteria.
    /// </summary>
    public interface ISubmissionSettingsRepository
    {
        /// <summary>
        /// Saves submission preference in the course.
        /// </summary>
        /// <param name="signedInUser">Targeted user.</param>
        /// <param name="courseId">Targeted course.</param>
        /// <param name="submissionNumber">Submission history number.</param>
        /// <param name="previewSettings">Preview page view mode.</param>
        void SaveSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId, long submissionNumber, SubmissionPreviewSettings previewSettings);

        /// <summary>
        /// Restore submissions preview view settings for targeted course.
        /// </summary>
        /// <param name="signedInUser">User identifier.</param>
        /// <param name="courseId">Course id.</param>
        /// <param name="submissionNumber">Submission history number.</param>
        /// <returns>Preference; when not originally set.</returns>
        SubmissionPreviewSettings RestoreSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId, long submissionNumber);
    }
}
