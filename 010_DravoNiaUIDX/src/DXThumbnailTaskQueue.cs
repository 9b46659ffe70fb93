/*
 * Runs registered thumbnail jobs on a limited number of workers that drain one shared FIFO queue.
 * Register wraps each job in a cancellable ticket, enqueues it, and starts a worker only while
 * fewer workers are running than the limit. A worker dequeues tickets until the queue is empty and
 * then leaves the running set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.DX 
{
	public sealed class DXQueuedThumbnailTaskTicket : IDisposable, IQueuedTaskHandle
	{
		public DXQueuedThumbnailTaskTicket(Func<Guid, DXImageRendererHost, CancellationToken, Task> runAsync, Guid id)
		{
			RunAsync = runAsync;
			Id = id;
			_cancellationTokenSource = new CancellationTokenSource();
		}

		public Func<Guid, DXImageRendererHost, CancellationToken, Task> RunAsync { get; }

		public Guid Id { get; }

		public CancellationToken CanecllationToken { get { return _cancellationTokenSource.Token; } }

		public void Cancel()
		{
			// Cancel after Dispose returns quietly instead of touching the disposed source, so a
			// caller holding the handle can still call it once the job has finished.
			if (_isDisposed) return;
			_cancellationTokenSource.Cancel();
		}

		public void Dispose()
		{
			_isDisposed = true;
			_cancellationTokenSource.Dispose();
		}

		private bool _isDisposed;

		private readonly CancellationTokenSource _cancellationTokenSource;
	}

    public sealed class DXThumbnailTaskQueue
    {
        public event QueuedTaskExceptionOccurredEventHandler ExceptionOccurred;

        public DXThumbnailTaskQueue(int maxTaskCount)
        {
            _maxTaskCount = maxTaskCount;
            _queue = new Queue<DXQueuedThumbnailTaskTicket>();
            _tasks = new HashSet<Guid>();
        }

        public IQueuedTaskHandle Register(Func<Guid, DXImageRendererHost, CancellationToken, Task> process, Guid id)
        {
            // Example with a limit of 2: the first two registrations each start a worker, and a
            // third is only enqueued and runs when either worker comes back to its loop. A limit
            // of zero or less never starts a worker.
            var ticket = new DXQueuedThumbnailTaskTicket(process, id);

            // 処理キューに加える
            _queue.Enqueue(ticket);

            // 現在実行中のタスク数が、指定した同時実行タスク数を下回っていたら実行する
            if (_tasks.Count < _maxTaskCount)
            {
                // 実行タスク識別子を振る
                var taskId = Guid.NewGuid();

                // 実行中のタスク集合に含める
                _tasks.Add(taskId);

                // 実行する
                Process(taskId);
            }

            return ticket;
        }

        /// <summary>
        /// キューされた処理集合から処理を取り出し非同期実行する
        /// </summary>
        private async void Process(Guid taskId) {
            DXImageRendererHost renderer = null;

            try {
                // キューに処理が残っている限り
                while (_queue.Count > 0) {
                    // レンダリングホストを作成する
                    renderer?.Dispose();
                    // Each ticket gets a fresh renderer host; the previous one is disposed first,
                    // and the last one is disposed in finally.
                    renderer = new DXImageRendererHost();

                    // キューから処理をひとつ取り出す
                    using (var ticket = _queue.Dequeue()) {
                        // Cancellation is swallowed and other exceptions go to ExceptionOccurred,
                        // so one failing ticket does not stop the worker. A ticket cancelled while
                        // still queued is still run, with an already-cancelled token.
                        try {
                            // 処理を実行する
                            await ticket.RunAsync(ticket.Id, renderer, ticket.CanecllationToken);
                        }
                        catch (OperationCanceledException) {
                            // しかたない
                        }
                        catch (Exception ex) {
                            ExceptionOccurred?.Invoke(this, new QueuedTaskExceptionOccurredEventArgs(ex));
                        }
                    }
                }
            }

            // 必ず実行する
            finally {
                // このタスクの識別子を実行中のタスク集合から除外して抜ける
                renderer?.Dispose();
                // Removing the id frees a slot, so the next Register can start a new worker.
                _tasks.Remove(taskId);
            }
        }

		private readonly int _maxTaskCount;

		private readonly Queue<DXQueuedThumbnailTaskTicket> _queue;

		private readonly HashSet<Guid> _tasks;
	}
}
