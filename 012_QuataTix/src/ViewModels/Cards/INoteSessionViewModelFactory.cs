/*
 * Factory contract that builds a NoteSessionViewModel from a note session and a shared
 * screen-sharing flag.
 */
using QuataTix.Services.Sessions;
using DravoNia.UI;
namespace QuataTix.ViewModels.Cards
{
    public interface INoteSessionViewModelFactory
    {
        NoteSessionViewModel Create(
            INoteSession session,
            BooleanViewModel isScreenSharing);
    }
}
