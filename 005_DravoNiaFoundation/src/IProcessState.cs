/*
 * Exposes IsProcessing and a BeginProcessing call that returns an IDisposable scope.
 */
using System;

namespace DravoNia.Foundation
{
    public interface IProcessState
    {
        IDisposable BeginProcessing();

        bool IsProcessing { get; }
    }
}
