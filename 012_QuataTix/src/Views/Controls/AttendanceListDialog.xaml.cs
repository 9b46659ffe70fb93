using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Animation;

namespace QuataTix.Views.Controls
{
    public sealed partial class AttendanceListDialog : UserControl
    {
        /// <summary>
        /// Hosts the attendance list: the users with their status, the counts and the dialog's
        /// commands, all bound in the markup.
        /// </summary>
        public AttendanceListDialog()
        {
            // Loads the paired XAML markup; it must run before any named element from that markup
            // is accessed.
            this.InitializeComponent();
        }
    }
}
