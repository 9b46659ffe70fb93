/*
 * Adapts an IDisposable to IAsyncDisposable: ToAsync wraps it, and DisposeAsync disposes it
 * synchronously, then returns an already completed task.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public static class DisposableExtension
    {
        public static IAsyncDisposable ToAsync(this IDisposable disposable)
        {
            return new AsyncDisposable(disposable);
        }

        class AsyncDisposable : IAsyncDisposable
        {
            IDisposable _disposable;

            /// <summary>
            /// A null disposable is accepted; DisposeAsync then does nothing.
            /// </summary>
            public AsyncDisposable(IDisposable disposable)
            {
                _disposable = disposable;
            }

            public Task DisposeAsync()
            {
                var disposable = _disposable;
                _disposable = null;  //解放を1回だけ行わせるための措置

                // A second or later call finds null here and returns without disposing again.
                if (disposable == null)
                {
                    return Task.FromResult(0);
                }
                disposable.Dispose();
                return Task.FromResult(0);
            }
        }

    }
}
