using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The desktop's trash box: cards dropped on it are removed; the desktop page sets IsDragOver
    /// while a dragged card is over it.
    /// </summary>
    public sealed class TrashBox : Control
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(TrashBox), new PropertyMetadata(true));

        public static readonly DependencyProperty IsDragOverProperty =
            DependencyProperty.Register(nameof(IsDragOver), typeof(bool), typeof(TrashBox), new PropertyMetadata(false));

        public TrashBox()
        {
            DefaultStyleKey = typeof(TrashBox);
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsDragOver
        {
            get { return (bool)GetValue(IsDragOverProperty); }
            set { SetValue(IsDragOverProperty, value); }
        }
    }
}
