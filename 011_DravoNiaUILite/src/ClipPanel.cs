/*
 * Panel that stacks all its children in its own full area and lets them keep their natural size on
 * any axis they do not stretch along, so a child may be larger than the panel. MeasureOverride
 * measures such axes with unlimited space and reports the available size, falling back to the
 * children's largest size only where that size is infinite. ArrangeOverride then places every
 * child in the rectangle from the origin to finalSize using the alignment-based helpers. The two
 * fields carry the last available size between measure passes so that a change of size can force
 * the children to remeasure.
 */
using System;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 表示領域からはみ出た部分の表示を切り取るパネルを提供します。
    /// </summary>
    public class ClipPanel : Panel
    {
        // 初回の MeasureOverride 呼び出しかどうか
        private bool _isSizeAvailable;
        // 直前の MeasureOverride 呼び出し時の availableSize
        private Size _previousSize;
        /// <summary>
        /// 水平方向の配置に基づき、子要素の位置と幅を計算し出力します。
        /// </summary>
        /// <param name="x">子要素を配置する領域の左上端の x 座標。</param>
        /// <param name="width">子要素を配置する領域の幅。</param>
        /// <param name="desiredWidth">子要素の必要な幅。</param>
        /// <param name="alignment">子要素の配置方法。</param>
        /// <param name="childX">計算した配置領域左上端の x 座標。</param>
        /// <param name="childWidth">計算した配置領域の幅。</param>
        private static void GetChildHorizontalLayout(double x, double width, double desiredWidth, HorizontalAlignment alignment, out double childX, out double childWidth)
        {
            // Unlike ChildrenLayoutHelper, the desired width is not clamped, so a child wider than
            // the area overflows it: with x=0, width=200 and desired 300, Center gives childX =
            // -50 and Right gives -100, each with width 300.
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    childX = x;
                    childWidth = desiredWidth;
                    break;
                case HorizontalAlignment.Center:
                    childX = x + (width - desiredWidth) * 0.5;
                    childWidth = desiredWidth;
                    break;
                case HorizontalAlignment.Right:
                    childX = x + width - desiredWidth;
                    childWidth = desiredWidth;
                    break;
                case HorizontalAlignment.Stretch:
                    childX = x;
                    childWidth = width;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// 垂直方向の配置に基づき、子要素の位置と高さを計算し出力します。
        /// </summary>
        /// <param name="y">子要素を配置する領域の左上端の y 座標。</param>
        /// <param name="height">子要素を配置する領域の高さ。</param>
        /// <param name="desiredHeight">子要素の必要な高さ。</param>
        /// <param name="alignment">子要素の配置方法。</param>
        /// <param name="childY">計算した配置領域左上端の y 座標。</param>
        /// <param name="childHeight">計算した配置領域の高さ。</param>
        private static void GetChildVerticalLayout(double y, double height, double desiredHeight, VerticalAlignment alignment, out double childY, out double childHeight)
        {
            // Same rule vertically: with height 100 and desired 160, Bottom gives childY = -60 and
            // height 160, while Stretch always takes exactly the area height.
            switch (alignment)
            {
                case VerticalAlignment.Top:
                    childY = y;
                    childHeight = desiredHeight;
                    break;
                case VerticalAlignment.Center:
                    childY = y + (height - desiredHeight) * 0.5;
                    childHeight = desiredHeight;
                    break;
                case VerticalAlignment.Bottom:
                    childY = y + height - desiredHeight;
                    childHeight = desiredHeight;
                    break;
                case VerticalAlignment.Stretch:
                    childY = y;
                    childHeight = height;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// 子要素を配置するための表示領域を取得します。
        /// </summary>
        /// <param name="clientRect">子要素を配置するために使える矩形。</param>
        /// <param name="child">配置する子要素。</param>
        /// <returns>子要素を配置するための表示領域。</returns>
        private Rect GetChildArrangeRect(Rect clientRect, UIElement child)
        {
            var desiredSize = child.DesiredSize;
            var horizontal = HorizontalAlignment.Stretch;
            var vertical = VerticalAlignment.Stretch;
            // Children that are not a FrameworkElement have no alignment properties and are
            // treated as Stretch on both axes.
            var element = child as FrameworkElement;
            if (element != null)
            {
                horizontal = element.HorizontalAlignment;
                vertical = element.VerticalAlignment;
            }
            double x, width;
            GetChildHorizontalLayout(clientRect.X, clientRect.Width, desiredSize.Width, horizontal, out x, out width);
            double y, height;
            GetChildVerticalLayout(clientRect.Y, clientRect.Height, desiredSize.Height, vertical, out y, out height);
            return new Rect(x, y, width, height);
        }
        /// <summary>
        /// このパネルに定義されている子要素を配置します。
        /// </summary>
        /// <param name="finalSize">このパネルが子要素を配置するときに使用するサイズ。</param>
        /// <returns>配置された子要素に必要なサイズ。</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The client area is the panel's whole final size at the origin, and the panel reports
            // finalSize however large the children are.
            var clientRect = new Rect(new Point(0.0, 0.0), finalSize);
            foreach (var child in Children)
            {
                var rect = GetChildArrangeRect(clientRect, child);
                child.Arrange(rect);
            }
            return finalSize;
        }
        /// <summary>
        /// サイズ変更後に子要素を最新状態に維持します。
        /// </summary>
        /// <param name="availableSize">
        /// このパネルに要求されているサイズを格納します。
        /// パネルでは、このパネルによって生成された内容と、すべての子要素が相応のレイアウトに
        /// 準拠している場合に、このパネルに必要な任意のサイズとして格納します。
        /// 親要素で定義されているサイズ以上のサイズで格納する可能性があります。
        /// この場合、パネルと子要素に、要求されたサイズが表示されるように、一部の部分を切り取る
        /// スクロールボタンなどのスクロール メカニズムが必要です。
        /// </param>
        /// <returns>要素が最終的に必要とするサイズ。</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // A size change is detected only once a previous pass exists. The previous size is
            // stored before the children are measured, so the next pass compares against this one.
            bool isSizeChanged = _isSizeAvailable && _previousSize != availableSize;
            _previousSize = availableSize;
            double maxWidth = 0.0;
            double maxHeight = 0.0;
            foreach (var child in Children)
            {
                if (isSizeChanged)
                {
                    // 既に Measure したかどうかの判定内容が間違っているらしく、
                    // サイズ変更後しばらくすると子要素の配置が無効になる現象が発生したので
                    // 将来的な利用を見据えて次回 Measure を強制することにした
                    child.InvalidateMeasure();
                }
                var horizontal = HorizontalAlignment.Stretch;
                var vertical = VerticalAlignment.Stretch;
                var element = child as FrameworkElement;
                if (element != null)
                {
                    horizontal = element.HorizontalAlignment;
                    vertical = element.VerticalAlignment;
                }
                // A stretched axis is measured with the available size, and any other axis with
                // infinity, so the child reports its natural size. Example: with 200x100
                // available, a child aligned Left horizontally and Stretch vertically is measured
                // at infinity by 100; a desired width of 300 is kept and later arranged at width
                // 300.
                var uWidth = horizontal == HorizontalAlignment.Stretch ? availableSize.Width : double.PositiveInfinity;
                var uHeight = vertical == VerticalAlignment.Stretch ? availableSize.Height : double.PositiveInfinity;
                var meatureSize = new Size(uWidth, uHeight);
                child.Measure(meatureSize);
                var childDesiredSize = child.DesiredSize;
                maxWidth = Math.Max(maxWidth, childDesiredSize.Width);
                maxHeight = Math.Max(maxHeight, childDesiredSize.Height);
            }
            // On each finite axis the panel asks for exactly the available size, ignoring the
            // children's sizes there. Only an infinite axis falls back to the largest child, which
            // is 0 when there are no children.
            var width = double.IsInfinity(availableSize.Width) ? maxWidth : availableSize.Width;
            var height = double.IsInfinity(availableSize.Height) ? maxHeight : availableSize.Height;
            var outputSize = new Size(width, height);
            // Set only after the loop, so this pass is not itself treated as a size change.
            _isSizeAvailable = true;
            return outputSize;
        }
    }
}
