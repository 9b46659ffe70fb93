/*
 * Exposes the control's current rendered size as the dependency properties EnsureWidth and
 * EnsureHeight. It updates them on every SizeChanged, so bindings elsewhere can follow the panel's
 * actual size.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.UI.Controls
{
    public sealed class EnsureSizePanel : ContentControl
    {
        /// <summary>
        /// Both properties stay at 0.0 until the first layout pass raises SizeChanged.
        /// </summary>
        public static readonly DependencyProperty EnsureWidthProperty = DependencyProperty.Register("EnsureWidth", typeof(double), typeof(EnsureSizePanel), new PropertyMetadata(0.0));
        public static readonly DependencyProperty EnsureHeightProperty = DependencyProperty.Register("EnsureHeight", typeof(double), typeof(EnsureSizePanel), new PropertyMetadata(0.0));

        public EnsureSizePanel()
        {
            SizeChanged += EnsureSizePanel_SizeChanged;
        }

        public double EnsureWidth
        {
            get
            {
                return (double)GetValue(EnsureWidthProperty);
            }
            set
            {
                SetValue(EnsureWidthProperty, value);
            }
        }

        public double EnsureHeight
        {
            get
            {
                return (double)GetValue(EnsureHeightProperty);
            }
            set
            {
                SetValue(EnsureHeightProperty, value);
            }
        }

        private void EnsureSizePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Values set from outside are overwritten on the next size change.
            EnsureWidth = e.NewSize.Width;
            EnsureHeight = e.NewSize.Height;
        }
    }
}
