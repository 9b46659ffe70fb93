using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The material box folders to choose from, with Back, the submit button and Cancel.
    /// </summary>
    public sealed partial class SelectMaterialBoxFolderDialog : UserControl
    {
        public SelectMaterialBoxFolderDialog()
        {
            InitializeComponent();
        }
    }
}
