/*
 * Keeps SubmissionPreviewSettings for each combination of signed-in user, course and submission
 * number. Restore takes the same three keys as Save.
 */
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;

namespace QuataTix.Logic.Repositories
{
    public interface ISubmissionSettingsRepository
    {
        void SaveSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId, long submissionNumber, SubmissionPreviewSettings previewSettings);
        SubmissionPreviewSettings RestoreSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId, long submissionNumber);
    }
}
