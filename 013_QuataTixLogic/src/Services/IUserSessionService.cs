/*
 * Combines the impersonation, sign-out, session bootstrap, resource resolving and server
 * capability services into one, and hands out the IUserSession.
 */
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.Services
{
    public interface IUserSessionService : IImpersonateService, ISignOutService, IUserSessionBootstrapper, IResourceResolverProvider, IServerCapabilitiesService
    {
        IUserSession GetUserSession();
    }
}
