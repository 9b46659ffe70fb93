/*
 * Sizes a panel's children to a box derived from Area and an aspect ratio. MeasureOverride takes
 * the aspect from AspectSource, or from FallbackAspectSource (4x3 by default) when AspectSource
 * fails Math2D.IsNaNOrInfinityOrZero, turns it and Area into a size with Math2D.FitWithinArea,
 * shrinks that size to the available space and measures every child with it. ArrangeOverride
 * builds a rectangle with Math2D inside the final size and aligns each child within it by the
 * child's own alignment. Changes to Area or either aspect source invalidate measure once a first
 * measure has run.
 */
using DravoNia.Foundation;
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class FitAreaPanel : Panel
    {
        /// <summary>
        /// Centers the panel itself in its parent by default; local values set in XAML override
        /// these.
        /// </summary>
        public FitAreaPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// An Area that Math2D.IsNaNOrInfinityOrZero rejects, including the 0.0 default, makes
        /// measuring ignore the aspect ratio and size to the children instead.
        /// </summary>
        public static readonly DependencyProperty AreaProperty =
            DependencyProperty.Register("Area", typeof(double), typeof(FitAreaPanel), new PropertyMetadata(0.0, OnAspectSourcePropertyChanged));
        public double Area
        {
            get { return (double)GetValue(AreaProperty); }
            set { SetValue(AreaProperty, value); }
        }

        /// <summary>
        /// Used in place of AspectSource whenever the latter fails the check in EnableAspectSource;
        /// its own value is checked again in MeasureOverride.
        /// </summary>
        public static readonly DependencyProperty FallbackAspectSourceProperty =
            DependencyProperty.Register("FallbackAspectSource", typeof(Size), typeof(FitAreaPanel), new PropertyMetadata(new Size(4, 3), OnAspectSourcePropertyChanged));
        public Size FallbackAspectSource
        {
            get { return (Size)GetValue(FallbackAspectSourceProperty); }
            set { SetValue(FallbackAspectSourceProperty, value); }
        }

        private static void OnAspectSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as FitAreaPanel;
            if (panel == null)
            {
                return;
            }
            panel.OnAspectSourceChanged();
        }

        /// <summary>
        /// Set by every path through MeasureOverride and never cleared, so property changes before
        /// the first measure skip InvalidateMeasure; that first measure reads the current values
        /// anyway.
        /// </summary>
        bool _isMeasured = false;
        private void OnAspectSourceChanged()
        {
            if (!_isMeasured)
            {
                return;
            }
            InvalidateMeasure();
        }

        /// <summary>
        /// Defaults to an empty Size, whose zero sides send EnableAspectSource to
        /// FallbackAspectSource.
        /// </summary>
        public static readonly DependencyProperty AspectSourceProperty =
            DependencyProperty.Register("AspectSource", typeof(Size), typeof(FitAreaPanel), new PropertyMetadata(new Size(), OnAspectSourcePropertyChanged));
        public Size AspectSource
        {
            get { return (Size)GetValue(AspectSourceProperty); }
            set { SetValue(AspectSourceProperty, value); }
        }

        /// <summary>
        /// Places a child along one axis inside a slot: non-stretch alignments use the smaller of
        /// slot and desired width, and Stretch takes the whole slot. Example: x 10, width 100,
        /// desired 40 and Center give childX 10 + 30 = 40 and childWidth 40; an alignment outside
        /// the four cases throws ArgumentOutOfRangeException.
        /// </summary>
        private static void GetChildHorizontalLayout(
            double x, double width,
            double desiredWidth, HorizontalAlignment alignment,
            out double childX, out double childWidth)
        {
            var minWidth = Math.Min(width, desiredWidth);
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    childX = x;
                    childWidth = minWidth;
                    break;
                case HorizontalAlignment.Center:
                    childX = (x + ((width - minWidth) * 0.5));
                    childWidth = (minWidth);
                    break;
                case HorizontalAlignment.Right:
                    childX = (x + (width - minWidth));
                    childWidth = (minWidth);
                    break;
                case HorizontalAlignment.Stretch:
                    childX = (x);
                    childWidth = (width);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Vertical twin of GetChildHorizontalLayout, with the same rules for Top, Center, Bottom
        /// and Stretch.
        /// </summary>
        private static void GetChildVerticalLayout(
             double y, double height,
             double desiredHeight, VerticalAlignment alignment,
             out double childY, out double childHeight)
        {
            var minHeight = Math.Min(desiredHeight, height);
            switch (alignment)
            {
                case VerticalAlignment.Top:
                    childY = y;
                    childHeight = minHeight;
                    break;
                case VerticalAlignment.Center:
                    childY = (y + ((height - minHeight) * 0.5));
                    childHeight = (minHeight);
                    break;
                case VerticalAlignment.Bottom:
                    childY = (y + (height - minHeight));
                    childHeight = (minHeight);
                    break;
                case VerticalAlignment.Stretch:
                    childY = (y);
                    childHeight = (height);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private Rect GetChildArrangeRect(Rect clientRect, UIElement child)
        {
            var desiredSize = child.DesiredSize;

            // Elements that are not a FrameworkElement have no alignment properties and fall back
            // to Stretch on both axes.
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment verticalAlignment = VerticalAlignment.Stretch;

            var fChild = child as FrameworkElement;
            if (fChild != null)
            {
                horizontalAlignment = fChild.HorizontalAlignment;
                verticalAlignment = fChild.VerticalAlignment;
            }

            double childX, childWidth;
            GetChildHorizontalLayout(
                clientRect.X, clientRect.Width,
                desiredSize.Width, horizontalAlignment,
                out childX, out childWidth);
            double childY, childHeight;
            GetChildVerticalLayout(
                clientRect.Y, clientRect.Height,
                desiredSize.Height, verticalAlignment,
                out childY, out childHeight);
            return new Rect(childX, childY, childWidth, childHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Starts from the panel's own DesiredSize from measure; if the final size is smaller
            // on either axis, the box is rescaled through Math2D.CreateUniformSize before
            // Math2D.CreateUniformRect positions it within finalSize.
            var desiredSize = DesiredSize;
            if (desiredSize.Height > finalSize.Height ||
                desiredSize.Width > finalSize.Width)
            {
                desiredSize = Math2D.CreateUniformSize(desiredSize, finalSize);
            }
            var clientRect = Math2D.CreateUniformRect(desiredSize, finalSize);
            foreach (var child in Children)
            {
                var childRect = GetChildArrangeRect(clientRect, child);
                child.Arrange(childRect);
            }
            return finalSize;
        }

        /// <summary>
        /// Returns AspectSource unless either side fails Math2D.IsNaNOrInfinityOrZero with a 1e-10
        /// tolerance, in which case FallbackAspectSource is returned unchecked.
        /// </summary>
        private Size EnableAspectSource
        {
            get
            {
                const double EPSILON = 1e-10;
                var aspectSource = AspectSource;
                if (Math2D.IsNaNOrInfinityOrZero(aspectSource.Width, EPSILON) ||
                    Math2D.IsNaNOrInfinityOrZero(aspectSource.Height, EPSILON))
                {
                    return FallbackAspectSource;
                }
                return aspectSource;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            const double EPSILON = 1e-10;
            var aspectSource = EnableAspectSource;
            var area = Area;
            // The fallback may itself be degenerate, and so may Area; either sends measuring down
            // the aspect-free path.
            if (Math2D.IsNaNOrInfinityOrZero(aspectSource.Width, EPSILON) ||
                Math2D.IsNaNOrInfinityOrZero(aspectSource.Height, EPSILON) ||
                Math2D.IsNaNOrInfinityOrZero(area, EPSILON))
            {
                var ret = MeasureChildrenIgnoreAspectRatio(availableSize);
                _isMeasured = true;
                return ret;
            }

            // The branches below only shrink this size to fit availableSize and never grow it.
            var size = Math2D.FitWithinArea(area, aspectSource);
            bool isInfinityWidth = double.IsInfinity(availableSize.Width);
            bool isInfinityHeight = double.IsInfinity(availableSize.Height);
            // With neither axis bounded, the size is used as is for every child and as the panel's
            // desired size.
            if (isInfinityWidth && isInfinityHeight)
            {
                foreach (var child in Children)
                {
                    child.Measure(size);
                }
                _isMeasured = true;
                return size;
            }
            // Only height is bounded, so the size is scaled down keeping its ratio. Example: a
            // 400x300 size with available height 150 gives ratio 0.5 and size 200x150.
            if (isInfinityWidth)
            {
                if (size.Height > availableSize.Height)
                {
                    var ratio = availableSize.Height / size.Height;
                    size = new Size(size.Width * ratio, availableSize.Height);
                }
                foreach (var child in Children)
                {
                    child.Measure(size);
                }
                _isMeasured = true;
                return size;
            }
            // Only width is bounded; handled as above with the roles of width and height swapped.
            if (isInfinityHeight)
            {
                if (size.Width > availableSize.Width)
                {
                    var ratio = availableSize.Width / size.Width;
                    size = new Size(availableSize.Width, size.Height * ratio);
                }
                foreach (var child in Children)
                {
                    child.Measure(size);
                }
                _isMeasured = true;
                return size;
            }
            // Both axes bounded: an oversized result is rescaled by Math2D.CreateUniformSize to
            // fit availableSize.
            if (size.Height > availableSize.Height || size.Width > availableSize.Width)
            {
                size = Math2D.CreateUniformSize(size, availableSize);
            }
            foreach (var child in Children)
            {
                child.Measure(size);
            }
            _isMeasured = true;
            return size;
        }

        /// <summary>
        /// Measures each child with the full available size and reports the largest width and
        /// largest height found, taken independently; with no children the result is 0x0.
        /// </summary>
        private Size MeasureChildrenIgnoreAspectRatio(Size availableSize)
        {
            var maxWidth = 0.0;
            var maxHeight = 0.0;
            foreach (var child in Children)
            {
                child.Measure(availableSize);
                var desiredSize = child.DesiredSize;
                maxWidth = Math.Max(maxWidth, desiredSize.Width);
                maxHeight = Math.Max(maxHeight, desiredSize.Height);
            }
            return new Size(maxWidth, maxHeight);
        }
    }
}
