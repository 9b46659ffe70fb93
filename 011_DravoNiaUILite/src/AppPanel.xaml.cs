/*
 * Declares the dependency properties of AppPanel: the bar contents and their open flags, the main
 * content, styling values for each bar, and three values that layout writes back (ContentPadding
 * and the two visible heights). Only the two open flags have change callbacks. These callbacks
 * filter out no-op changes and forward the rest to the instance methods that queue the bar
 * animation. The ContentProperty attribute sends a child element written inside AppPanel in XAML
 * to Content.
 */
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
    [ContentProperty(Name = "Content")]
    public sealed partial class AppPanel : Control
    {
        /// <summary>
        /// Has no change callback, so assigning or clearing bar content alone neither shows nor
        /// animates the bar. The bar follows it only on the next open-flag change or template
        /// apply, while the next arrange pass recomputes the heights and padding.
        /// </summary>
        public static readonly DependencyProperty TopBarProperty =
            DependencyProperty.Register("TopBar", typeof(object), typeof(AppPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so both bars start closed and collapsed when the template is applied.
        /// </summary>
        public static readonly DependencyProperty IsTopBarOpenProperty =
            DependencyProperty.Register("IsTopBarOpen", typeof(bool), typeof(AppPanel),
                new PropertyMetadata(false, OnIsTopBarOpenPropertyChanged));

        /// <summary>
        /// Like TopBar, this has no callback; content changes take effect only through the next
        /// flag change, template apply or arrange pass.
        /// </summary>
        public static readonly DependencyProperty BottomBarProperty =
            DependencyProperty.Register("BottomBar", typeof(object), typeof(AppPanel),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsBottomBarOpenProperty =
            DependencyProperty.Register("IsBottomBarOpen", typeof(bool), typeof(AppPanel),
                new PropertyMetadata(false, OnIsBottomBarOpenPropertyChanged));

        /// <summary>
        /// Receives XAML child content because of the ContentProperty attribute on the class.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(AppPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Top bar styling values have no change callbacks and are only stored here for the
        /// control's template to bind to. Brushes default to null, so nothing is painted until a
        /// style or caller sets one.
        /// </summary>
        public static readonly DependencyProperty TopBarBackgroundProperty =
            DependencyProperty.Register("TopBarBackground", typeof(Brush), typeof(AppPanel),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TopBarBorderBrushProperty =
            DependencyProperty.Register("TopBarBorderBrush", typeof(Brush), typeof(AppPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Thickness defaults are all-zero, giving no border and no padding.
        /// </summary>
        public static readonly DependencyProperty TopBarBorderThicknessProperty =
            DependencyProperty.Register("TopBarBorderThickness", typeof(Thickness), typeof(AppPanel), 
                new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty TopBarPaddingProperty =
            DependencyProperty.Register("TopBarPadding", typeof(Thickness), typeof(AppPanel), 
                new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Content in the top bar defaults to left and top alignment.
        /// </summary>
        public static readonly DependencyProperty TopBarHorizontalContentAlignmentProperty =
            DependencyProperty.Register("TopBarHorizontalContentAlignment", typeof(HorizontalAlignment), typeof(AppPanel), 
                new PropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty TopBarVerticalContentAlignmentProperty =
            DependencyProperty.Register("TopBarVerticalContentAlignment", typeof(VerticalAlignment), typeof(AppPanel), 
                new PropertyMetadata(VerticalAlignment.Top));

        /// <summary>
        /// Bottom bar styling mirrors the top bar, including defaults of null brushes and zero
        /// thicknesses.
        /// </summary>
        public static readonly DependencyProperty BottomBarBackgroundProperty =
            DependencyProperty.Register("BottomBarBackground", typeof(Brush), typeof(AppPanel),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BottomBarBorderBrushProperty =
            DependencyProperty.Register("BottomBarBorderBrush", typeof(Brush), typeof(AppPanel),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BottomBarBorderThicknessProperty =
            DependencyProperty.Register("BottomBarBorderThickness", typeof(Thickness), typeof(AppPanel), 
                new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty BottomBarPaddingProperty =
            DependencyProperty.Register("BottomBarPadding", typeof(Thickness), typeof(AppPanel), 
                new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty BottomBarHorizontalContentAlignmentProperty =
            DependencyProperty.Register("BottomBarHorizontalContentAlignment", typeof(HorizontalAlignment), typeof(AppPanel), 
                new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// The default is Top here as well, the same as for the top bar.
        /// </summary>
        public static readonly DependencyProperty BottomBarVerticalContentAlignmentProperty =
            DependencyProperty.Register("BottomBarVerticalContentAlignment", typeof(VerticalAlignment), typeof(AppPanel), 
                new PropertyMetadata(VerticalAlignment.Top));

        /// <summary>
        /// Written by ArrangeOverride as (0, top height, 0, bottom height). It stays all-zero until
        /// the template is applied and an arrange pass runs.
        /// </summary>
        public static readonly DependencyProperty ContentPaddingProperty =
            DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(AppPanel),
                new PropertyMetadata(new Thickness()));

        /// <summary>
        /// The default is the double literal 0.0 because the registered type is double; the default
        /// value must match that type.
        /// </summary>
        public static readonly DependencyProperty TopBarVisibleHeightProperty =
            DependencyProperty.Register("TopBarVisibleHeight", typeof(double), typeof(AppPanel),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty BottomBarVisibleHeightProperty =
            DependencyProperty.Register("BottomBarVisibleHeight", typeof(double), typeof(AppPanel),
                new PropertyMetadata(0.0));


        /// <summary>
        /// Content shown inside the top bar container; any object, including null, which keeps the
        /// bar closed whatever IsTopBarOpen says.
        /// </summary>
        public object TopBar
        {
            get { return GetValue(TopBarProperty); }
            set { SetValue(TopBarProperty, value); }
        }

        /// <summary>
        /// Forwards only real changes. A null new value, an unchanged value, or an owner that is
        /// not an AppPanel are dropped. For example, false to true calls OnIsTopBarOpenChanged
        /// once.
        /// </summary>
        private static void OnIsTopBarOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            if (e.OldValue != null && (bool)e.NewValue == (bool)e.OldValue)
                return;
            var notifyMe = d as AppPanel;
            if (notifyMe == null)
                return;
            notifyMe.OnIsTopBarOpenChanged();
        }

        /// <summary>
        /// Setting this starts the slide animation on the dispatcher once the template is applied.
        /// Before that, the value is only applied when the template arrives.
        /// </summary>
        public bool IsTopBarOpen
        {
            get { return (bool)GetValue(IsTopBarOpenProperty); }
            set { SetValue(IsTopBarOpenProperty, value); }
        }

        public object BottomBar
        {
            get { return GetValue(BottomBarProperty); }
            set { SetValue(BottomBarProperty, value); }
        }

        /// <summary>
        /// Same filtering as the top bar callback, forwarding to OnIsBottomBarOpenChanged.
        /// </summary>
        private static void OnIsBottomBarOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            if (e.OldValue != null && (bool)e.NewValue == (bool)e.OldValue)
                return;
            var notifyMe = d as AppPanel;
            if (notifyMe == null)
                return;
            notifyMe.OnIsBottomBarOpenChanged();
        }

        public bool IsBottomBarOpen
        {
            get { return (bool)GetValue(IsBottomBarOpenProperty); }
            set { SetValue(IsBottomBarOpenProperty, value); }
        }

        /// <summary>
        /// Main area content, kept separate from the bars; layout exposes ContentPadding so the
        /// template can keep it clear of open bars.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public Brush TopBarBackground
        {
            get { return (Brush)GetValue(TopBarBackgroundProperty); }
            set { SetValue(TopBarBackgroundProperty, value); }
        }

        public Brush TopBarBorderBrush
        {
            get { return (Brush)GetValue(TopBarBorderBrushProperty); }
            set { SetValue(TopBarBorderBrushProperty, value); }
        }

        public Thickness TopBarBorderThickness
        {
            get { return (Thickness)GetValue(TopBarBorderThicknessProperty); }
            set { SetValue(TopBarBorderThicknessProperty, value); }
        }

        public Thickness TopBarPadding
        {
            get { return (Thickness)GetValue(TopBarPaddingProperty); }
            set { SetValue(TopBarPaddingProperty, value); }
        }

        public HorizontalAlignment TopBarHorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(TopBarHorizontalContentAlignmentProperty); }
            set { SetValue(TopBarHorizontalContentAlignmentProperty, value); }
        }

        public VerticalAlignment TopBarVerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(TopBarVerticalContentAlignmentProperty); }
            set { SetValue(TopBarVerticalContentAlignmentProperty, value); }
        }

        public Brush BottomBarBackground
        {
            get { return (Brush)GetValue(BottomBarBackgroundProperty); }
            set { SetValue(BottomBarBackgroundProperty, value); }
        }

        public Brush BottomBarBorderBrush
        {
            get { return (Brush)GetValue(BottomBarBorderBrushProperty); }
            set { SetValue(BottomBarBorderBrushProperty, value); }
        }

        public Thickness BottomBarBorderThickness
        {
            get { return (Thickness)GetValue(BottomBarBorderThicknessProperty); }
            set { SetValue(BottomBarBorderThicknessProperty, value); }
        }

        public Thickness BottomBarPadding
        {
            get { return (Thickness)GetValue(BottomBarPaddingProperty); }
            set { SetValue(BottomBarPaddingProperty, value); }
        }

        public HorizontalAlignment BottomBarHorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(BottomBarHorizontalContentAlignmentProperty); }
            set { SetValue(BottomBarHorizontalContentAlignmentProperty, value); }
        }

        public VerticalAlignment BottomBarVerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(BottomBarVerticalContentAlignmentProperty); }
            set { SetValue(BottomBarVerticalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// The private setter means only this class writes it, from ArrangeOverride.
        /// </summary>
        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            private set { SetValue(ContentPaddingProperty, value); }
        }

        /// <summary>
        /// Public setter, but ArrangeOverride overwrites it on every arrange after the template is
        /// applied, so an outside value lasts only until the next arrange.
        /// </summary>
        public double TopBarVisibleHeight
        {
            get { return (double)GetValue(TopBarVisibleHeightProperty); }
            set { SetValue(TopBarVisibleHeightProperty, value); }
        }

        /// <summary>
        /// Like TopBarVisibleHeight, this is reset on each arrange to the bottom container's actual
        /// height, or 0 when the bar is closed or empty.
        /// </summary>
        public double BottomBarVisibleHeight
        {
            get { return (double)GetValue(BottomBarVisibleHeightProperty); }
            set { SetValue(BottomBarVisibleHeightProperty, value); }
        }
    }
}
