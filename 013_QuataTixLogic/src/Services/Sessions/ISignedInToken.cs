/*
 * Exposes the signed-in user; the resolver, publisher and watcher interfaces inherit it.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public interface ISignedInToken
    {
        ISignedInUser SignedInUser { get; }
    }
}
