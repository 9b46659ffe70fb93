/*
 * Exposes a note session and a method that returns an activity view model collection.
 */
using QuataTix.Services.Sessions;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.DataExchange
{
    public interface ITimelineViewModel
    {
        INoteSession NoteSession { get; }

        IActivityViewModelCollection GetActivities();
    }
}
