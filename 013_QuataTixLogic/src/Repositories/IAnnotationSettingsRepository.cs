/*
 * Stores annotation DrawingSettings for each signed-in user. Save records them, and Restore reads
 * them back for that same user.
 */
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface IAnnotationSettingsRepository
    {
        void SaveAnnotationSettings(ISignedInUser signInUser, DrawingSettings settings);
        DrawingSettings RestoreAnnotationSettings(ISignedInUser signInUser);
    }
}
