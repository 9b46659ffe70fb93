using Prism.Windows.Mvvm;

namespace QuataTix.Views
{
    /// <summary>
    /// The page of the AutoSignIn token; its view model does the work.
    /// </summary>
    public sealed partial class AutoSignInPage : SessionStateAwarePage
    {
        public AutoSignInPage()
        {
            this.InitializeComponent();
        }
    }
}
