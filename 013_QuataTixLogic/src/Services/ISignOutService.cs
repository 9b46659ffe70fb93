/*
 * Signs out and handles pending sync work. Callers can suspend and resume the synchronizer, upload
 * all dirty notes with progress reports, list notes in version conflict and finish an
 * impersonation. The interface also inherits sign-in status.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Publishes;

namespace QuataTix.Logic.Services
{
    public interface ISignOutService : ISignInStatusKnown
    {
        Task SignOutAsync();

        Task SuspendSynchronizerAsync();
        void ResumeSynchronizer();

        Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> noteUploadProgress);
        Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken);

        Task FinishImpersonationAsync();
    }
}
