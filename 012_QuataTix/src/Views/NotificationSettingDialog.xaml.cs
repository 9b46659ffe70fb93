using DravoNia.UI.Lite;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace QuataTix.Views
{
    public sealed partial class NotificationSettingDialog : UserControl
    {
        public NotificationSettingDialog()
        {
            this.InitializeComponent();

            // The detail fields can be edited while the relay is on and its settings may change;
            // a resource is not in the tree, so its operands are bound to the view model here.
            BindingOperations.SetBinding(CanEditDetails, BooleanAnd.Value1Property, new Binding { Source = DataContext, Path = new PropertyPath("IsEnabled") });
            BindingOperations.SetBinding(CanEditDetails, BooleanAnd.Value2Property, new Binding { Source = DataContext, Path = new PropertyPath("CanChangeNotificationAcceralatorSettings") });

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
