// Does what the UWP XAML compiler would generate for ImpersonatePage.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views
{
    partial class ImpersonatePage : global::Prism.Windows.Mvvm.SessionStateAwarePage
    {
        private global::DravoNia.UI.Lite.FlipWizardView Wizard;
        private DravoNia.UI.Lite.EnsureSizePanel InputBoxSize;
        private global::Windows.UI.Xaml.Media.TranslateTransform InputBoxTransform;
        private global::Windows.UI.Xaml.Controls.Button LoginButton;
        private global::Windows.UI.Xaml.Media.TranslateTransform LoginButtonTransform;
        private bool _contentLoaded;

        /// <summary>
        /// Later calls return at _contentLoaded, so loading and hooking happen once per instance.
        /// FindName gives null for a name the markup lacks, and attaching an event to that null
        /// throws.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/ImpersonatePage.xaml"));
            Wizard = (global::DravoNia.UI.Lite.FlipWizardView)this.FindName("Wizard");
            InputBoxSize = (DravoNia.UI.Lite.EnsureSizePanel)this.FindName("InputBoxSize");
            InputBoxTransform = (global::Windows.UI.Xaml.Media.TranslateTransform)this.FindName("InputBoxTransform");
            LoginButton = (global::Windows.UI.Xaml.Controls.Button)this.FindName("LoginButton");
            LoginButtonTransform = (global::Windows.UI.Xaml.Media.TranslateTransform)this.FindName("LoginButtonTransform");
            Wizard.UnderContentDisplayRaitoChanged += FlipWizardView_OnUnderContentDisplayRaitoChanged;
            ((global::Windows.UI.Xaml.Controls.ListView)this.FindName("OnStudentClickSource")).ItemClick += OnStudentClick;
            ((global::Windows.UI.Xaml.Controls.ListView)this.FindName("OnGroupClickSource")).ItemClick += OnGroupClick;
            ((global::Windows.UI.Xaml.Controls.ListView)this.FindName("OnGradeClickSource")).ItemClick += OnGradeClick;
        }
    }
}
