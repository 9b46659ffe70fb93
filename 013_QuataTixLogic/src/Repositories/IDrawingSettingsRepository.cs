/*
 * Stores drawing settings for each signed-in user. It is a separate contract from the annotation
 * one, though both use DrawingSettings.
 */
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface IDrawingSettingsRepository
    {
        void SaveDrawingSettings(ISignedInUser signInUser, DrawingSettings settings);
        DrawingSettings RestoreDrawingSettings(ISignedInUser signInUser);
    }
}
