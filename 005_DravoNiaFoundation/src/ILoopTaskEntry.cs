/*
 * Internal contracts: an entry creates a job for a given token, and a job exposes its Task and an
 * OnCompletedAsync that asynchronously returns another ILoopTaskJob.
 */
using System.Threading;
using System.Threading.Tasks;

using DravoNia.Logging;

namespace DravoNia.Foundation
{
    interface ILoopTaskEntry
    {
        ILoopTaskJob Create( CancellationToken cancellationToken );
    }

    interface ILoopTaskJob
    {
        Task Task { get; }
        Task<ILoopTaskJob> OnCompletedAsync( CancellationToken cancellationToken );
    }
}
