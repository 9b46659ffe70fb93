using System.Collections.Generic;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents latest sendo settings.
    /// </summary>
    public interface ISendToSettingsRepository
    {
        /// <summary>
        /// Remembers latest submission target.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        /// <param name="sendTo">User ids for recipients.</param>
        void SaveSendTo(ISignedInUser signedInUser, long courseId, IEnumerable<long> sendTo);

        /// <summary>
        /// Gets latest submission target.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <param name="courseId">Course id.</param>
        /// <returns>User ids for recipients.</returns>
        IEnumerable<long> RestoreSendTo(ISignedInUser signedInUser, long courseId);
    }
}
