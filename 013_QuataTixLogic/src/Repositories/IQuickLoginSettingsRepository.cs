/*
 * Supplies the Credential stored for quick login.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface IQuickLoginSettingsRepository
    {
        Credential GetQuickLoginSettrings();
    }
}
