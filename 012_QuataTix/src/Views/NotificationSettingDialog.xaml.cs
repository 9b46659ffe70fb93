using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views
{
    public sealed partial class NotificationSettingDialog : UserControl
    {
        public NotificationSettingDialog()
        {
            this.InitializeComponent();

            if (!Windows.ApplicationModel.DesignMode.DesignModeEnabled)
            {
                // 実行中は詳細を非表示(開いた時にアニメーションを再生したい)
                this.DetailPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The show and hide buttons switch visibility in turn, so only one of the show button and
        /// the panel is visible at any time.
        /// </summary>
        private void ShowDetailButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDetailButton.Visibility = Visibility.Collapsed;
            DetailPanel.Visibility = Visibility.Visible;
        }

        private void HideDetailButton_Click(object sender, RoutedEventArgs e)
        {
            DetailPanel.Visibility = Visibility.Collapsed;
            ShowDetailButton.Visibility = Visibility.Visible;
        }
    }
}
