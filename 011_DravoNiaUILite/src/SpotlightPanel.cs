/*
 * Defines a templated control with no logic of its own. It exposes a lighting flag, a rectangle
 * given by position and size, and a brush, all as dependency properties for its default style.
 * None of these properties has a change callback, so any visual response to them happens in the
 * template, not in this class.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace DravoNia.UI.Lite
{
    public sealed class SpotlightPanel : Control
    {
        #region IsLighting

        /// <summary>
        /// False by default, and the class itself never reads it.
        /// </summary>
        public static readonly DependencyProperty IsLightingProperty =
            DependencyProperty.Register(
            "IsLighting",
            typeof(bool),
            typeof(SpotlightPanel),
            new PropertyMetadata(false));

        public bool IsLighting
        {
            get { return (bool)this.GetValue(IsLightingProperty); }
            set { this.SetValue(IsLightingProperty, value); }
        }
        #endregion

        #region SpotlightX

        /// <summary>
        /// SpotlightX, SpotlightY, SpotlightWidth and SpotlightHeight all default to 0.0, so the
        /// rectangle is empty until values are set.
        /// </summary>
        public static readonly DependencyProperty SpotlightXProperty =
            DependencyProperty.Register(
            "SpotlightX",
            typeof(double),
            typeof(SpotlightPanel),
            new PropertyMetadata(0.0));

        public double SpotlightX
        {
            get { return (double)this.GetValue(SpotlightXProperty); }
            set { this.SetValue(SpotlightXProperty, value); }
        }
        #endregion

        #region SpotlightY

        public static readonly DependencyProperty SpotlightYProperty =
            DependencyProperty.Register(
            "SpotlightY",
            typeof(double),
            typeof(SpotlightPanel),
            new PropertyMetadata(0.0));

        public double SpotlightY
        {
            get { return (double)this.GetValue(SpotlightYProperty); }
            set { this.SetValue(SpotlightYProperty, value); }
        }
        #endregion

        #region SpotlightWidth

        public static readonly DependencyProperty SpotlightWidthProperty =
            DependencyProperty.Register(
            "SpotlightWidth",
            typeof(double),
            typeof(SpotlightPanel),
            new PropertyMetadata(0.0));

        public double SpotlightWidth
        {
            get { return (double)this.GetValue(SpotlightWidthProperty); }
            set { this.SetValue(SpotlightWidthProperty, value); }
        }
        #endregion

        #region SpotlightHeight

        public static readonly DependencyProperty SpotlightHeightProperty =
            DependencyProperty.Register(
            "SpotlightHeight",
            typeof(double),
            typeof(SpotlightPanel),
            new PropertyMetadata(0.0));

        public double SpotlightHeight
        {
            get { return (double)this.GetValue(SpotlightHeightProperty); }
            set { this.SetValue(SpotlightHeightProperty, value); }
        }
        #endregion

        #region SpotlightBrush

        /// <summary>
        /// Null by default.
        /// </summary>
        public static readonly DependencyProperty SpotlightBrushProperty =
            DependencyProperty.Register(
            "SpotlightBrush",
            typeof(Brush),
            typeof(SpotlightPanel),
            new PropertyMetadata(null));

        public Brush SpotlightBrush
        {
            get { return (Brush)this.GetValue(SpotlightBrushProperty); }
            set { this.SetValue(SpotlightBrushProperty, value); }
        }
        #endregion

        /// <summary>
        /// Makes the framework look up the default style keyed by this type.
        /// </summary>
        public SpotlightPanel()
        {
            this.DefaultStyleKey = typeof(SpotlightPanel);
        }
    }
}
