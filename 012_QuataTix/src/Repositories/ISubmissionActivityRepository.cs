using System;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents submission activity.
    /// </summary>
    public interface ISubmissionActivityRepository
    {
        /// <summary>
        /// Remembers last submission activity timestamp in specific course.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        /// <param name="timestamp">Timestamp.</param>
        void SaveLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId, DateTimeOffset timestamp);

        /// <summary>
        /// Gets last restored last sharing activity id.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        /// <returns>Timestamp for last saved.</returns>
        DateTimeOffset RestoreLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId);
    }
}
