/*
 * Runs an async try delegate with registered exception filters and an optional finally delegate,
 * working like try/catch/finally for delegates. Callers chain Catch calls, each of which appends a
 * CatchHandler, then call a Finally overload to run everything. The try delegate runs first, and
 * any exception it throws is offered to the handlers in registration order. The finally delegate
 * then runs, and an exception that no handler took is rethrown with its original stack trace.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class TryContext : IFinally
    {
        private readonly Func<Task> _tryAsync;
        private List<ICatchHandler> _catches;
        private Func<Task> _finallyAsync;

        public TryContext(Func<Task> tryAsync)
        {
            _tryAsync = tryAsync;
        }

        public IFinally Catch()
        {
            return Catch<Exception>();
        }

        public IFinally Catch(Func<Exception, bool> catchFunc)
        {
            return Catch<Exception>(catchFunc);
        }

        public IFinally Catch(Func<Exception, Task<bool>> catchAsync)
        {
            return Catch<Exception>(catchAsync);
        }

        /// <summary>
        /// With no filter, every exception of this type counts as handled and is swallowed.
        /// </summary>
        public TryContext Catch<TException>() where TException : Exception
        {
            return Catch<TException>(ex => true);
        }

        public TryContext Catch<TException>(Func<TException, bool> catchFunc) where TException : Exception
        {
            return Catch<TException>(ex => Task.FromResult(catchFunc(ex)));
        }

        public TryContext Catch<TException>(Func<TException, Task<bool>> catchAsync) where TException : Exception
        {
            if (_catches == null)
            {
                _catches = new List<ICatchHandler>();
            }
            _catches.Add(new CatchHandler<TException>(catchAsync));
            return this;
        }

        public async Task Finally(Action finallyAction)
        {
            await Finally(() =>
            {
                finallyAction();
                return Task.FromResult(0);
            });
        }

        /// <summary>
        /// Stored in the field that the parameterless Finally reads.
        /// </summary>
        public async Task Finally(Func<Task> finallyAsync)
        {
            _finallyAsync = finallyAsync;
            await Finally();
        }

        public async Task Finally()
        {
            ExceptionDispatchInfo exceptionInfo = null;
            try
            {
                await _tryAsync();
            }
            catch (Exception ex)
            {
                // The exception is captured rather than rethrown so the finally step still runs
                // first, and ExceptionDispatchInfo keeps the original stack trace for the later
                // Throw.
                exceptionInfo = ExceptionDispatchInfo.Capture(ex);
            }
            if (exceptionInfo != null)
            {
                try
                {
                    if (await HandleExceptionAsync(exceptionInfo.SourceException))
                    {
                        exceptionInfo = null;
                    }
                }
                catch (Exception ex)
                {
                    // A handler that throws replaces the original exception, and the original is
                    // then dropped.
                    exceptionInfo = ExceptionDispatchInfo.Capture(ex);
                }
            }

            if (_finallyAsync != null)
            {
                // If this delegate throws, its exception propagates and any captured exception is
                // not rethrown.
                await _finallyAsync();
            }

            if (exceptionInfo != null)
            {
                exceptionInfo.Throw();
            }
        }

        private async Task<bool> HandleExceptionAsync(Exception exception)
        {
            if (_catches != null)
            {
                foreach (var catchHandler in _catches)
                {
                    switch (await catchHandler.HandleAsync(exception))
                    {
                        case CatchHandleResult.NotHandled:
                            continue;
                        case CatchHandleResult.Handled:
                            return true;
                        // TypeMissmatch ends up here, and break only leaves the switch, so the
                        // loop moves on to the next handler just as it does for NotHandled.
                        default: break;
                    }
                }
            }
            return false;
        }
    }
}
