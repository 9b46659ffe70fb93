using System.Threading.Tasks;

namespace QuataTix.Services
{
    /// <summary>
    /// Provides current time checking.
    /// </summary>
    public interface IClientDateTimeChecker
    {
        /// <summary>
        /// Ensures whether current time is correct.
        /// </summary>
        /// <returns>
        /// If current time can use local time based situations, will be complete.
        /// <exception cref="Models.ViewModelExceptions.ClientDateTimeMismatchException">Current time cannot use local time based situation.</exception>
        /// </returns>
        Task EnsureCorrectAsync();

        /// <summary>
        /// Checks whether current time is acceptable for local based situations.
        /// </summary>
        /// <returns>Gets status.</returns>
        Task<bool> CheckAsync();
    }
}
