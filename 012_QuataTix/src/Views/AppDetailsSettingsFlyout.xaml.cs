using QuataTix.ViewModels;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views
{
    /// <summary>
    /// The settings pane's flyout of the app's details; its view model closes it through CloseFlyout.
    /// </summary>
    public sealed partial class AppDetailsSettingsFlyout : SettingsFlyout
    {
        public AppDetailsSettingsFlyout()
        {
            this.InitializeComponent();

            var viewModel = this.DataContext as IFlyoutViewModel;
            if (viewModel != null)
            {
                viewModel.CloseFlyout = this.Hide;
            }
        }
    }
}
