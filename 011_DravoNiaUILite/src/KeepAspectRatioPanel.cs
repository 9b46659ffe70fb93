/*
 * A panel that sizes its children to a target width-to-height ratio. The ratio comes from
 * AspectSource, or from FallbackAspectSource (4:3 by default) when AspectSource has a NaN,
 * infinite or zero side. MeasureOverride picks one of four paths depending on which available
 * dimensions are infinite. ArrangeOverride hands the children to ChildrenLayoutHelper along with
 * the panel's DesiredSize. The _isMeasured flag ensures that ratio changes invalidate measure only
 * after a first measure pass has run.
 */
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class KeepAspectRatioPanel : Panel
    {
        public static readonly DependencyProperty FallbackAspectSourceProperty =
            DependencyProperty.Register(
                "FallbackAspectSource",
                typeof(Size),
                typeof(KeepAspectRatioPanel),
                new PropertyMetadata(new Size(4.0, 3.0), OnAspectSourcePropertyChanged));

        /// <summary>
        /// The default empty Size has zero sides, so until AspectSource is set the panel uses the
        /// fallback ratio.
        /// </summary>
        public static readonly DependencyProperty AspectSourceProperty =
            DependencyProperty.Register(
                "AspectSource",
                typeof(Size),
                typeof(KeepAspectRatioPanel),
                new PropertyMetadata(new Size(), OnAspectSourcePropertyChanged));

        /// <summary>
        /// Stays false until the first MeasureOverride, so ratio changes made during initialisation
        /// do not request a redundant re-measure.
        /// </summary>
        private bool _isMeasured = false;

        public KeepAspectRatioPanel()
            : base()
        {
            // Centring by default lets the ratio-constrained area sit in the middle of the space
            // the parent offers rather than stretching to fill it.
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }

        public Size FallbackAspectSource
        {
            get { return (Size)GetValue(FallbackAspectSourceProperty); }
            set { SetValue(FallbackAspectSourceProperty, value); }
        }

        private static void OnAspectSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as KeepAspectRatioPanel;
            if (_this == null)
            {
                return;
            }
            _this.OnAspectSourceChanged();
        }

        private void OnAspectSourceChanged()
        {
            if (!_isMeasured)
            {
                return;
            }
            InvalidateMeasure();
        }

        public Size AspectSource
        {
            get { return (Size)GetValue(AspectSourceProperty); }
            set { SetValue(AspectSourceProperty, value); }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ChildrenLayoutHelper.ArrangeChildren(Children, finalSize, DesiredSize);
            return finalSize;
        }

        /// <summary>
        /// Picks AspectSource unless either of its sides is NaN, infinite or zero, in which case it
        /// falls back to FallbackAspectSource without checking that one.
        /// </summary>
        private Size EnableAspectSource
        {
            get
            {
                var aspectSource = AspectSource;
                if (Math2D.IsNaNOrInfinityOrZero(aspectSource.Width) ||
                    Math2D.IsNaNOrInfinityOrZero(aspectSource.Height))
                {
                    return FallbackAspectSource;
                }
                return aspectSource;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var aspectSouece = EnableAspectSource;
            // When even the fallback is unusable, no ratio is applied and the children's own
            // measured size is returned.
            if (Math2D.IsNaNOrInfinityOrZero(aspectSouece.Width) ||
                Math2D.IsNaNOrInfinityOrZero(aspectSouece.Height))
            {
                var defaultSize = ChildrenLayoutHelper.MeasureChildren(Children, availableSize);
                _isMeasured = true;
                return defaultSize;
            }

            var isInfiniteWidth = double.IsInfinity(availableSize.Width);
            var isInfiniteHeight = double.IsInfinity(availableSize.Height);

            Size desiredSize;
            if (isInfiniteWidth && isInfiniteHeight)
            {
                var childrenSize = ChildrenLayoutHelper.MeasureChildren(Children, availableSize);
                _isMeasured = true;
                // With no constraint on either axis, the children's natural size is scaled by a
                // factor derived from the rectangle Math2D.CreateUniformRect builds for that size
                // and ratio. For each axis, the rectangle's extent plus twice its offset on that
                // axis is divided by the matching ratio side.
                var keepAspectRatioRect = Math2D.CreateUniformRect(childrenSize, aspectSouece);
                var widthScale = (keepAspectRatioRect.X * 2.0 + keepAspectRatioRect.Width) / aspectSouece.Width;
                var heightRatio = (keepAspectRatioRect.Y * 2.0 + keepAspectRatioRect.Height) / aspectSouece.Height;
                return new Size(childrenSize.Width * widthScale, childrenSize.Height * heightRatio);
            }
            else if (isInfiniteWidth)
            {
                var childrenSize = ChildrenLayoutHelper.MeasureChildren(Children, availableSize);
                _isMeasured = true;
                // With unbounded width, only width is scaled: a 16:9 ratio and children measuring
                // 100×50 give 177.8×50.
                var widthRatio = aspectSouece.Width / aspectSouece.Height;
                return new Size(childrenSize.Width * widthRatio, childrenSize.Height);
            }
            else if (isInfiniteHeight)
            {
                var childrenSize = ChildrenLayoutHelper.MeasureChildren(Children, availableSize);
                _isMeasured = true;
                // With unbounded height, only height is scaled: a 16:9 ratio and children
                // measuring 100×50 give 100×28.125.
                var heightRatio = aspectSouece.Height / aspectSouece.Width;
                return new Size(childrenSize.Width, childrenSize.Height * heightRatio);
            }

            // With both dimensions finite, the largest ratio-preserving size that fits is
            // computed, and every child is measured against that size rather than the full
            // available size.
            desiredSize = Math2D.CreateUniformSize(aspectSouece, availableSize);

            foreach (UIElement child in Children)
            {
                child.Measure(desiredSize);
            }
            _isMeasured = true;
            return desiredSize;
        }
    }
}
