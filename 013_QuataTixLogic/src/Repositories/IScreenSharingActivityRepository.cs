/*
 * Tracks the last screen-sharing id for each signed-in user and course. Callers can save, restore
 * or clear it for one course, or enumerate every pair of course id and screen-sharing id for a
 * user.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface IScreenSharingActivityRepository
    {
        void SaveLastScreenSharingId(ISignedInUser signedInUser, long courseId, string screenSharingId);
        string RestoreLastScreenSharingId(ISignedInUser signedInUser, long courseId);

        void ClearLastScreenSharingId(ISignedInUser signedInUser, long courseId);
        IEnumerable<KeyValuePair<long, string>> EnumerateLastScreenSharingId(ISignedInUser signedInUser);
    }
}
