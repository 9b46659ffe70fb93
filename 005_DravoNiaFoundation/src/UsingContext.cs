/*
 * Wraps an asynchronous factory so that each call awaits it once, hands the created object to a
 * caller-supplied delegate, and disposes it afterwards even if the delegate throws. The eight
 * overloads differ only in whether the delegate is synchronous or asynchronous, whether it returns
 * a value, and whether it receives the object itself or a wrapper from AsyncDetachable.Attach. The
 * stored factory is the only state, so calls do not affect one another.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class UsingContext<TAsyncDisposable> where TAsyncDisposable : class, IAsyncDisposable
    {
        /// <summary>
        /// Invoked once per Process call; the object it yields belongs to that call and is disposed
        /// when the call ends.
        /// </summary>
        private readonly Func<Task<TAsyncDisposable>> _createAsync;

        /// <summary>
        /// Only code in the same assembly can construct a context.
        /// </summary>
        internal UsingContext(Func<Task<TAsyncDisposable>> createAsync)
        {
            _createAsync = createAsync;
        }

        public async Task ProcessAsync(Func<TAsyncDisposable, Task> processAsync)
        {
            // If the factory throws, nothing is disposed, because the try block has not been
            // entered yet.
            var disposable = await _createAsync();

            try
            {
                await processAsync(disposable);
            }
            finally
            {
                // A factory returning null still lets the delegate run with null, and disposal is
                // skipped instead of throwing.
                if (null != disposable)
                {
                    await disposable.DisposeAsync();
                }
            }
        }

        public async Task ProcessAsync(Action<TAsyncDisposable> process)
        {
            var disposable = await _createAsync();

            try
            {
                // The synchronous delegate runs to completion before disposal is awaited.
                process(disposable);
            }
            finally
            {
                if (null != disposable)
                {
                    await disposable.DisposeAsync();
                }
            }
        }

        public async Task ProcessWithDetachableAsync(Func<IAsyncDetachable<TAsyncDisposable>, Task> processAsync)
        {
            var disposable = await _createAsync();
            // The delegate sees the wrapper rather than the raw object, and the finally block
            // disposes through the wrapper.
            var detachable = AsyncDetachable.Attach(disposable);

            try
            {
                await processAsync(detachable);
            }
            finally
            {
                if (null != detachable)
                {
                    await detachable.DisposeAsync();
                }
            }
        }

        public async Task ProcessWithDetachableAsync(Action<IAsyncDetachable<TAsyncDisposable>> process)
        {
            var disposable = await _createAsync();
            var detachable = AsyncDetachable.Attach(disposable);

            try
            {
                process(detachable);
            }
            finally
            {
                if (null != detachable)
                {
                    await detachable.DisposeAsync();
                }
            }
        }

        public async Task<TResult> ProcessAsync<TResult>(Func<TAsyncDisposable, Task<TResult>> processAsync)
        {
            var disposable = await _createAsync();

            try
            {
                // Awaiting here keeps the object alive until the delegate's task finishes;
                // returning the task unawaited would let finally dispose the object while the
                // delegate still uses it.
                return await processAsync(disposable);
            }
            finally
            {
                if (null != disposable)
                {
                    await disposable.DisposeAsync();
                }
            }
        }

        public async Task<TResult> ProcessAsync<TResult>(Func<TAsyncDisposable, TResult> process)
        {
            var disposable = await _createAsync();

            try
            {
                return process(disposable);
            }
            finally
            {
                if (null != disposable)
                {
                    await disposable.DisposeAsync();
                }
            }
        }

        public async Task<TResult> ProcessWithDetachableAsync<TResult>(Func<IAsyncDetachable<TAsyncDisposable>, Task<TResult>> processAsync)
        {
            var disposable = await _createAsync();
            var detachable = AsyncDetachable.Attach(disposable);

            try
            {
                // Same ordering as the plain overload: the result is produced before the wrapper
                // is disposed.
                return await processAsync(detachable);
            }
            finally
            {
                if (null != detachable)
                {
                    await detachable.DisposeAsync();
                }
            }
        }

        public async Task<TResult> ProcessWithDetachableAsync<TResult>(Func<IAsyncDetachable<TAsyncDisposable>, TResult> process)
        {
            var disposable = await _createAsync();
            var detachable = AsyncDetachable.Attach(disposable);

            try
            {
                // The value is computed before disposal runs.
                return process(detachable);
            }
            finally
            {
                if (null != detachable)
                {
                    await detachable.DisposeAsync();
                }
            }
        }
    }
}
