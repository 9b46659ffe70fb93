// Does what the UWP XAML compiler would generate for FullscreenReceiverView.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class FullscreenReceiverView : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// These are null until InitializeComponent finds each one by name; the direct cast throws
        /// InvalidCastException if the markup gives that name to another type.
        /// </summary>
        private global::DravoNia.UI.Lite.BooleanProxy IsReadOnly;
        private global::QuataTix.Views.Controls.DrawingSettingsProxy DrawingSettingsProxy;
        private global::DravoNia.UI.Lite.BooleanAnd IsPresenterFinished;
        private global::DravoNia.UI.Lite.CommandProxy ToggleVisibleControlCommandProxy;
        private global::DravoNia.UI.Lite.BooleanAnd IsVisibleControl;
        private global::DravoNia.UI.Lite.DoubleSum BottomToolHeight;
        private global::DravoNia.UI.Lite.DoubleMax BottomToolHeightMax;
        private global::DravoNia.UI.Lite.MakeThickness PlayerPadding;
        private global::DravoNia.UI.Lite.BooleanProxy IsTrajectoryPointerEnabled;
        private global::DravoNia.UI.Lite.BooleanProxy CanPlaying;
        private global::DravoNia.UI.Lite.BooleanAnd IsWaitingForScreenSharingPlaying;
        private global::DravoNia.UI.Lite.BooleanOr CanVisiblePlayButton;
        private global::DravoNia.UI.Lite.BooleanAnd IsVisiblePlayButton;
        private global::DravoNia.UI.Lite.BooleanAnd IsVisibleSeekSlider;
        private global::DravoNia.UI.Lite.SlidePanel BottomPlaceResevePanel;
        /// <summary>
        /// Unlike the others, its type is named without global::, so it is looked up from the
        /// enclosing namespaces outward.
        /// </summary>
        private DravoNia.UI.Lite.EnsureSizePanel BottomToolPanel;
        private bool _contentLoaded;

        /// <summary>
        /// Every call after the first returns at _contentLoaded, so both handlers are attached
        /// once. Sixteen elements are stored in fields, but none of them gets an event here; only
        /// the view's Loaded and the Click of the pen button found inline are hooked.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/FullscreenReceiverView.xaml"));
            IsReadOnly = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsReadOnly");
            DrawingSettingsProxy = (global::QuataTix.Views.Controls.DrawingSettingsProxy)this.FindName("DrawingSettingsProxy");
            IsPresenterFinished = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsPresenterFinished");
            ToggleVisibleControlCommandProxy = (global::DravoNia.UI.Lite.CommandProxy)this.FindName("ToggleVisibleControlCommandProxy");
            IsVisibleControl = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsVisibleControl");
            BottomToolHeight = (global::DravoNia.UI.Lite.DoubleSum)this.FindName("BottomToolHeight");
            BottomToolHeightMax = (global::DravoNia.UI.Lite.DoubleMax)this.FindName("BottomToolHeightMax");
            PlayerPadding = (global::DravoNia.UI.Lite.MakeThickness)this.FindName("PlayerPadding");
            IsTrajectoryPointerEnabled = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("IsTrajectoryPointerEnabled");
            CanPlaying = (global::DravoNia.UI.Lite.BooleanProxy)this.FindName("CanPlaying");
            IsWaitingForScreenSharingPlaying = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsWaitingForScreenSharingPlaying");
            CanVisiblePlayButton = (global::DravoNia.UI.Lite.BooleanOr)this.FindName("CanVisiblePlayButton");
            IsVisiblePlayButton = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsVisiblePlayButton");
            IsVisibleSeekSlider = (global::DravoNia.UI.Lite.BooleanAnd)this.FindName("IsVisibleSeekSlider");
            BottomPlaceResevePanel = (global::DravoNia.UI.Lite.SlidePanel)this.FindName("BottomPlaceResevePanel");
            BottomToolPanel = (DravoNia.UI.Lite.EnsureSizePanel)this.FindName("BottomToolPanel");
            this.Loaded += FullscreenReceiverView_Loaded;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("DrawingSelectPenButton_OnClickSource")).Click += DrawingSelectPenButton_OnClick;
        }
    }
}
