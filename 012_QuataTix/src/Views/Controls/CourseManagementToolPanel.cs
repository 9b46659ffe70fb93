using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The teacher's course tools (ICourseManagementToolPanelViewModel as its DataContext): screen lock, tunnel and the attendance list.
    /// </summary>
    public sealed partial class CourseManagementToolPanel : UserControl
    {
        public CourseManagementToolPanel()
        {
            InitializeComponent();
        }
    }
}
