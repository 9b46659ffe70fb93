/*
 * Pairs a task with a LoopTaskEntry. Callers reach the task through Task, and after it finishes,
 * OnCompletedAsync hands it to the entry's HandleAndNextAsync and returns the ILoopTaskJob that
 * call yields. The generic and non-generic classes differ only in whether the task carries a
 * result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    internal sealed class LoopTaskJob<TResult> : ILoopTaskJob
    {
        private readonly LoopTaskEntry<TResult> _entry;
        private readonly Task<TResult> _task;

        public LoopTaskJob(LoopTaskEntry<TResult> entry, Task<TResult> task)
        {
            _entry = entry;
            _task = task;
        }

        public Task Task
        {
            get { return _task; }
        }

        public async Task<ILoopTaskJob> OnCompletedAsync(CancellationToken cancellationToken)
        {
            return await _entry.HandleAndNextAsync(_task, cancellationToken);
        }
    }

    internal sealed class LoopTaskJob : ILoopTaskJob
    {
        private readonly LoopTaskEntry _entry;
        private readonly Task _task;

        public LoopTaskJob(LoopTaskEntry entry, Task task)
        {
            _entry = entry;
            _task = task;
        }

        /// <summary>
        /// Returned as a plain Task so that both job kinds can be awaited the same way through
        /// ILoopTaskJob.
        /// </summary>
        public Task Task
        {
            get { return _task; }
        }

        public async Task<ILoopTaskJob> OnCompletedAsync(CancellationToken cancellationToken)
        {
            return await _entry.HandleAndNextAsync(_task, cancellationToken);
        }
    }
}
