using Windows.UI.Xaml.Controls;

namespace QuataTix.Views
{
    /// <summary>
    /// The dialog of the ServerSetting token, shown by the user dialog service; its view model does the work.
    /// </summary>
    public sealed partial class ServerSettingDialog : UserControl
    {
        public ServerSettingDialog()
        {
            this.InitializeComponent();
        }
    }
}
