/*
 * Hosts a WebView as an in-dialog browser whose address stays in step with the Uri property of an
 * IWebCardBrowserDialogViewModel data context. A DependencyPropertyReference bound to that Uri
 * navigates the view when the model changes, and the navigation handlers write each new address
 * back to the model and the search bar, with _currentUri holding the last one. The copy and done
 * buttons wrap the current page in a WebViewCapture, pass it to the view model's commands, and
 * show a gray overlay while they run. After each successful load, a script keeps links and
 * window.open inside this view.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Services;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Edit;
using Microsoft.Graphics.Canvas;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Web;

namespace QuataTix.Views.Controls
{
    public sealed partial class WebCardBrowser : UserControl
    {
        /// <summary>
        /// Tracks the view model's Uri through a binding, so a change raises PropertyChanged and
        /// leads to navigation.
        /// </summary>
        private readonly DependencyPropertyReference<Uri> _webPageCardViewModelReference;

        private IWebCardBrowserDialogViewModel ViewModel
        {
            get { return DataContext as IWebCardBrowserDialogViewModel; }
        }

        /// <summary>
        /// Last address seen, from navigation events or the model. It is the address handed to
        /// WebViewCapture, and it stays null until the first navigation.
        /// </summary>
        private Uri _currentUri;
        /// <summary>
        /// Animates CopyTransform to slide the copy snapshot away. Its Completed event hides and
        /// releases the snapshot image.
        /// </summary>
        private readonly ScaleTranslationCoordinator _scaleTranslationCoordinator;

        public WebCardBrowser()
        {
            InitializeComponent();
            _webPageCardViewModelReference = new DependencyPropertyReference<Uri>();
            _webPageCardViewModelReference.PropertyChanged += _webPageCardViewModelReference_PropertyChanged;
            _scaleTranslationCoordinator = new ScaleTranslationCoordinator();
            _scaleTranslationCoordinator.SetTarget(CopyTransform);
            _scaleTranslationCoordinator.Completed += _scaleTranslationCoordinator_Completed;
            DataContextChanged += OnDataContextChanged;
        }

        private void _scaleTranslationCoordinator_Completed(object sender, object e)
        {
            CopyImage.Source = null;
            CopyImage.Visibility = Visibility.Collapsed;
        }

        private async void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // Guards against a second click while the awaited command is still running, because
            // the handler is async and the UI stays responsive.
            if (IsProcessing.Value) return;

            try
            {
                IsProcessing.Value = true;
                ToolBarPanel.IsVisibleContent = false;
                Grayout.Visibility = Visibility.Visible;

                // Uses _currentUri rather than WebBrowser.Source, so the address matches what the
                // handlers last recorded, including addresses seen in frame loads.
                var parameter = new WebViewCaptureCommandParameter(new WebViewCapture(App.ResourceLoader, WebBrowser, _currentUri, WebBrowser.DocumentTitle));
                await ViewModel.CopyCommand.ExecuteAsync(parameter);
                // The command reports success through the parameter. Only then is the page
                // snapshotted and animated, so a failed copy gives no visual feedback.
                if (parameter.IsSucceeded)
                {
                    using (var stream = new Windows.Storage.Streams.InMemoryRandomAccessStream())
                    {
                        await WebBrowser.CapturePreviewToStreamAsync(stream);
                        await stream.FlushAsync();
                        // IgnoreImageCache makes each copy decode the fresh stream rather than
                        // reuse an earlier snapshot.
                        var bitmapImage = new BitmapImage {CreateOptions = BitmapCreateOptions.IgnoreImageCache};
                        await bitmapImage.SetSourceAsync(stream);
                        CopyImage.Source = bitmapImage;
                        CopyImage.Visibility = Visibility.Visible;
                    }
                    // Resets the transform to identity at the origin before each run, so repeated
                    // copies start from the same place.
                    _scaleTranslationCoordinator.Transfrom = new ScaleTranslation(1.0, 1.0, new Windows.Foundation.Point(0, 0));
                    // Moves the snapshot left by the browser's width. For example, an
                    // 800-pixel-wide browser moves it to x = -800, fully off to the left.
                    _scaleTranslationCoordinator.Navigate(new ScaleTranslation(1.0, 1.0, new Windows.Foundation.Point(-WebBrowser.ActualWidth, 0)));
                }
            }
            finally
            {
                // Runs even when the command throws, so the overlay and toolbar never stay stuck.
                Grayout.Visibility = Visibility.Collapsed;
                ToolBarPanel.IsVisibleContent = true;
                IsProcessing.Value = false;
            }
        }

        private void OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            var newViewModel = args.NewValue as IWebCardBrowserDialogViewModel;
            // A null or non-matching data context drops the binding, so a detached model no longer
            // drives navigation.
            if (newViewModel == null)
            {
                _webPageCardViewModelReference.Unsubscribe();
                return;
            }

            _webPageCardViewModelReference.Subscribe(new Binding
            {
                Source = newViewModel,
                Path = new PropertyPath("Uri"),
            });
        }

        private void _webPageCardViewModelReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the Uri from ViewModel again instead of from the event arguments, and does
            // nothing until a Uri is set.
            if (ViewModel?.Uri == null) return;
            // Uri equality compares by value. A Uri that the navigation handlers wrote back and
            // that equals the current Source does not start a second load of the same page.
            if (WebBrowser.Source == ViewModel.Uri) return;
            _currentUri = ViewModel.Uri;
            WebBrowser.Navigate(ViewModel.Uri);
        }

        private void WebBrowser_NavigationStarting(WebView sender, WebViewNavigationStartingEventArgs args)
        {
            IsNavigating.Value = true;
            ErrorMessageTextBlock.Visibility = Visibility.Collapsed;
            SearchBar.QueryText = args.Uri.ToString();
            Log.Debug($"NavigationStarting={args.Uri}");
            // With no view model there is nothing to update, but the search bar still shows the
            // address.
            if (ViewModel != null)
            {
                _currentUri = args.Uri;
                ViewModel.Uri = _currentUri;
            }
        }

        private async void WebBrowser_NavigationCompleted(WebView sender, WebViewNavigationCompletedEventArgs args)
        {
            try
            {
                // Sets the search bar again on completion, because redirects can end on a
                // different address than the one navigation started with.
                SearchBar.QueryText = args.Uri.ToString();
                WebBrowser.Focus(FocusState.Programmatic);
                Log.Debug($"NavigationCompleted={args.Uri}");
                if (ViewModel != null)
                {
                    _currentUri = args.Uri;
                    ViewModel.Uri = _currentUri;
                }

                // Rewrites link targets only after a successful load, because a failed page has no
                // document to patch.
                if (args.IsSuccess)
                {
                    await DisableAnchorsTarget();
                }
                else
                {
                    var status = args.WebErrorStatus;
                    ErrorMessageTextBlock.Text =
                        string.Format(CultureInfo.CurrentUICulture, "Error: {0}({1})", (int) status, status);
                    ErrorMessageTextBlock.Visibility = Visibility.Visible;
                }
            }
            finally
            {
                IsNavigating.Value = false;
            }
        }

        private async Task DisableAnchorsTarget()
        {
            try
            {
                // Disables the control while the script runs. The finally block re-enables it even
                // when the script throws, and the exception is only logged as a warning.
                IsEnabled = false;
                // The script wraps window.open so every call opens in '_self', and it changes any
                // anchor target other than '_self' to '_self'. Only anchors that exist at this
                // moment are changed.
                await WebBrowser.InvokeScriptAsync("eval", new[]
                {
                    @"
window.open = function (open) {
    return function (url, name, features) {
        name = '_self';
        return open.call(window, url, name, features);
    };
}(window.open);
var anchors = document.getElementsByTagName('a');
if (anchors) {
    for (var i = 0; i < anchors.length; i++) {
        var anchor = anchors[i];
        if (anchor) {
            if (anchor.target && anchor.target != '_self') {
                anchor.target = '_self';
            }
        }
    }
}
",
                });
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            finally
            {
                IsEnabled = true;
            }
        }

        private void WebBrowser_FrameContentLoading(WebView sender, WebViewContentLoadingEventArgs args)
        {
            Log.Debug($"FrameContentLoading={args.Uri}");
            // Frame loads on the two listed hosts with the /watch path count as a page change, so
            // the search bar and the model follow those addresses as well.
            if (args.Uri != null)
            {
                if (args.Uri.Host == "www.youtube.com" || args.Uri.Host == "m.youtube.com")
                {
                    if (args.Uri.AbsolutePath == "/watch")
                    {
                        SearchBar.QueryText = args.Uri.ToString();
                        if (ViewModel != null)
                        {
                            _currentUri = args.Uri;
                            ViewModel.Uri = _currentUri;
                        }
                    }
                }
            }
        }

        private void WebBrowser_UnviewableContentIdentified(WebView sender, WebViewUnviewableContentIdentifiedEventArgs args)
        {
            Log.DebugFormat(Log.Current(), "UnviewableContentIdentified {0}", args.Uri);
        }

        private void SearchBar_QuerySubmitted(SearchBox sender, SearchBoxQuerySubmittedEventArgs args)
        {
            try
            {
                var queryText = args.QueryText;
                Uri uri;
                // Absolute URIs navigate directly. Text such as "cats", or a host name with no
                // scheme, fails this check and becomes a search query.
                if (Uri.TryCreate(queryText, UriKind.Absolute, out uri))
                {
                    WebBrowser.Navigate(uri);
                    return;
                }

                // When no view model exists, non-URI text is silently ignored.
                if (ViewModel != null)
                {
                    uri = ViewModel.BuildSearchQuery(queryText);
                    WebBrowser.Navigate(uri);
                    return;
                }
            }
            catch (FormatException ex)
            {
                // A FormatException from building or parsing the query is only logged, and the
                // browser stays on its current page.
                Log.Warn(ex);
            }
        }

        private async void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsProcessing.Value) return;

            try
            {
                IsProcessing.Value = true;
                ToolBarPanel.IsVisibleContent = false;
                Grayout.Visibility = Visibility.Visible;
                var parameter = new WebViewCaptureCommandParameter(new WebViewCapture(App.ResourceLoader, WebBrowser, _currentUri, WebBrowser.DocumentTitle));
                // Done has no success branch. Whatever the command does with the capture, the UI
                // is restored in finally.
                await ViewModel.SubmitCommand.ExecuteAsync(parameter);
            }
            finally
            {
                ToolBarPanel.IsVisibleContent = true;
                Grayout.Visibility = Visibility.Collapsed;
                IsProcessing.Value = false;
            }
        }

        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            WebBrowser.Refresh();
        }

        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            WebBrowser.Stop();
            // Clears the busy flag at once, because a stopped navigation may not raise
            // NavigationCompleted, which normally resets it.
            IsNavigating.Value = false;
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Checks CanGoBack first, so the button does nothing at the start of history.
            if (WebBrowser.CanGoBack) WebBrowser.GoBack();
        }

        private void ForwardButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Checks CanGoForward first, so the button does nothing at the newest history entry.
            if (WebBrowser.CanGoForward) WebBrowser.GoForward();
        }
    }
}
