/*
 * An async exception handler contract that wraps its answer in CatchResult<TResult>.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    internal interface ICatchHandler<TResult>
    {
        Task<CatchResult<TResult>> HandleAsync(Exception ex);
    }
}
