/*
 * Adapts a callback into a per-type exception filter: HandleAsync casts the exception to
 * TException (derived types also match) and awaits the callback only when the cast works. The
 * first class turns the callback's bool into Handled or NotHandled, and the second returns the
 * callback's CatchResult.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    internal sealed class CatchHandler<TException> : ICatchHandler where TException : Exception
    {
        private readonly Func<TException, Task<bool>> _catchAsync;

        public CatchHandler(Func<TException, Task<bool>> catchAsync)
        {
            _catchAsync = catchAsync;
        }

        public async Task<CatchHandleResult> HandleAsync(Exception ex)
        {
            // A null exception also fails this cast, so it is reported as a mismatch.
            var e = ex as TException;
            if (e == null)
            {
                return CatchHandleResult.TypeMissmatch;
            }

            var handled = await _catchAsync(e);
            if (handled)
            {
                return CatchHandleResult.Handled;
            }

            return CatchHandleResult.NotHandled;
        }
    }

    internal sealed class CatchHandler<TResult, TException> : ICatchHandler<TResult> where TException : Exception
    {
        private readonly Func<TException, Task<CatchResult<TResult>>> _catchAsync;

        public CatchHandler(Func<TException, Task<CatchResult<TResult>>> catchAsync)
        {
            _catchAsync = catchAsync;
        }

        public async Task<CatchResult<TResult>> HandleAsync(Exception ex)
        {
            var e = ex as TException;
            if (e == null)
            {
                return null;
            }

            var result = await _catchAsync(e);
            // Callers already read null as a type mismatch, so a callback that returns null is
            // rejected here rather than taken for one.
            if (result == null)
            {
                throw new NullReferenceException();
            }

            return result;
        }
    }
}
