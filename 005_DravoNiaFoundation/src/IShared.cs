/*
 * A disposable shared handle to a class reference; it exposes IsReleased and Ref, and Share
 * returns another IShared handle.
 */
#region

using System;

#endregion

// ReSharper disable RedundantExtendsListEntry

namespace DravoNia.Foundation
{
    // ReSharper restore RedundantExtendsListEntry

    public interface IShared<out TRef>
        : IDisposable
        where TRef : class
    {
        bool IsReleased { get; }
        TRef Ref { get; }

        IShared<TRef> Share();
    }
}
