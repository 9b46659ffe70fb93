// Does what the UWP XAML compiler would generate for WebCardBrowser.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class WebCardBrowser : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// These hold the elements named in the markup and stay null until InitializeComponent's
        /// FindName lookups run, so code-behind must not read them before then.
        /// </summary>
        private global::DravoNia.UI.Lite.BooleanProxy IsNavigating;
        private global::DravoNia.UI.Lite.BooleanProxy IsProcessing;
        private global::DravoNia.UI.Lite.BooleanOr ShowProgressBar;
        private global::DravoNia.UI.Lite.EdgeInOutPanel ToolBarPanel;
        private global::Windows.UI.Xaml.Controls.Image CopyImage;
        private global::Windows.UI.Xaml.Media.CompositeTransform CopyTransform;
        private global::Windows.UI.Xaml.Controls.SearchBox SearchBar;
        private global::Windows.UI.Xaml.Controls.WebView WebBrowser;
        private global::Windows.UI.Xaml.Controls.TextBlock ErrorMessageTextBlock;
        private global::Windows.UI.Xaml.Shapes.Rectangle Grayout;
        private bool _contentLoaded;

        /// <summary>
        /// _contentLoaded makes a second call return at once, so the markup loads once and each
        /// handler is attached once. A name missing from the markup makes FindName return null, and
        /// attaching Click to that null throws.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/WebCardBrowser.xaml"));
            IsNavigating = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsNavigating");
            IsProcessing = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsProcessing");
            ShowProgressBar = (global::DravoNia.UI.Lite.BooleanOr)this.FindName("ShowProgressBar");
            ToolBarPanel = (global::DravoNia.UI.Lite.EdgeInOutPanel)this.FindName("ToolBarPanel");
            CopyImage = (global::Windows.UI.Xaml.Controls.Image)this.FindName("CopyImage");
            CopyTransform = (global::Windows.UI.Xaml.Media.CompositeTransform)this.FindName("CopyTransform");
            SearchBar = (global::Windows.UI.Xaml.Controls.SearchBox)this.FindName("SearchBar");
            WebBrowser = (global::Windows.UI.Xaml.Controls.WebView)this.FindName("WebBrowser");
            ErrorMessageTextBlock = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("ErrorMessageTextBlock");
            Grayout = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("Grayout");
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("CopyButton_ClickSource")).Click += CopyButton_Click;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("DoneButton_ClickSource")).Click += DoneButton_Click;
            SearchBar.QuerySubmitted += SearchBar_QuerySubmitted;
            WebBrowser.NavigationStarting += WebBrowser_NavigationStarting;
            WebBrowser.NavigationCompleted += WebBrowser_NavigationCompleted;
            WebBrowser.FrameContentLoading += WebBrowser_FrameContentLoading;
            WebBrowser.UnviewableContentIdentified += WebBrowser_UnviewableContentIdentified;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("BackButton_OnClickSource")).Click += BackButton_OnClick;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("ForwardButton_OnClickSource")).Click += ForwardButton_OnClick;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("RefreshButton_OnClickSource")).Click += RefreshButton_OnClick;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("StopButton_OnClickSource")).Click += StopButton_OnClick;
        }
    }
}
