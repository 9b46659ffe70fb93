/*
 * Groups shared view indicators: two separate ProcessState objects, one for the progress bar and
 * one for the progress ring, and a control-visibility flag that starts as true.
 */
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.Common
{
    public sealed class ViewSwitch : IViewSwitch
    {
        private readonly ProcessState _showProgressBarState;
        private readonly ProcessState _showProgressRingState;

        private readonly BooleanViewModel _isVisibleControl;

        public ViewSwitch()
        {
            _showProgressBarState = new ProcessState(); // 通信中などを示す。
            _showProgressRingState = new ProcessState(); // 画像読込中などを示す。
            // Content is shown by default until a caller sets Value to false.
            _isVisibleControl = new BooleanViewModel { Value = true };
        }

        public ProcessState ShowProgressBarState { get { return _showProgressBarState; } }

        public ProcessState ShowProgressRingState { get { return _showProgressRingState; } }

        public BooleanViewModel IsVisibleControl { get { return _isVisibleControl; } }
    }
}
