/*
 * Exposes app-wide local settings: the servers path root, a reset flag with its progress, generic
 * sign-in state and inherited quick-login credentials.
 */
namespace QuataTix.Logic.Repositories
{
    public interface IApplicationLocalSettingsManager : IQuickLoginSettingsRepository
    {
        string ServersPathRoot { get; }

        bool ResetMode { get; set; }
        double ResetProgress { get; set; }
        void Reset();

        bool IsGenericSignedIn { get; }
    }
}
