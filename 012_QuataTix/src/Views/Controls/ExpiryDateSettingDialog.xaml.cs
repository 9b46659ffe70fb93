/*
 * Code-behind for a dialog whose constructor only loads the content declared in its XAML.
 */
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace QuataTix.Views.Controls
{
    public sealed partial class ExpiryDateSettingDialog
    {
        public ExpiryDateSettingDialog()
        {
            this.InitializeComponent();
        }
    }
}
