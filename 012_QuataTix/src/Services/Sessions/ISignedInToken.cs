/*
 * Exposes the signed-in user; the session interfaces inherit it, so each of them can supply
 * SignedInUser.
 */
namespace QuataTix.Services.Sessions
{
    using QuataTix.Models.Remote;

    public interface ISignedInToken
    {
        ISignedInUser SignedInUser { get; }
    }
}
