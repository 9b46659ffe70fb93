using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The desktop hosts it. The background tasks' state
    /// (IBackgroundTaskMonitorViewModel): the network banner, each upload's progress and queue, and
    /// the success notices.
    /// </summary>
    public sealed partial class BackgroundTaskMonitorView : UserControl
    {
        public BackgroundTaskMonitorView()
        {
            InitializeComponent();
        }
    }
}
