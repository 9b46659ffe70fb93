/*
 * Bundles system-level settings: a read-only ServerInformation, a nullable
 * NotificationAcceralatorSettings and settable quick-login credentials.
 */
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;

namespace QuataTix.Logic.Repositories
{
    public interface ISystemSettings
    {
        ServerInformation ServerInformation { get; }
        NotificationAcceralatorSettings? NotificationAcceralatorSettings { get; set; }
        Credential QuickLoginSettings { get; set; }
    }
}
