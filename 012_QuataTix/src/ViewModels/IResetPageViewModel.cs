/*
 * Reset progress view: percentage and message, plus a completion flag with result title, details
 * and a finish command.
 */
using System.Windows.Input;

namespace QuataTix.ViewModels
{
    public interface IResetPageViewModel
    {
        double ProgressPercentage { get; }
        string ProgressMessage { get; }

        bool IsCompleted { get; }
        string ResultTitle { get; }
        string ResultDetails { get; }
        ICommand FinishCommand { get; }
    }
}
