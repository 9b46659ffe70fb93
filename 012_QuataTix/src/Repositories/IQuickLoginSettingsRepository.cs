using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents submission listing criteria.
    /// </summary>
    public interface IQuickLoginSettingsRepository
    {
        /// <summary>
        /// Read signin credential from local storage.
        /// </summary>
        /// <returns>Credential.</returns>
        Credential GetQuickLoginSettrings();
    }
}
