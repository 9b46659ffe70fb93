using Prism.Windows.Mvvm;

namespace QuataTix.Views
{
    /// <summary>
    /// The page of the Reset token; its view model does the work.
    /// </summary>
    public sealed partial class ResetPage : SessionStateAwarePage
    {
        public ResetPage()
        {
            this.InitializeComponent();
        }
    }
}
