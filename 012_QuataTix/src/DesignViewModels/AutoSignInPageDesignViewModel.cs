/*
 * Gives the auto sign-in page a fixed design-time state in which only the failure reason text is
 * filled, while both process states and the retry command stay null and Failed stays false.
 */
using System.Windows.Input;
using QuataTix.ViewModels;
using DravoNia.Foundation;

namespace QuataTix.DesignViewModels
{
    /// <summary>
    /// 自動サインインページ用のデザイン時用 ViewModel です。
    /// </summary>
    public sealed class AutoSignInPageDesignViewModel : IAutoSignInPageViewModel
    {
        public AutoSignInPageDesignViewModel()
        {
            FailedReason = "エラー";
        }

        public IProcessState ProcessState { get; private set; }

        public IProcessState ShowProgressState { get; private set; }

        public bool Failed { get; private set; }

        public string FailedReason { get; private set; }

        public ICommand RetryCommand { get; private set; }
    }
}
