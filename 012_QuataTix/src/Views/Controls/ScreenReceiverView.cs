/*
 * Loads its markup in the constructor and adds two double dependency properties for its host to
 * set, BottomPadding and BottomPaddingForPlayer, both defaulting to 0.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Shows a received screen, leaving room at the bottom.
    /// </summary>
    public sealed partial class ScreenReceiverView : UserControl
    {
        public ScreenReceiverView()
        {
            // Must run first in the constructor, so that the markup is loaded before the control
            // is used.
            InitializeComponent();
        }

        public static readonly DependencyProperty BottomPaddingProperty = DependencyProperty.Register("BottomPadding", typeof(double), typeof(ScreenReceiverView), new PropertyMetadata(0d));
        /// <summary>
        /// This padding is kept separate from BottomPadding, so each of the two can be set
        /// independently of the other.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingForPlayerProperty = DependencyProperty.Register("BottomPaddingForPlayer", typeof(double), typeof(ScreenReceiverView), new PropertyMetadata(0d));

        public double BottomPadding
        {
            get { return (double)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }

        public double BottomPaddingForPlayer
        {
            get { return (double)GetValue(BottomPaddingForPlayerProperty); }
            set { SetValue(BottomPaddingForPlayerProperty, value); }
        }
    }
}
