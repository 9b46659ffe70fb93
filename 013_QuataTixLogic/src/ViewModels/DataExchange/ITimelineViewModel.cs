/*
 * Provides a note session and a GetActivities method that returns an IActivityViewModelCollection
 * on each call instead of through a property.
 */
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ITimelineViewModel
    {
        INoteSession NoteSession { get; }
        IActivityViewModelCollection GetActivities();
    }
}
