/*
 * Pushes a print callback and returns an IDisposable, and reports whether printing is enabled.
 */
using System;

namespace QuataTix.Logic.Services.Print
{
    public interface IPrintService
    {
        bool IsEnabled { get; }

        IDisposable PushCallback(IPrintCallback callback);
    }
}
