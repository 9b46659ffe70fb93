/*
 * Holds three view-state objects a view can bind to: two ProcessState instances, one for a
 * progress bar and one for a progress ring, and a BooleanViewModel for control visibility.
 */
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels.Common
{
    public sealed class ViewSwitch : IViewSwitch
    {
        private readonly ProcessState _showProgressBarState;
        private readonly ProcessState _showProgressRingState;
        private readonly BooleanViewModel _isVisibleControl;

        public ViewSwitch()
        {
            _showProgressBarState = new ProcessState();
            _showProgressRingState = new ProcessState();
            // Visibility starts on, and each object is created once and kept for the switch's
            // lifetime.
            _isVisibleControl = new BooleanViewModel {Value = true};
        }

        public ProcessState ShowProgressBarState => _showProgressBarState;

        public ProcessState ShowProgressRingState => _showProgressRingState;

        public BooleanViewModel IsVisibleControl => _isVisibleControl;
    }
}
