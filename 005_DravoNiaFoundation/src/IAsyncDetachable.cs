/*
 * Contract for an asynchronously disposable holder of one class reference, which can be read,
 * attached and detached.
 */
#region


#endregion

// ReSharper disable RedundantExtendsListEntry

namespace DravoNia.Foundation
{
    // ReSharper restore RedundantExtendsListEntry

    public interface IAsyncDetachable<TRef>
        : IAsyncDisposable
        where TRef : class, IAsyncDisposable
    {
        TRef Ref { get; }
        void Attach(TRef obj);

        TRef Detach();
    }
}
