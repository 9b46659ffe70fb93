/*
 * A disposable list of activity items that also reports a loading process state and can be
 * cancelled.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Remote;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IActivityViewModelCollection : IList<IActivityViewModel>, IDisposable
    {
        ProcessState ProcessState { get; }

        void Cancel();
    }
}
