/*
 * Settings flyout that shows the bundled third-party license text. The text is read once per
 * process from a file in the app package and cached in a static field, so later instances reuse
 * it.
 */
using DravoNia.Foundation;
using System.Threading.Tasks;
using System;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views
{
    /// <summary>
    /// バージョン情報を表示するページです。
    /// </summary>
    public sealed partial class VersionInformationSettingsFlyout : SettingsFlyout
    {
        private static string _lisensesText = null;
        private static readonly SemaphoreContext SemaphoreContext = new SemaphoreContext(1, 1);

        /// <summary>
        /// The first null check skips locking once the text is cached; the second, inside the
        /// single-slot semaphore, stops a caller that had to wait from reading the file again.
        /// </summary>
        private static async Task<string> GetLisensesTextAsync()
        {
            if (_lisensesText != null)
            {
                return _lisensesText;
            }

            using (var token = SemaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (_lisensesText != null)
                {
                    return _lisensesText;
                }

                var file = await StorageFile.GetFileFromApplicationUriAsync(
                    new Uri("ms-appx:///Assets/ThirdPartyLicenses.txt"));
                _lisensesText = await FileIO.ReadTextAsync(file);

                return _lisensesText;
            }
        }

        public VersionInformationSettingsFlyout()
        {
            this.InitializeComponent();
            var viewModel = this.DataContext as QuataTix.ViewModels.IFlyoutViewModel;
            if (viewModel != null)
            {
                // Lets the view model close the flyout by calling CloseFlyout.
                viewModel.CloseFlyout = this.Hide;
            }
            // LoadContent is async void, so the constructor returns before the text has loaded.
            this.LoadContent();
        }

        private async void LoadContent()
        {
            var lisensesText = await GetLisensesTextAsync();
            // Guards against ContentTextBlock being null when the load finishes.
            if (this.ContentTextBlock != null)
            {
                this.ContentTextBlock.Text = lisensesText;
            }
        }
    }
}
