using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using System.Threading;
using QuataTix.Models.Publishes;

namespace QuataTix.Services 
{
    /// <summary>
    /// Behaviors related to sign out and read-only session.
    /// </summary>
    public interface ISignOutService : ISignInStatusKnown
    {
        /// <summary>
        /// Attempts to sign out.
        /// </summary>
        /// <returns>Operation</returns>
        Task SignOutAsync();

        /// <summary>
        /// Suspends synchronizer task.
        /// </summary>
        /// <returns>Synchronizer service operation.</returns>
        Task SuspendSynchronizerAsync();

        /// <summary>
        /// Resumes synchronizer task.
        /// </summary>
        void ResumeSynchronizer();

        /// <summary>
        /// Attempts to upload all dirty updated notes.
        /// </summary>
        /// <remarks>
        /// Throws InvalidOperationException.
        /// </remarks>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <param name="noteUploadProgress">Message to display backgrouond task node.</param>
        /// <returns>
        /// <c>false</c> if no dirty note or no signed in user or background process.
        /// <c>true</c> if some of the notes have been updated.
        /// </returns>
        Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> noteUploadProgress);

        /// <summary>
        /// Enumerates all conflicted notes.
        /// </summary>
        /// <remarks>
        /// Throws InvalidOperationException.
        /// </remarks>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Gets conflicted notes.</returns>
        Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Discards impersonation.
        /// </summary>
        /// <returns>Operation.</returns>
        Task FinishImpersonationAsync();
    }
}
