/*
 * Queries the server's date asynchronously as a nullable DateTimeOffset.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface IServerDateKnown
    {
        Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken);
    }
}
