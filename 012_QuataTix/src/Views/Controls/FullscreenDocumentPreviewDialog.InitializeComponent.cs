// Does what the UWP XAML compiler would generate for FullscreenDocumentPreviewDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class FullscreenDocumentPreviewDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// These are null until InitializeComponent looks each one up by name in the loaded markup.
        /// </summary>
        private global::DravoNia.UI.Lite.BooleanAnd IsControlEnabled;
        private global::QuataTix.Views.Controls.DrawingSettingsProxy DrawingSettingsProxy;
        private global::DravoNia.UI.Lite.BooleanProxy IsTrajectoryPointerEnabled;
        private global::DravoNia.UI.Lite.DoubleMax BottomToolHeightMax;
        private global::DravoNia.UI.Lite.SlidePanel BottomPlaceResevePanel;
        private bool _contentLoaded;

        /// <summary>
        /// It loads the markup at construction so that the fields and the Loaded handler are in
        /// place before the control can raise Loaded.
        /// </summary>
        public FullscreenDocumentPreviewDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The _contentLoaded check makes any call after the constructor's a no-op.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/FullscreenDocumentPreviewDialog.xaml"));
            IsControlEnabled = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsControlEnabled");
            DrawingSettingsProxy = (global::QuataTix.Views.Controls.DrawingSettingsProxy)this.FindName("DrawingSettingsProxy");
            IsTrajectoryPointerEnabled = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsTrajectoryPointerEnabled");
            BottomToolHeightMax = (global::DravoNia.UI.Lite.DoubleMax)this.FindName("BottomToolHeightMax");
            BottomPlaceResevePanel = (global::DravoNia.UI.Lite.SlidePanel)this.FindName("BottomPlaceResevePanel");
            this.Loaded += FullscreenDocumentPreviewDialog_Loaded;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("DrawingSelectPenButton_OnClickSource")).Click += DrawingSelectPenButton_OnClick;
        }
    }
}
