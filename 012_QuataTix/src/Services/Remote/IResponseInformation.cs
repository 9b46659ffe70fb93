/*
 * Exposes response headers as a read-only string-to-string dictionary and must be disposed once
 * read.
 */
namespace QuataTix.Services.Remote
{
    using System;
    using System.Collections.Generic;

    public interface IResponseInformation
        : IDisposable
    {
        IReadOnlyDictionary<string, string> Headers { get; }
    }
}
