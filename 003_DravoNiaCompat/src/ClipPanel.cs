/*
 * Lays every child over the same rectangle filling the panel and clips anything that overflows
 * that rectangle. MeasureOverride measures each child, giving stretched axes the panel's available
 * size and other axes unlimited room. It reports the available size, or the largest child extent
 * on an axis where the available size is infinite. ArrangeOverride places each child by its
 * alignment through GetChildArrangeRect and the two layout helpers. It then sets the clip to the
 * panel's own bounds, creating the clip geometry on first use and updating it afterwards.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.Compat
{
    public class ClipPanel : Panel
    {
        /// <summary>
        /// False until the first MeasureOverride completes, so the first pass never forces child
        /// re-measurement.
        /// </summary>
        private bool _isSizeAvailable;
        /// <summary>
        /// Available size from the previous MeasureOverride, compared against the next one to
        /// detect a size change.
        /// </summary>
        private Size _previousSize;

        /// <summary>
        /// Gives a child's offset and width on the horizontal axis. Stretch uses the full slot
        /// width; the other alignments keep the desired width.
        /// </summary>
        private static void GetChildHorizontalLayout(double x, double width, double desiredWidth,
            HorizontalAlignment alignment, out double childX, out double childWidth)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    childX = x;
                    childWidth = desiredWidth;
                    break;
                case HorizontalAlignment.Center:
                    // Example: x = 0, width = 100, desiredWidth = 40 gives childX = 30. If
                    // desiredWidth is 140, childX is -20 and the overflow is hidden by the panel's
                    // clip.
                    childX = x + (width - desiredWidth)*0.5;
                    childWidth = desiredWidth;
                    break;
                case HorizontalAlignment.Right:
                    // Example: x = 0, width = 100, desiredWidth = 40 gives childX = 60, so the
                    // child's right edge meets the slot's.
                    childX = x + width - desiredWidth;
                    childWidth = desiredWidth;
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
        /// Vertical counterpart of GetChildHorizontalLayout, using the same offset rules for Top,
        /// Center, Bottom and Stretch.
        /// </summary>
        private static void GetChildVerticalLayout(double y, double height, double desiredHeight,
            VerticalAlignment alignment, out double childY, out double childHeight)
        {
            switch (alignment)
            {
                case VerticalAlignment.Top:
                    childY = y;
                    childHeight = desiredHeight;
                    break;
                case VerticalAlignment.Center:
                    childY = y + (height - desiredHeight)*0.5;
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
        /// Elements that are not FrameworkElement carry no alignment, so they are treated as
        /// Stretch on both axes and fill the client rectangle.
        /// </summary>
        private Rect GetChildArrangeRect(Rect clientRect, UIElement child)
        {
            Size desiredSize = child.DesiredSize;
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment verticalAlignment = VerticalAlignment.Stretch;
            var fe = child as FrameworkElement;
            if (fe != null)
            {
                horizontalAlignment = fe.HorizontalAlignment;
                verticalAlignment = fe.VerticalAlignment;
            }

            double childX, childWidth;
            GetChildHorizontalLayout(clientRect.X, clientRect.Width, desiredSize.Width, horizontalAlignment, out childX,
                out childWidth);
            double childY, childHeight;
            GetChildVerticalLayout(clientRect.Y, clientRect.Height, desiredSize.Height, verticalAlignment, out childY,
                out childHeight);
            return new Rect(childX, childY, childWidth, childHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Every child shares this rectangle, so children overlap rather than stack.
            Rect clientRect = new Rect(new Point(0.0, 0.0), finalSize);

            foreach (UIElement child in Children)
            {
                Rect arrangeRect = GetChildArrangeRect(clientRect, child);
                child.Arrange(arrangeRect);
            }

            // The existing geometry is reused when present. A new one is assigned only when Clip
            // is null, such as on the first arrange.
            if (Clip != null)
            {
                Clip.Rect = clientRect;
            }
            else
            {
                RectangleGeometry clip = new RectangleGeometry();
                clip.Rect = clientRect;
                Clip = clip;
            }

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Forces children to re-measure when the available size has changed since the last
            // pass. Each child's Measure may otherwise reuse its earlier result.
            bool needInvalidateChildMeasure = _isSizeAvailable && _previousSize != availableSize;
            _previousSize = availableSize;

            double maxWidth = 0.0;
            double maxHeight = 0.0;
            foreach (UIElement child in Children)
            {
                if (needInvalidateChildMeasure)
                {
                    child.InvalidateMeasure();
                }

                HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch;
                VerticalAlignment verticalAlignment = VerticalAlignment.Stretch;
                var fe = child as FrameworkElement;
                if (fe != null)
                {
                    horizontalAlignment = fe.HorizontalAlignment;
                    verticalAlignment = fe.VerticalAlignment;
                }

                // An aligned (non-Stretch) axis is measured with infinite room, so the child
                // reports its natural size, which the arrange helpers then position.
                Size childAvailableSize = new Size(
                    horizontalAlignment == HorizontalAlignment.Stretch ? availableSize.Width : double.PositiveInfinity,
                    verticalAlignment == VerticalAlignment.Stretch ? availableSize.Height : double.PositiveInfinity);

                child.Measure(childAvailableSize);

                Size desiredSize = child.DesiredSize;
                maxWidth = Math.Max(maxWidth, desiredSize.Width);
                maxHeight = Math.Max(maxHeight, desiredSize.Height);
            }

            // Example: with infinite available width and children 50 and 80 wide, the panel asks
            // for 80. With a finite width of 200, it asks for 200 whatever its children need.
            Size desiredSizeOfAll = new Size(
                double.IsInfinity(availableSize.Width) ? maxWidth : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? maxHeight : availableSize.Height);
            _isSizeAvailable = true;
            return desiredSizeOfAll;
        }
    }
}
