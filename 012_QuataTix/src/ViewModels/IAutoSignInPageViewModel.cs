/*
 * State for the automatic sign-in page: process and progress states, a failure flag with reason,
 * and a retry command.
 */
using System.Windows.Input;
using DravoNia.Foundation;

namespace QuataTix.ViewModels
{
    public interface IAutoSignInPageViewModel
    {
        IProcessState ProcessState { get; }
        IProcessState ShowProgressState { get; }

        bool Failed { get; }
        string FailedReason { get; }
        ICommand RetryCommand { get; }
    }
}
