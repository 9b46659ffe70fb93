/*
 * Groups the view state a screen switches on: separate progress bar and progress ring states, and
 * control visibility.
 */
namespace QuataTix.ViewModels.Common
{
    using DravoNia.UI;
    using global::DravoNia.Foundation;

    public interface IViewSwitch
    {
        ProcessState ShowProgressBarState { get; }
        ProcessState ShowProgressRingState { get; }
        BooleanViewModel IsVisibleControl { get; }
    }
}
