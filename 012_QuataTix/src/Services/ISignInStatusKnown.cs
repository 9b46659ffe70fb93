using QuataTix.Models.Remote;

namespace QuataTix.Services 
{
    /// <summary>
    /// Provides infomation about current SignInService state.
    /// </summary>
    public interface ISignInStatusKnown
    {
        /// <summary>
        /// Snapshot for signed in state.
        /// </summary>
        bool IsSignedIn { get; }

        /// <summary>
        /// Snapshot for current signed in user or <c>null</c>.
        /// </summary>
        ISignedInUser SignedInUser { get; }
    }
}
