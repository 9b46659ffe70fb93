// Does what the UWP XAML compiler would generate for MapCardBrowser.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class MapCardBrowser : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::DravoNia.UI.Lite.BooleanProxy IsProcessing;
        /// <summary>
        /// Named elements are filled in by InitializeComponent. They are null until it has run.
        /// </summary>
        private global::Windows.UI.Xaml.Data.CollectionViewSource QueryResultViewSource;
        private global::DravoNia.UI.Lite.BooleanProxy IsQueryResultEmpty;
        private global::Windows.UI.Xaml.Controls.TextBox QueryTextBox;
        private global::QuataTix.Views.Controls.BingMapView MapView;
        private global::Windows.UI.Xaml.Controls.Image CopyImage;
        private global::Windows.UI.Xaml.Media.CompositeTransform CopyTransform;
        private global::Windows.UI.Xaml.Shapes.Rectangle ResultPopupBackground;
        private global::Windows.UI.Xaml.Controls.Primitives.Popup ResultPopup;
        private global::DravoNia.Compat.CompatListView QueryResultListView;
        /// <summary>
        /// Guards InitializeComponent, so that a second call neither reloads the markup nor
        /// attaches the event handlers twice.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Loads the markup, then finds each named element and casts it to its field's type. The
        /// event hookups need QueryTextBox, ResultPopupBackground and the two "_OnClickSource"
        /// buttons to exist in the markup. The buttons are looked up only to attach Click and are
        /// not kept in fields.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/MapCardBrowser.xaml"));
            IsProcessing = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsProcessing");
            QueryResultViewSource = (global::Windows.UI.Xaml.Data.CollectionViewSource)this.FindName("QueryResultViewSource");
            IsQueryResultEmpty = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsQueryResultEmpty");
            QueryTextBox = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("QueryTextBox");
            MapView = (global::QuataTix.Views.Controls.BingMapView)this.FindName("MapView");
            CopyImage = (global::Windows.UI.Xaml.Controls.Image)this.FindName("CopyImage");
            CopyTransform = (global::Windows.UI.Xaml.Media.CompositeTransform)this.FindName("CopyTransform");
            ResultPopupBackground = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("ResultPopupBackground");
            ResultPopup = (global::Windows.UI.Xaml.Controls.Primitives.Popup)this.FindName("ResultPopup");
            QueryResultListView = (global::DravoNia.Compat.CompatListView)this.FindName("QueryResultListView");
            QueryTextBox.TextChanged += QueryTextBox_OnTextChanged;
            QueryTextBox.GotFocus += QueryTextBox_OnGotFocus;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("CopyButton_OnClickSource")).Click += CopyButton_OnClick;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("FinishButton_OnClickSource")).Click += FinishButton_OnClick;
            ResultPopupBackground.PointerPressed += ResultPopupBackground_OnPointerPressed;
        }
    }
}
