/*
 * Builds an asynchronous try/catch/finally: the try delegate comes from the constructor, catch
 * handlers are queued in order with Catch, and a Finally overload runs the whole sequence. The try
 * runs first; a failure is offered to handlers in registration order, and the first non-null
 * result ends the search. The finally delegate runs whether or not the try failed. If an exception
 * is still pending at the end, a disposable result is disposed before the exception is rethrown
 * with its original stack trace.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    // http://docs.oracle.com/javase/7/docs/technotes/language/catch-multiple.html
    // http://blogs.msdn.com/b/pfxteam/archive/2012/02/26/async-and-await-part-5-how-async-can-avoid-leaving-unobserved-exceptions.aspx
    public sealed class TryContext<TResult> : IFinally<TResult>
    {
        private readonly Func<Task<TResult>> _tryAsync;
        /// <summary>
        /// Null until the first Catch; HandleExceptionAsync treats null as having no handlers.
        /// </summary>
        private List<ICatchHandler<TResult>> _catches;
        private Func<Task> _finallyAsync;

        public TryContext(Func<Task<TResult>> tryAsync)
        {
            _tryAsync = tryAsync;
        }

        public IFinally<TResult> Catch(Func<Exception, CatchResult<TResult>> catchFunc)
        {
            return Catch<Exception>(catchFunc);
        }

        public IFinally<TResult> Catch(Func<Exception, Task<CatchResult<TResult>>> catchAsync)
        {
            return Catch<Exception>(catchAsync);
        }

        public TryContext<TResult> Catch<TException>(Func<TException, CatchResult<TResult>> catchFunc) where TException : Exception
        {
            // Synchronous handlers are wrapped into completed tasks, so one list serves both
            // kinds.
            return Catch<TException>(ex => Task.FromResult(catchFunc(ex)));
        }

        public TryContext<TResult> Catch<TException>(Func<TException, Task<CatchResult<TResult>>> catchAsync) where TException : Exception
        {
            if (_catches == null)
            {
                _catches = new List<ICatchHandler<TResult>>();
            }
            _catches.Add(new CatchHandler<TResult, TException>(catchAsync));
            return this;
        }

        public async Task<TResult> Finally(Action finallyAction)
        {
            return await Finally(() =>
            {
                finallyAction();
                return Task.FromResult(0);
            });
        }

        public async Task<TResult> Finally(Func<Task> finallyAsync)
        {
            _finallyAsync = finallyAsync;
            return await Finally();
        }

        public async Task<TResult> Finally()
        {
            // Stays default when the try fails and no handler supplies a Relief.
            var result = default(TResult);

            ExceptionDispatchInfo exception = null;
            try
            {
                result = await _tryAsync();
            }
            catch (Exception ex)
            {
                exception = ExceptionDispatchInfo.Capture(ex);
            }

            if (exception != null)
            {
                try
                {
                    var catchResult = await HandleExceptionAsync(exception.SourceException);
                    // A result not marked handled leaves the original exception pending; a handled
                    // one supplies Relief as the result, and a handler that throws replaces the
                    // pending exception.
                    if (catchResult.IsHandled)
                    {
                        result = catchResult.Relief;
                        exception = null;
                    }
                }
                catch (Exception ex)
                {
                    // ReSharper disable once RedundantAssignment
                    exception = ExceptionDispatchInfo.Capture(ex);
                }
            }

            try
            {
                if (_finallyAsync != null)
                {
                    // An exception from the finally delegate replaces any pending one, including
                    // one thrown by a handler.
                    await _finallyAsync();
                }
            }
            catch (Exception ex)
            {
                // ReSharper disable once RedundantAssignment
                exception = ExceptionDispatchInfo.Capture(ex);
            }

            if (exception != null)
            {
                // A result produced by the try or a handler would otherwise be lost when a later
                // step fails, so it is disposed, preferring async disposal over Dispose.
                var asyncDisposable = result as IAsyncDisposable;
                if (asyncDisposable != null)
                {
                    await asyncDisposable.DisposeAsync();
                }
                else
                {
                    var disposable = result as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }

                // Throw keeps the original stack trace rather than starting a new one here.
                exception.Throw();
            }

            return result;
        }

        private async Task<CatchResult<TResult>> HandleExceptionAsync(Exception exception)
        {
            if (_catches == null)
            {
                // With no handlers, a not-handled result leaves the exception to propagate.
                return CatchResults.NotHandled<TResult>();
            }

            foreach (var handler in _catches)
            {
                var catchResult = await handler.HandleAsync(exception);
                // A null result passes the exception on to the next handler.
                if (catchResult != null)
                {
                    return catchResult;
                }
            }

            return CatchResults.NotHandled<TResult>();
        }
    }
}
