using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents persisted latest drawing settings.
    /// </summary>
    public interface IDrawingSettingsRepository
    {
        /// <summary>
        /// Saves current drawn area toolkit settings as latest user's preference.
        /// </summary>
        /// <param name="signInUser">Signed-in user.</param>
        /// <param name="settings">Current drawing settings.</param>
        void SaveDrawingSettings(ISignedInUser signInUser, DrawingSettings settings);

        /// <summary>
        /// Restores current latest drawing settings.
        /// </summary>
        /// <param name="signInUser">Signed-in user.</param>
        DrawingSettings RestoreDrawingSettings(ISignedInUser signInUser);
    }
}
