/*
 * Queues thumbnail-rendering jobs and runs them in arrival order, with a cap on how many run at
 * once. Enqueue wraps the delegate in a job. EnqueueJob then moves onto the UI thread to add the
 * job to the pending list and start a RunJob loop. A job cancelled while still pending is dropped
 * and reported as cancelled. A job cancelled after it has started has its token signalled instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
{
	/// <summary>
	/// サムネイル描画タスクを管理する。Concurrencyの同時実行上限で実行する
	/// </summary>
	public sealed class DXThumbnailTaskQueue
	{
		private readonly int _concurrency;
		private readonly List<IJob> _pendings = new List<IJob>(); // Pendng中のタスク
		private readonly HashSet<IJob> _runnings = new HashSet<IJob>(); // 実行中のタスク

		/// <summary>
		/// インスタンスを初期化します
		/// </summary>
		/// <param name="concurrency">同時実行数</param>
		public DXThumbnailTaskQueue(int concurrency)
		{
			_concurrency = concurrency;
		}

		/// <summary>
		/// Jobを実行可能ならTrueを返す
		/// </summary>
		private bool IsRunnable
		{
			get
			{
				// A concurrency of zero or less means no limit. With concurrency 2 and two jobs
				// running, this returns false.
				return (_concurrency <= 0 || _concurrency > _runnings.Count);
			}
		}

		/// <summary>
		/// Pendingのジョブを実行する。EnqueueJobが呼ばれると自動で実行されるが、Jobが完了したときに再度実行する
		/// ジョブの競合を防ぐために必ずメインスレッドから呼び出すこと
		/// </summary>
		async void RunJob()
		{
			DXImageRendererHost rendererHost = null;
			// Each RunJob call awaits its jobs one by one, so parallelism comes from separate
			// loops. With concurrency 2, the first two enqueues each start a loop. A third
			// enqueue's loop exits at once, and its job is picked up when either running loop
			// finishes a job and checks again.
			while (IsRunnable && _pendings.Count > 0)
			{
				// ここから実行する
				if (rendererHost == null)
					rendererHost = new DXImageRendererHost();
				// Taking from the front keeps first-in, first-out order.
				var job = _pendings[0];
				_pendings.RemoveAt(0);

				_runnings.Add(job);
				try
				{
					await job.RunAsync(rendererHost);
				}
				finally
				{
					_runnings.Remove(job);
				}
			}

			rendererHost?.Dispose();
		}

		/// <summary>
		/// Jobをキューに詰む
		/// </summary>
		/// <param name="job">タスク</param>
		async void EnqueueJob(IJob job)
		{
			await UIThreadDispatcher.RunAsync(() =>
			{
				// キューに追加
				_pendings.Add(job);

				// プールした順で実行する
				RunJob();
			});
		}

		/// <summary>
		/// Jobをキューに詰む
		/// </summary>
		/// <param name="func">実行する処理</param>
		/// <param name="state">実行する処理に渡す情報</param>
		/// <param name="callback">実行完了時に呼ばれるコールバック</param>
		/// <returns>キャンセラブルオブジェクトを返す</returns>
		public ICancellable Enqueue(Func<object, DXImageRendererHost, CancellationToken, Task> func, object state = null, TaskCallback callback = null)
		{
			SelfCancellableJob job = new SelfCancellableJob(func, state, callback);
			EnqueueJob(job);
			// The canceller holds the shared pending list so it can remove the job before it
			// starts.
			return new JobCanceller(job, _pendings);
		}

		/// <summary>
		/// ジョブインターフェイス
		/// </summary>
		interface IJob
		{
			Task RunAsync(DXImageRendererHost rendererHost);
		} 

		/// <summary>
		/// キャンセルをサポートした、ジョブが自身でキャンセルできるジョブクラス
		/// </summary>
		class SelfCancellableJob : IJob
		{
			private readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();
			private readonly TaskCallback _callback;
			private readonly Func<object, DXImageRendererHost, CancellationToken, Task> _func;
			private readonly object _state;

			public SelfCancellableJob(Func<object, DXImageRendererHost, CancellationToken, Task> func, object state, TaskCallback callback)
			{
				_func = func;
				_state = state;
				_callback = callback;
			}

			public async Task RunAsync(DXImageRendererHost rendererHost)
			{
				TaskCallbackArgs args;

				try
				{
					using (var cancellationTokenSource = _cancellationTokenContext.GetTokenProvider())
					{
						await _func(_state, rendererHost, cancellationTokenSource.Token);
					}

					args = new TaskCallbackArgs(false, null);
				}
				catch (OperationCanceledException)
				{
					args = new TaskCallbackArgs(true, null);
				}
				catch (Exception e)
				{
					args = new TaskCallbackArgs(false, e);
				}

				_callback?.Invoke(args);
			}

			public void Cancel()
			{
				_cancellationTokenContext.Cancel();
			}

			public void SetCanceled()
			{
				var args = new TaskCallbackArgs(true, null);
				_callback?.Invoke(args);
			}
		}

		/// <summary>
		/// ジョブをキャンセルするクラス
		/// </summary>
		class JobCanceller : ICancellable
		{
			private readonly SelfCancellableJob _job;
			private readonly List<IJob> _pendings;

			public JobCanceller(SelfCancellableJob job, List<IJob> pendings)
			{
				_job = job;
				_pendings = pendings;
			}

			public async void Cancel()
			{
				await UIThreadDispatcher.RunAsync(() =>
				{
					// Remove succeeds only while the job is still pending. In that case the job
					// will never run, so its callback is raised here.
					if (_pendings.Remove(_job))
					{
						// キャンセル
						_job.SetCanceled();
						return;
					}

					_job.Cancel();
				});
			}
		}
	}
}
