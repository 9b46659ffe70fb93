using System;

namespace DravoNia.Foundation
{
    /// <summary>
    /// A listener's registration with a progress context: reports go to every listener of its key,
    /// and Dispose removes this listener.
    /// </summary>
    public interface IProgressDistributer<in TProgress> : IProgress<TProgress>, IDisposable
    {
    }

    public sealed partial class ProgressSemaphoreContext<TKey, TProgress>
    {
        /// <summary>
        /// A listener's registration with this context's progress side.
        /// </summary>
        public interface IProgressDistributer : IProgress<TProgress>, IDisposable
        {
        }
    }
}
