using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Covers the screen while it is locked; UnlockCommand is what its unlock button runs.
    /// </summary>
    public sealed partial class ScreenLockPanel : UserControl
    {
        public ScreenLockPanel()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty UnlockCommandProperty = DependencyProperty.Register("UnlockCommand", typeof(ICommand), typeof(ScreenLockPanel), new PropertyMetadata(null));

        public ICommand UnlockCommand
        {
            get { return (ICommand)GetValue(UnlockCommandProperty); }
            set { SetValue(UnlockCommandProperty, value); }
        }
    }
}
