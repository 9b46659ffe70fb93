// Does what the UWP XAML compiler would generate for DesktopPage.xaml, which no compiler builds on Linux:
// the named fields, and InitializeComponent loading the markup, finding each field and attaching its events.
namespace QuataTix.Views
{
    partial class DesktopPage : global::Prism.Windows.Mvvm.SessionStateAwarePage
    {
        /// <summary>
        /// Named markup elements, all null until InitializeComponent assigns them. DesktopView,
        /// UserProfilePanel and TextCardTemplatesView also receive handlers.
        /// </summary>
        private global::DravoNia.UI.Desktop.DesktopView DesktopView;
        private global::Windows.UI.Xaml.Controls.StackPanel UserProfilePanel;
        private global::Windows.UI.Xaml.Controls.StackPanel SubmissionMessagePanel;
        private global::QuataTix.Views.Controls.CommunicationButton MaterialButton;
        private global::QuataTix.Views.Controls.CommunicationButton StudentsButton;
        private global::QuataTix.Views.Controls.CommunicationButton TeacherButton;
        private global::QuataTix.Views.Controls.CommunicationButton TeachersSubmitButton;
        private global::QuataTix.Views.Controls.CommunicationButton StudentsSubmitButton;
        private global::QuataTix.Views.Controls.CommunicationButton ShareButton;
        private global::Windows.UI.Xaml.Controls.Flyout TextCardTemplateFlyout;
        private global::QuataTix.Views.Controls.TextCardPresetView TextCardTemplatesView;
        private global::QuataTix.Views.Controls.TrashBox TrashBox;
        private global::Windows.UI.Xaml.Controls.AppBar DummyAppBar;
        private bool _contentLoaded;

        /// <summary>
        /// The constructor loads the markup, so the named fields and their handlers are ready when
        /// construction ends.
        /// </summary>
        public DesktopPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every field is looked up before any handler is attached, because DesktopView,
        /// UserProfilePanel and TextCardTemplatesView are dereferenced to add their handlers. The
        /// page's own SizeChanged needs no lookup.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Views/DesktopPage.xaml"));
            DesktopView = (global::DravoNia.UI.Desktop.DesktopView)this.FindName("DesktopView");
            UserProfilePanel = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("UserProfilePanel");
            SubmissionMessagePanel = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("SubmissionMessagePanel");
            MaterialButton = (global::QuataTix.Views.Controls.CommunicationButton)this.FindName("MaterialButton");
            StudentsButton = (global::QuataTix.Views.Controls.CommunicationButton)this.FindName("StudentsButton");
            TeacherButton = (global::QuataTix.Views.Controls.CommunicationButton)this.FindName("TeacherButton");
            TeachersSubmitButton = (global::QuataTix.Views.Controls.CommunicationButton)this.FindName("TeachersSubmitButton");
            StudentsSubmitButton = (global::QuataTix.Views.Controls.CommunicationButton)this.FindName("StudentsSubmitButton");
            ShareButton = (global::QuataTix.Views.Controls.CommunicationButton)this.FindName("ShareButton");
            TextCardTemplateFlyout = (global::Windows.UI.Xaml.Controls.Flyout)this.FindName("TextCardTemplateFlyout");
            TextCardTemplatesView = (global::QuataTix.Views.Controls.TextCardPresetView)this.FindName("TextCardTemplatesView");
            TrashBox = (global::QuataTix.Views.Controls.TrashBox)this.FindName("TrashBox");
            DummyAppBar = (global::Windows.UI.Xaml.Controls.AppBar)this.FindName("DummyAppBar");
            this.SizeChanged += DesktopPage_SizeChanged;
            DesktopView.CardDragging += DesktopView_CardDragging;
            DesktopView.CardDrop += DesktopView_OnCardDrop;
            UserProfilePanel.SizeChanged += UserProfile_OnSizeChanged;
            TextCardTemplatesView.Selected += TextCardTemplatesView_OnSelected;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("ShowAppBarButton_OnClickSource")).Click += ShowAppBarButton_OnClick;
            ((global::Windows.UI.Xaml.Controls.Button)this.FindName("HideAppBarButton_OnClickSource")).Click += HideAppBarButton_OnClick;
        }
    }
}
