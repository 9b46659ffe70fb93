using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// Not in the first commit; the app's XAML type info creates it. The material box: the current folder's items, each opened by a click, with Back and Close.
    /// </summary>
    public sealed partial class MaterialBoxDialog : UserControl
    {
        public MaterialBoxDialog()
        {
            InitializeComponent();
        }
    }
}
