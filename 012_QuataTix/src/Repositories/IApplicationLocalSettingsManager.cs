using System;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents application local settings.
    /// </summary>
    public interface IApplicationLocalSettingsManager : IQuickLoginSettingsRepository
    {
        /// <summary>
        /// Root path used for local cache.
        /// </summary>
        string ServersPathRoot { get; }

        /// <summary>
        /// Setd to true before resetting all local settings.
        /// </summary>
        bool ResetMode { get; set; }

        /// <summary>
        /// Progress for <see cref="Reset"/> operation.
        /// </summary>
        /// <remarks>
        /// -1 : Not started yet.
        /// -0 : Starting...
        ///  0 : Started.
        ///  1 : End of excecution.
        /// </remarks>
        double ResetProgress { get; set; }

        /// <summary>
        /// Erases all settings.
        /// </summary>
        void Reset();

        /// <summary>
        /// Generic teacher user is logged in.
        /// </summary>
        bool IsGenericSignedIn { get; }
    }
}
