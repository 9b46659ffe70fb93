/*
 * Exposes response headers as a read-only name-to-value map; callers dispose it.
 */
using System;
using System.Collections.Generic;

namespace QuataTix.Logic.Services.Remote
{
    public interface IResponseInformation : IDisposable
    {
        IReadOnlyDictionary<string, string> Headers { get; }
    }
}
