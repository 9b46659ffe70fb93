/*
 * Turns a WinRT operation with progress into a Task by forwarding its Progress and Completed
 * callbacks to a TaskCompletionSource, and it ties a CancellationToken to the operation's Cancel
 * method.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace QuataTix.Launcher {
  internal static class AsyncOpExtensions {
    public static async Task<TResult> AsTaskDravoNia<TResult, TProgress>(
      this IAsyncOperationWithProgress<TResult, TProgress> source,
      CancellationToken cancellationToken,
      IProgress<TProgress> progress) {
      TaskCompletionSource<TResult> tcs = new TaskCompletionSource<TResult>();

      AsyncOperationProgressHandler<TResult, TProgress> progressHandler = 
        (IAsyncOperationWithProgress<TResult, TProgress> info, TProgress progressInfo) => {
        progress.Report(progressInfo);
      };
      AsyncOperationWithProgressCompletedHandler<TResult, TProgress> completeHandler =
        (IAsyncOperationWithProgress<TResult, TProgress> info, AsyncStatus status) => {
          // Error faults the task with ErrorCode, Canceled cancels it, and Completed sets the task
          // to GetResults; the TrySet calls keep a second signal from throwing.
          switch (info.Status) {
            case AsyncStatus.Error: {
              tcs.TrySetException(info.ErrorCode);
              break;
            }
            case AsyncStatus.Canceled: {
              tcs.TrySetCanceled();
              break;
            }
            case AsyncStatus.Completed: {
              tcs.TrySetResult(info.GetResults());
              break;
            }
          }
      };

      source.Progress = progressHandler;
      source.Completed = completeHandler;
      // The registration lasts only while the task is awaited, and cancelling the token calls
      // source.Cancel, which ends in the Canceled branch; ConfigureAwait(false) resumes off the
      // caller's context.
      using (cancellationToken.Register(source.Cancel)) {
        return await tcs.Task.ConfigureAwait(continueOnCapturedContext: false);
      }
    }
  }
}
