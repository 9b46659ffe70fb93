/*
 * Positions child elements inside a panel. MeasureChildren measures every child and reports the
 * largest width and height, or only one chosen child's size. ArrangeChildren places every child in
 * one shared client rectangle according to that child's own alignment. For each child,
 * GetChildArrangeRect reads the alignment and desired size, and the horizontal and vertical
 * helpers then compute position and extent separately on each axis. Children are laid over one
 * another in the same area rather than stacked, and ArrangeChildren reads DesiredSize, so the
 * children must be measured first.
 */
using DravoNia.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls
{
    public static class ChildrenLayoutHelper
    {
        /// <summary>
        /// Clamps the desired width to the available width, then offsets the child within the slot
        /// by alignment. With x=10, width=100 and desiredWidth=40, Left gives 10, Center gives
        /// 10+(100-40)*0.5=40 and Right gives 10+100-40=70, each 40 wide. Stretch ignores the
        /// desired width and returns 10 with width 100. A desired width of 150 is clamped to 100,
        /// so every alignment then starts at x.
        /// </summary>
        private static void GetChildHorizontalLayout(double x, double width, double desiredWidth, HorizontalAlignment alignment, out double childX, out double childWidth)
        {
            var targetWidth = Math.Min(width, desiredWidth);
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    childX = x;
                    childWidth = targetWidth;
                    break;
                case HorizontalAlignment.Center:
                    childX = x + (width - targetWidth) * 0.5;
                    childWidth = targetWidth;
                    break;
                case HorizontalAlignment.Right:
                    childX = x + width - targetWidth;
                    childWidth = targetWidth;
                    break;
                case HorizontalAlignment.Stretch:
                    childX = x;
                    childWidth = width;
                    break;
                default:
                    // Reached only for a value outside the four defined alignments.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Applies the horizontal helper's rule to the vertical axis: clamp to the available
        /// height, then offset for Top, Center or Bottom, or fill the full height for Stretch.
        /// </summary>
        private static void GetChildVerticalLayout(double y, double height, double desiredHeight, VerticalAlignment alignment, out double childY, out double childHeight)
        {
            var targetHeight = Math.Min(desiredHeight, height);
            switch (alignment)
            {
                case VerticalAlignment.Top:
                    childY = y;
                    childHeight = targetHeight;
                    break;
                case VerticalAlignment.Center:
                    childY = y + (height - targetHeight) * 0.5;
                    childHeight = targetHeight;
                    break;
                case VerticalAlignment.Bottom:
                    childY = y + height - targetHeight;
                    childHeight = targetHeight;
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
            // A plain UIElement has no alignment properties, so it defaults to Stretch on both
            // axes and fills the whole client rectangle.
            var h = HorizontalAlignment.Stretch;
            var v = VerticalAlignment.Stretch;
            var frameworkElement = child as FrameworkElement;
            if (frameworkElement != null)
            {
                h = frameworkElement.HorizontalAlignment;
                v = frameworkElement.VerticalAlignment;
            }
            double childX, childWidth;
            GetChildHorizontalLayout(clientRect.X, clientRect.Width, desiredSize.Width, h, out childX, out childWidth);
            double childY, childHeight;
            GetChildVerticalLayout(clientRect.Y, clientRect.Height, desiredSize.Height, v, out childY, out childHeight);
            return new Rect(childX, childY, childWidth, childHeight);
        }

        public static void ArrangeChildren(IEnumerable<UIElement> children, Size finalSize, Size desiredSize)
        {
            // Math2D.CreateUniformRect derives the client rectangle from the desired and final
            // sizes, and every child is arranged within this same rectangle.
            var rect = Math2D.CreateUniformRect(desiredSize, finalSize);
            foreach (var child in children)
            {
                var arrangeRect = GetChildArrangeRect(rect, child);
                child.Arrange(arrangeRect);
            }
        }

        public static Size MeasureChildren(IEnumerable<UIElement> children, Size availableSize)
        {
            // The width and height maxima are tracked separately, so they can come from different
            // children: children of 30x80 and 50x20 yield 50x80. With no children the result is
            // 0x0.
            var maxWidth = 0.0;
            var maxHeight = 0.0;
            foreach (var child in children)
            {
                // Every child is offered the same full available size because the children share
                // one area.
                child.Measure(availableSize);
                var desiredSize = child.DesiredSize;
                maxWidth = Math.Max(maxWidth, desiredSize.Width);
                maxHeight = Math.Max(maxHeight, desiredSize.Height);
            }
            return new Size(maxWidth, maxHeight);
        }

        /// <summary>
        /// Every child is measured so that each has a valid DesiredSize for arranging, but only the
        /// child at primalIndex decides the reported size. If primalIndex matches no index, the
        /// result is 0x0.
        /// </summary>
        public static Size MeasureChildren(IList<UIElement> children, Size availableSize, int primalIndex)
        {
            var maxWidth = 0.0;
            var maxHeight = 0.0;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                child.Measure(availableSize);
                if (i == primalIndex)
                {
                    var desiredSize = child.DesiredSize;
                    maxWidth = Math.Max(maxWidth, desiredSize.Width);
                    maxHeight = Math.Max(maxHeight, desiredSize.Height);
                }
            }
            return new Size(maxWidth, maxHeight);
        }
    }
}
