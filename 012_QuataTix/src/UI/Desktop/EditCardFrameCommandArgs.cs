/*
 * Carries a card view model together with its desktop view, and forwards update requests and
 * screen-rectangle requests to that view.
 */
using Windows.Foundation;

namespace QuataTix.UI.Desktop
{
    public sealed class EditCardFrameCommandArgs : IKnownCardScreenRect
    {
        private readonly DesktopView _desktopView;

        public EditCardFrameCommandArgs(DesktopView desktopView, ICardViewModel viewModel)
        {
            _desktopView = desktopView;
            ViewModel = viewModel;
        }

        public ICardViewModel ViewModel { get; }

        public void UpdateDesktop()
        {
            _desktopView.OnUpdateDesktopRequested();
        }

        /// <summary>
        /// The viewModel argument, not the ViewModel property, is packed with the scales, pivot and
        /// layout flag into QueryScreenRectEventArgs for DesktopView.QueryScreenRect.
        /// </summary>
        public Rect GetScreenRect(ICardViewModel viewModel, double scaleX, double scaleY, Point pivot, bool adjustLayout)
        {
            return _desktopView.QueryScreenRect(new QueryScreenRectEventArgs(viewModel, scaleX, scaleY, pivot, adjustLayout));
        }
    }
}
