// Does what the UWP XAML compiler would generate for BingMapView.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class BingMapView : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// These are null until InitializeComponent runs; then each holds the element that the
        /// loaded markup gives that name.
        /// </summary>
        private global::DravoNia.UI.Lite.DoubleSum BottomReservedHeight;
        private global::DravoNia.UI.Lite.PlaceResevePanel InputPaneReservePanel;
        private global::DravoNia.UI.Lite.PlaceResevePanel BottomPaddingPlaceResevePanel;
        private global::Bing.Maps.Map MapControl;
        private global::DravoNia.UI.Lite.EdgeInOutPanel PinPropertyEditPanel;
        private global::Windows.UI.Xaml.Controls.TextBox MarkerTextBox;
        private global::Windows.UI.Xaml.Controls.Button MarkerSubmitButton;
        private global::Windows.UI.Xaml.Controls.Button MarkerDeleteButton;
        private bool _contentLoaded;

        /// <summary>
        /// A second call returns at the _contentLoaded check, so no handler is attached twice. Each
        /// field must be found before its events are hooked; a name missing from the markup leaves
        /// the field null, and its += then throws.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/BingMapView.xaml"));
            BottomReservedHeight = (global::DravoNia.UI.Lite.DoubleSum)this.FindName("BottomReservedHeight");
            InputPaneReservePanel = (global::DravoNia.UI.Lite.PlaceResevePanel)this.FindName("InputPaneReservePanel");
            BottomPaddingPlaceResevePanel = (global::DravoNia.UI.Lite.PlaceResevePanel)this.FindName("BottomPaddingPlaceResevePanel");
            MapControl = (global::Bing.Maps.Map)this.FindName("MapControl");
            PinPropertyEditPanel = (global::DravoNia.UI.Lite.EdgeInOutPanel)this.FindName("PinPropertyEditPanel");
            MarkerTextBox = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("MarkerTextBox");
            MarkerSubmitButton = (global::Windows.UI.Xaml.Controls.Button)this.FindName("MarkerSubmitButton");
            MarkerDeleteButton = (global::Windows.UI.Xaml.Controls.Button)this.FindName("MarkerDeleteButton");
            this.SizeChanged += BingMapView_SizeChanged;
            MapControl.PointerPressedOverride += MapControl_OnPointerPressedOverride;
            MapControl.PointerReleasedOverride += MapControl_OnPointerReleasedOverride;
            MapControl.PointerCanceledOverride += MapControl_OnPointerCanceledOverride;
            MapControl.PointerCaptureLostOverride += MapControl_OnPointerCaptureLostOverride;
            MapControl.TappedOverride += MapControl_OnTappedOverride;
            MapControl.ViewChangeStarted += MapControl_OnViewChangeStarted;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("CurrentLocationButton_TappedSource")).Tapped += CurrentLocationButton_Tapped;
            MarkerTextBox.GotFocus += MarkerTextBox_OnGotFocus;
            MarkerTextBox.LostFocus += MarkerTextBox_OnLostFocus;
            MarkerSubmitButton.Tapped += MarkerSubmitButton_OnTapped;
            MarkerDeleteButton.Tapped += MarkerDeleteButton_OnTapped;
        }
    }
}
