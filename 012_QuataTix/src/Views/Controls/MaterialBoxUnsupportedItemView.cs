using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. A material the app cannot show: its name, with save to file and Close.
    /// </summary>
    public sealed partial class MaterialBoxUnsupportedItemView : UserControl
    {
        public MaterialBoxUnsupportedItemView()
        {
            InitializeComponent();
        }
    }
}
