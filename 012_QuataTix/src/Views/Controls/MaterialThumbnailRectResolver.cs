using Windows.Foundation;
using Windows.UI.Xaml;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Holds the margin and size of a material thumbnail, set in XAML.
    /// </summary>
    public sealed class MaterialThumbnailRectResolver : DependencyObject
    {
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(MaterialThumbnailRectResolver), new PropertyMetadata(default(Thickness)));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(Size), typeof(MaterialThumbnailRectResolver), new PropertyMetadata(default(Size)));

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
    }
}
