/*
 * Tells whether a user is signed in, and which one.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services
{
    public interface ISignInStatusKnown
    {
        bool IsSignedIn { get; }
        ISignedInUser SignedInUser { get; }
    }
}
