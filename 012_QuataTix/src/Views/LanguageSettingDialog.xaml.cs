using Windows.UI.Xaml.Controls;

namespace QuataTix.Views
{
    /// <summary>
    /// The dialog of the LanguageSetting token, shown by the user dialog service; its view model does the work.
    /// </summary>
    public sealed partial class LanguageSettingDialog : UserControl
    {
        public LanguageSettingDialog()
        {
            this.InitializeComponent();
        }
    }
}
