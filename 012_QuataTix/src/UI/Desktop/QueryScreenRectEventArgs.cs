/*
 * Bundles a screen-rectangle request: the card view model, the X and Y scales, a pivot point and
 * the AdjustLayout flag. These are set once in the constructor and passed from
 * EditCardFrameCommandArgs.GetScreenRect to DesktopView.QueryScreenRect.
 */
using Windows.Foundation;

namespace QuataTix.UI.Desktop
{
    public sealed class QueryScreenRectEventArgs
    {
        public QueryScreenRectEventArgs(ICardViewModel viewModel, double scaleX, double scaleY, Point pivot, bool adjustLayout)
        {
            ViewModel = viewModel;
            ScaleX = scaleX;
            ScaleY = scaleY;
            Pivot = pivot;
            AdjustLayout = adjustLayout;
        }

        public ICardViewModel ViewModel { get; }
        public bool AdjustLayout { get; }
        public double ScaleX { get; }
        public double ScaleY { get; }
        public Point Pivot { get; }
    }
}
