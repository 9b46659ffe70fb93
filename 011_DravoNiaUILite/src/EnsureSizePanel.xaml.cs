/*
 * A ContentControl that copies its own rendered width and height into the EnsureWidth and
 * EnsureHeight dependency properties each time layout changes its size, where bindings can read
 * them.
 */
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class EnsureSizePanel : ContentControl
    {
        public static readonly DependencyProperty EnsureWidthProperty =
            DependencyProperty.Register(nameof(EnsureWidth), typeof(double), typeof(EnsureSizePanel), new PropertyMetadata(0.0));
        public double EnsureWidth
        {
            get { return (double)GetValue(EnsureWidthProperty); }
            set { SetValue(EnsureWidthProperty, value); }
        }

        public static readonly DependencyProperty EnsureHeightProperty =
            DependencyProperty.Register(nameof(EnsureHeight), typeof(double), typeof(EnsureSizePanel), new PropertyMetadata(0.0));
        public double EnsureHeight
        {
            get { return (double)GetValue(EnsureHeightProperty); }
            set { SetValue(EnsureHeightProperty, value); }
        }

        public EnsureSizePanel()
        {
            SizeChanged += EnsureSizePanel_SizeChanged;
        }

        /// <summary>
        /// Both values start at 0.0 and stay there until the first SizeChanged after layout; values
        /// set by hand are overwritten on the next resize.
        /// </summary>
        private void EnsureSizePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            EnsureWidth = e.NewSize.Width;
            EnsureHeight = e.NewSize.Height;
        }
    }
}
