/*
 * Synchronous counterpart of IAsyncDetachable: a disposable holder of one IDisposable class
 * reference, which can be read, attached and detached.
 */
#region

using System;

#endregion

// ReSharper disable RedundantExtendsListEntry

namespace DravoNia.Foundation
{
    // ReSharper restore RedundantExtendsListEntry

    public interface IDetachable<TRef>
        : IDisposable
        where TRef : class, IDisposable
    {
        TRef Ref { get; }
        void Attach(TRef obj);

        TRef Detach();
    }
}
