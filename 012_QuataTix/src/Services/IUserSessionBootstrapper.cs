using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services
{
    /// <summary>
    /// State handling for generic teacher.
    /// </summary>
    public interface IUserSessionBootstrapper : IServerDateKnown, ISignInStatusKnown
    {
        /// <summary>
        /// Checks sign in status.
        /// If invalidate token, authenticate.
        /// If not signed in, ignored.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Async operation.</returns>
        Task RefreshSignedInUserIfPossibleAsync(CancellationToken cancellationToken);
    }
}
