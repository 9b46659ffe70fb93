/*
 * Holds the ring's computed ellipse diameters and top offsets as dependency properties, so
 * template bindings follow when LiteProgressRing's size handler writes new values. The values stay
 * at 0 and an empty Thickness until the first size change.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class LiteProgressRingTemplateSettings : DependencyObject
    {
        /// <summary>
        /// The size handler sets this to one fifth of the side length. It also feeds both offsets.
        /// </summary>
        public static readonly DependencyProperty LargeEllipseDiameterProperty
            = DependencyProperty.Register("LargeEllipseDiameter", typeof(double), typeof(LiteProgressRingTemplateSettings), new PropertyMetadata(0.0));

        public double LargeEllipseDiameter
        {
            get { return (double)GetValue(LargeEllipseDiameterProperty); }
            set { SetValue(LargeEllipseDiameterProperty, value); }
        }

        /// <summary>
        /// This is the side length divided by about 8.33, so an 80 side gives roughly 9.6.
        /// </summary>
        public static readonly DependencyProperty SmallEllipseDiameterProperty
            = DependencyProperty.Register("SmallEllipseDiameter", typeof(double), typeof(LiteProgressRingTemplateSettings), new PropertyMetadata(0.0));

        public double SmallEllipseDiameter
        {
            get { return (double)GetValue(SmallEllipseDiameterProperty); }
            set { SetValue(SmallEllipseDiameterProperty, value); }
        }

        /// <summary>
        /// Only the top edge is non-zero, at twice the large diameter.
        /// </summary>
        public static readonly DependencyProperty LargeEllipseOffsetProperty
            = DependencyProperty.Register("LargeEllipseOffset", typeof(Thickness), typeof(LiteProgressRingTemplateSettings), new PropertyMetadata(new Thickness()));

        public Thickness LargeEllipseOffset
        {
            get { return (Thickness)GetValue(LargeEllipseOffsetProperty); }
            set { SetValue(LargeEllipseOffsetProperty, value); }
        }

        /// <summary>
        /// This is computed from the large diameter as well, so it equals LargeEllipseOffset.
        /// </summary>
        public static readonly DependencyProperty SmallEllipseOffsetProperty
            = DependencyProperty.Register("SmallEllipseOffset", typeof(Thickness), typeof(LiteProgressRingTemplateSettings), new PropertyMetadata(new Thickness()));

        public Thickness SmallEllipseOffset
        {
            get { return (Thickness)GetValue(SmallEllipseOffsetProperty); }
            set { SetValue(SmallEllipseOffsetProperty, value); }
        }
    }
}
