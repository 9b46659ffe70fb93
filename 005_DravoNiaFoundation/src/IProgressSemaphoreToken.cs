/*
 * Disposable tokens tied to a SemaphoreSlim; the derived variant also carries an IProgress
 * reporter for TProgress values.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    public interface ISemaphoreToken : IDisposable
    {
        SemaphoreSlim Semaphore { get; }
    }

    public interface IProgressSemaphoreToken<in TProgress> : ISemaphoreToken
    {
        IProgress<TProgress> Progress { get; }
    }
}
