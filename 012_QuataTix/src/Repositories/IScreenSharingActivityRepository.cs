using System.Collections.Generic;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents screen sharing activity.
    /// </summary>
    public interface IScreenSharingActivityRepository
    {
        /// <summary>
        /// Remembers last sharing activity id in specific course.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        /// <param name="screenSharingId">Note share id.</param>
        void SaveLastScreenSharingId(ISignedInUser signedInUser, long courseId, string screenSharingId);

        /// <summary>
        /// Gets last restored last sharing activity id.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        /// <returns>Last screen sharing id.</returns>
        string RestoreLastScreenSharingId(ISignedInUser signedInUser, long courseId);

        /// <summary>
        /// Clears last restored last sharing activity id.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        void ClearLastScreenSharingId(ISignedInUser signedInUser, long courseId);

        /// <summary>
        /// Enums all courses and its current sharing activity.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <returns>Collection for restored course id (key) and active note share id (value).</returns>
        IEnumerable<KeyValuePair<long, string>> EnumerateLastScreenSharingId(ISignedInUser signedInUser);
    }
}
