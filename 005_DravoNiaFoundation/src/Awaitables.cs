using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public static class Awaitables
    {
        /// <summary>
        /// The creation is deferred until the context runs, so the disposable is created
        /// asynchronously inside the using scope.
        /// </summary>
        public static UsingContext<TAsyncDisposable> Using<TAsyncDisposable>(Func<Task<TAsyncDisposable>> createAsync) where TAsyncDisposable : class, IAsyncDisposable
        {
            return new UsingContext<TAsyncDisposable>(createAsync);
        }

        public static UsingContext<TAsyncDisposable> Using<TAsyncDisposable>(Func<TAsyncDisposable> createFunc) where TAsyncDisposable : class, IAsyncDisposable
        {
            // Wraps a synchronous factory as an already completed task so both overloads share one
            // path.
            return new UsingContext<TAsyncDisposable>(() => Task.FromResult(createFunc()));
        }

        /// <summary>
        /// Starts an async try block; it runs when one of the context's Finally overloads is awaited.
        /// </summary>
        public static TryContext Try(Func<Task> tryAsync)
        {
            return new TryContext(tryAsync);
        }
    }

}
