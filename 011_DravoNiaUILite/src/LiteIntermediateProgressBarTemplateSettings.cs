/*
 * A bindable bag of animation geometry values that LiteIntermediateProgressBar recomputes from its
 * width on every SizeChanged event. The values are dependency properties, so template bindings and
 * animations that read them pick up each update. All six values default to 0.0 until the owning
 * bar's first size change.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class LiteIntermediateProgressBarTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Set by the bar to its width minus EllipseAnimationEndPosition; a width of 300 gives 100.
        /// </summary>
        public static readonly DependencyProperty ContainerAnimationEndPositionProperty =
            DependencyProperty.Register(
                "ContainerAnimationEndPosition",
                typeof(double),
                typeof(LiteIntermediateProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double ContainerAnimationEndPosition
        {
            get { return (double)GetValue(ContainerAnimationEndPositionProperty); }
            set { SetValue(ContainerAnimationEndPositionProperty, value); }
        }

        /// <summary>
        /// Set by the bar to a constant -63, independent of width.
        /// </summary>
        public static readonly DependencyProperty ContainerAnimationStartPositionProperty =
            DependencyProperty.Register(
                "ContainerAnimationStartPosition",
                typeof(double),
                typeof(LiteIntermediateProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double ContainerAnimationStartPosition
        {
            get { return (double)GetValue(ContainerAnimationStartPositionProperty); }
            set { SetValue(ContainerAnimationStartPositionProperty, value); }
        }

        /// <summary>
        /// Set by the bar to twice EllipseAnimationWellPosition, which equals two thirds of the
        /// width.
        /// </summary>
        public static readonly DependencyProperty EllipseAnimationEndPositionProperty =
            DependencyProperty.Register(
                "EllipseAnimationEndPosition",
                typeof(double),
                typeof(LiteIntermediateProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double EllipseAnimationEndPosition
        {
            get { return (double)GetValue(EllipseAnimationEndPositionProperty); }
            set { SetValue(EllipseAnimationEndPositionProperty, value); }
        }

        /// <summary>
        /// Set by the bar to one third of its width, so 100 for a 300-wide bar.
        /// </summary>
        public static readonly DependencyProperty EllipseAnimationWellPositionProperty =
            DependencyProperty.Register(
                "EllipseAnimationWellPosition",
                typeof(double),
                typeof(LiteIntermediateProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double EllipseAnimationWellPosition
        {
            get { return (double)GetValue(EllipseAnimationWellPositionProperty); }
            set { SetValue(EllipseAnimationWellPositionProperty, value); }
        }

        /// <summary>
        /// Set by the bar to a constant 6, independent of width.
        /// </summary>
        public static readonly DependencyProperty EllipseDiameterProperty =
            DependencyProperty.Register(
                "EllipseDiameter",
                typeof(double),
                typeof(LiteIntermediateProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double EllipseDiameter
        {
            get { return (double)GetValue(EllipseDiameterProperty); }
            set { SetValue(EllipseDiameterProperty, value); }
        }

        /// <summary>
        /// Set by the bar to a constant 9, independent of width.
        /// </summary>
        public static readonly DependencyProperty EllipseOffsetProperty =
            DependencyProperty.Register(
                "EllipseOffset",
                typeof(double),
                typeof(LiteIntermediateProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double EllipseOffset
        {
            get { return (double)GetValue(EllipseOffsetProperty); }
            set { SetValue(EllipseOffsetProperty, value); }
        }
    }
}
