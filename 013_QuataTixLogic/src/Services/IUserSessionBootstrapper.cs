/*
 * Refreshes the signed-in user when possible, and inherits server date and sign-in status queries.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface IUserSessionBootstrapper : IServerDateKnown, ISignInStatusKnown
    {
        Task RefreshSignedInUserIfPossibleAsync(CancellationToken cancellationToken);
    }
}
