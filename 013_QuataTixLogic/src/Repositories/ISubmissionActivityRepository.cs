/*
 * Records, for each signed-in user and course, the DateTimeOffset when submitted files were last
 * checked, and reads that moment back.
 */
using System;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface ISubmissionActivityRepository
    {
        void SaveLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId, DateTimeOffset timestamp);
        DateTimeOffset RestoreLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId);
    }
}
