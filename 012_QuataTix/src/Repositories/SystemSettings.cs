/*
 * Mutable ISystemSettings holding server information, a nullable NotificationAcceralatorSettings
 * value, a quick-login Credential and a nullable camera flag.
 */
using QuataTix.Models.Remote;
using QuataTix.Services;

namespace QuataTix.Repositories
{
    public sealed class SystemSettings : ISystemSettings
    {
        public ServerInformation ServerInformation { get; set; }

        public NotificationAcceralatorSettings? NotificationAcceralatorSettings { get; set; }

        public Credential QuickLoginSettings { get; set; }

        public bool? UseInternalCamera { get; set; }
    }
}
