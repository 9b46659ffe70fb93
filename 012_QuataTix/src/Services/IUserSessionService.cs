using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;

namespace QuataTix.Services 
{
    /// <summary>
    /// Represents application session cache.
    /// </summary>
    public interface IUserSessionService : IImpersonateService, IUserSessionBootstrapper, IResourceResolverProvider, IServerCapabilitiesService
    {
        /// <summary>
        /// Gets current generic or personalized authenticated signed-in session.
        /// </summary>
        /// <returns>Session getter.</returns>
        IUserSession GetUserSession();
    }
}
