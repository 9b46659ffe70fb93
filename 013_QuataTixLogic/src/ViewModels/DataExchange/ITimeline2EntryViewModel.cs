/*
 * A timeline entry contract whose single member is a parameterless Validate.
 */
namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ITimeline2EntryViewModel
    {
        void Validate();
    }
}
