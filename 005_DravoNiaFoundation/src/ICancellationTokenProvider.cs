/*
 * A disposable owner that exposes a CancellationToken through its Token property.
 */
#region

using System;
using System.Threading;

#endregion

// ReSharper disable InconsistentNaming

namespace DravoNia.Foundation
{
    public interface ICancellationTokenProvider : IDisposable
    {
        CancellationToken Token { get; }
    }
}
