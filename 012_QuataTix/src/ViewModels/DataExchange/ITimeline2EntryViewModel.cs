/*
 * Contract for a timeline entry that can be told to check itself through Validate.
 */
namespace QuataTix.ViewModels.DataExchange
{
    public interface ITimeline2EntryViewModel
    {
        void Validate();
    }
}
