/*
 * A disposable list of activity entries, with a process state and a way to cancel its work.
 */
using DravoNia.Foundation;
using System;
using System.Collections.Generic;
namespace QuataTix.ViewModels.DataExchange
{
    public interface IActivityViewModelCollection : IList<IActivityViewModel>, IDisposable
    {
        ProcessState ProcessState { get; }
        void Cancel();
    }
}
