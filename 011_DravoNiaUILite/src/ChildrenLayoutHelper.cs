/*
 * Static helpers that let a panel measure and arrange its children as overlapping layers in one
 * shared area. MeasureChildren measures each child with the available size and reports the largest
 * desired width and height, or only those of one chosen child. ArrangeChildren later reads each
 * child's DesiredSize, so measuring must come first. For each child, the horizontal and vertical
 * passes pick a position and size inside the client rectangle from its alignment, never giving it
 * more room than the rectangle holds.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 子要素の配置を補助します。
    /// </summary>
    public static class ChildrenLayoutHelper
    {
        private static void GetChildHorizontalLayout(double x, double width, double desiredWidth, HorizontalAlignment alignment, out double childX, out double childWidth)
        {
            // The desired width is clamped to the area first, so a child wider than the area gets
            // the full width and starts at x whatever its alignment. Example: x=10, width=200,
            // desired 80 with Center gives childX = 10 + (200-80)*0.5 = 70 and width 80; a desired
            // width of 300 would give width 200 at x=10.
            double w = Math.Min(width, desiredWidth);
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    childX = x;
                    childWidth = w;
                    break;
                case HorizontalAlignment.Center:
                    childX = x + (width - w) * 0.5;
                    childWidth = w;
                    break;
                case HorizontalAlignment.Right:
                    childX = x + width - w;
                    childWidth = w;
                    break;
                case HorizontalAlignment.Stretch:
                    childX = x;
                    childWidth = width;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        private static void GetChildVerticalLayout(double y, double height, double desiredHeight, VerticalAlignment alignment, out double childY, out double childHeight)
        {
            // Vertical counterpart with the same clamping: y=0, height=100, desired 40 with Bottom
            // gives childY = 60 and height 40, while Stretch ignores the desired height and takes
            // all 100.
            double h = Math.Min(desiredHeight, height);
            switch (alignment)
            {
                case VerticalAlignment.Top:
                    childY = y;
                    childHeight = h;
                    break;
                case VerticalAlignment.Center:
                    childY = y + (height - h) * 0.5;
                    childHeight = h;
                    break;
                case VerticalAlignment.Bottom:
                    childY = y + height - h;
                    childHeight = h;
                    break;
                case VerticalAlignment.Stretch:
                    childY = y;
                    childHeight = height;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        private static Rect GetChildArrangeRect(Rect clientRect, UIElement child)
        {
            var desiredSize = child.DesiredSize;
            var horizontal = HorizontalAlignment.Stretch;
            var vertical = VerticalAlignment.Stretch;
            // Elements that are not a FrameworkElement carry no alignment, so they default to
            // Stretch and fill the client rectangle on both axes.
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
        /// 子要素を配置します。
        /// </summary>
        /// <param name="children">子要素。</param>
        /// <param name="finalSize">最終サイズ。</param>
        /// <param name="desiredSize">必要なサイズ。</param>
        public static void ArrangeChildren(IEnumerable<UIElement> children, Size finalSize, Size desiredSize)
        {
            // Every child is placed inside the same rectangle, built by Math2D.CreateUniformRect
            // from the measured and final sizes, so children overlap rather than stack.
            var clientRect = Math2D.CreateUniformRect(desiredSize, finalSize);
            foreach (var child in children)
            {
                var rect = GetChildArrangeRect(clientRect, child);
                child.Arrange(rect);
            }
        }
        /// <summary>
        /// 子要素を計測します。
        /// </summary>
        /// <param name="children">子要素。</param>
        /// <param name="availableSize">空き領域サイズ。</param>
        /// <returns>必要なサイズ。</returns>
        public static Size MeasureChildren(IEnumerable<UIElement> children, Size availableSize)
        {
            double maxWidth = 0.0;
            double maxHeight = 0.0;
            foreach (var child in children)
            {
                // Each child is offered the full available size, and the result is the per-axis
                // maximum, so a 50x200 child and a 120x30 child give 120x200. An empty sequence
                // yields 0x0.
                child.Measure(availableSize);
                var childDesiredSize = child.DesiredSize;
                maxWidth = Math.Max(maxWidth, childDesiredSize.Width);
                maxHeight = Math.Max(maxHeight, childDesiredSize.Height);
            }
            return new Size(maxWidth, maxHeight);
        }
        /// <summary>
        /// 指定のインデックス位置にある子要素を中心に計測します。
        /// </summary>
        /// <param name="children">子要素。</param>
        /// <param name="availableSize">空き領域サイズ。</param>
        /// <param name="primalIndex">中心となる子要素の位置。</param>
        /// <returns>必要なサイズ</returns>
        public static Size MeasureChildren(IList<UIElement> children, Size availableSize, int primalIndex)
        {
            double maxWidth = 0.0;
            double maxHeight = 0.0;
            // All children are measured so each has a current DesiredSize for arranging, but only
            // the child at primalIndex sets the returned size. An index outside the list leaves
            // the result at 0x0.
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                child.Measure(availableSize);
                if (i == primalIndex)
                {
                    var childDesiredSize = child.DesiredSize;
                    maxWidth = Math.Max(maxWidth, childDesiredSize.Width);
                    maxHeight = Math.Max(maxHeight, childDesiredSize.Height);
                }
            }
            return new Size(maxWidth, maxHeight);
        }
    }
}
