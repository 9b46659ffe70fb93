// Does what the UWP XAML compiler would generate for DravoNiaCameraDialog.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views.Controls
{
    partial class DravoNiaCameraDialog : global::Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// These are null until InitializeComponent looks each one up by name in the loaded markup;
        /// the direct cast throws if that element has another type.
        /// </summary>
        private global::Windows.UI.Xaml.Controls.CaptureElement LivePreviewElement;
        private global::Windows.UI.Xaml.Controls.Canvas AutoFocusRegionDisplayCanvas;
        private global::Windows.UI.Xaml.Controls.Image CapturedPhotoPreviewImage;
        private global::Windows.UI.Xaml.Controls.MediaElement CapturedVideoPreviewMediaElement;
        private global::DravoNia.UI.Lite.SlidePanel CourseManagementToolResevePanel;
        private global::QuataTix.Views.Controls.SeekSlider PlaybackSeekSlider;
        private global::Windows.UI.Xaml.Controls.Button EncodingSettingsFlyoutButton;
        private bool _contentLoaded;

        /// <summary>
        /// The _contentLoaded flag stops a second call from attaching each handler again. The
        /// encoding list box is found and hooked inline, and no field is kept for it.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/Controls/DravoNiaCameraDialog.xaml"));
            LivePreviewElement = (global::Windows.UI.Xaml.Controls.CaptureElement)this.FindName("LivePreviewElement");
            AutoFocusRegionDisplayCanvas = (global::Windows.UI.Xaml.Controls.Canvas)this.FindName("AutoFocusRegionDisplayCanvas");
            CapturedPhotoPreviewImage = (global::Windows.UI.Xaml.Controls.Image)this.FindName("CapturedPhotoPreviewImage");
            CapturedVideoPreviewMediaElement = (global::Windows.UI.Xaml.Controls.MediaElement)this.FindName("CapturedVideoPreviewMediaElement");
            CourseManagementToolResevePanel = (global::DravoNia.UI.Lite.SlidePanel)this.FindName("CourseManagementToolResevePanel");
            PlaybackSeekSlider = (global::QuataTix.Views.Controls.SeekSlider)this.FindName("PlaybackSeekSlider");
            EncodingSettingsFlyoutButton = (global::Windows.UI.Xaml.Controls.Button)this.FindName("EncodingSettingsFlyoutButton");
            this.Loaded += OnLoaded;
            LivePreviewElement.SizeChanged += LivePreviewElement_OnSizeChanged;
            LivePreviewElement.Loaded += LivePreviewElement_OnLoaded;
            LivePreviewElement.ManipulationStarted += LivePreviewElement_OnManipulationStarted;
            LivePreviewElement.ManipulationDelta += LivePreviewElement_OnManipulationDelta;
            LivePreviewElement.ManipulationCompleted += LivePreviewElement_OnManipulationCompleted;
            LivePreviewElement.Tapped += LivePreviewElement_OnTapped;
            CapturedVideoPreviewMediaElement.MediaEnded += CapturedVideoPreviewMediaElement_OnMediaEnded;
            CapturedVideoPreviewMediaElement.MediaOpened += CapturedVideoPreviewMediaElement_OnMediaOpened;
            PlaybackSeekSlider.ValueChanged += SeekSlider_OnValueChanged;
            PlaybackSeekSlider.ManipulationStarting += PlaybackSeekSlider_OnManipulationStarting;
            PlaybackSeekSlider.PointerCaptureLost += PlaybackSeekSlider_OnPointerCaptureLost;
            ((global::Windows.UI.Xaml.Controls.ListBox)this.FindName("EncodingSettingsFlyoutListBox_OnTappedSource")).Tapped += EncodingSettingsFlyoutListBox_OnTapped;
        }
    }
}
