/*
 * Remembers, for each signed-in user and course, a sequence of long ids that a send-to action
 * targets.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface ISendToSettingsRepository
    {
        void SaveSendTo(ISignedInUser signedInUser, long courseId, IEnumerable<long> sendTo);
        IEnumerable<long> RestoreSendTo(ISignedInUser signedInUser, long courseId);
    }
}
