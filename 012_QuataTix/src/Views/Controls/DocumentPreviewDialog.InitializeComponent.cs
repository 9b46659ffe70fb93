// Does what the UWP XAML compiler would generate for DocumentPreviewDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class DocumentPreviewDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// These are null until InitializeComponent finds each one by name in the loaded markup.
        /// </summary>
        private global::DravoNia.UI.Lite.CommandProxy HideForPinchOutCommandProxy;
        private global::QuataTix.Views.Controls.DrawingSettingsProxy DrawingSettingsProxy;
        private global::DravoNia.UI.Lite.BooleanProxy IsTrajectoryPointerEnabled;
        private global::DravoNia.UI.Lite.BooleanOr IsVisiblePlayButton;
        private global::DravoNia.UI.Lite.BooleanAnd IsVisibleSeekSlider;
        private global::DravoNia.UI.Lite.LiteFlyout MoreFlyout;
        private global::Windows.UI.Xaml.Controls.Grid PreviewRoot;
        private global::DravoNia.UI.Lite.ZoomInOutPanel ZoomInOutContent;
        private global::Windows.UI.Xaml.Controls.Grid ContentRoot;
        private global::DravoNia.UI.Lite.SlidePanel BottomPlaceResevePanel;
        private bool _contentLoaded;

        /// <summary>
        /// It is called in the constructor so that the named fields are set and Loaded is hooked
        /// before the control can join the tree and raise it.
        /// </summary>
        public DocumentPreviewDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Later calls return at the _contentLoaded check, so each handler is hooked once.
        /// ContentRoot_OnTapped is attached to ContentRoot and also to the element named
        /// ContentRoot_OnTappedSource.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/DocumentPreviewDialog.xaml"));
            HideForPinchOutCommandProxy = (global::DravoNia.UI.Lite.CommandProxy)this.FindName("HideForPinchOutCommandProxy");
            DrawingSettingsProxy = (global::QuataTix.Views.Controls.DrawingSettingsProxy)this.FindName("DrawingSettingsProxy");
            IsTrajectoryPointerEnabled = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsTrajectoryPointerEnabled");
            IsVisiblePlayButton = (global::DravoNia.UI.Lite.BooleanOr)this.FindName("IsVisiblePlayButton");
            IsVisibleSeekSlider = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsVisibleSeekSlider");
            MoreFlyout = (global::DravoNia.UI.Lite.LiteFlyout)this.FindName("MoreFlyout");
            PreviewRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("PreviewRoot");
            ZoomInOutContent = (global::DravoNia.UI.Lite.ZoomInOutPanel)this.FindName("ZoomInOutContent");
            ContentRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("ContentRoot");
            BottomPlaceResevePanel = (global::DravoNia.UI.Lite.SlidePanel)this.FindName("BottomPlaceResevePanel");
            PreviewRoot.Tapped += PreviewRoot_OnTapped;
            ZoomInOutContent.VisibleStateChanged += ZoomInOutContent_OnVisibleStateChanged;
            ContentRoot.Tapped += ContentRoot_OnTapped;
            ((global::Windows.UI.Xaml.Controls.Grid)this.FindName("ContentRoot_OnTappedSource")).Tapped += ContentRoot_OnTapped;
            this.Loaded += DocumentPreviewDialog_Loaded;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("DrawingSelectPenButton_OnClickSource")).Click += DrawingSelectPenButton_OnClick;
        }
    }
}
