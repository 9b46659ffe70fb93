/*
 * Shows a reset page midway through its work: progress is at 50 with a fixed message, and the
 * result title and details are already filled in while IsCompleted stays false. FinishCommand is
 * never assigned and stays null.
 */
using System.Windows.Input;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels
{
    public sealed class ResetPageDesignViewModel : IResetPageViewModel
    {
        public ResetPageDesignViewModel()
        {
            ProgressPercentage = 50;
            ProgressMessage = "処理中...";
            ResultTitle = "完了";
            ResultDetails = "詳細";
        }

        public double ProgressPercentage { get; private set; }

        public string ProgressMessage { get; private set; }

        public bool IsCompleted { get; private set; }

        public string ResultTitle { get; private set; }

        public string ResultDetails { get; private set; }

        public ICommand FinishCommand { get; private set; }
    }
}
