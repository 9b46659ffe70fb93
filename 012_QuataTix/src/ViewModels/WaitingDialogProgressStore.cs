// Progress sink that shows a save's progress (0-100) on a waiting dialog; written from its caller
// in DesktopPageViewModel.SaveDirtyAsync. Reports that arrive after it is disposed are ignored.
using System;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels
{
    public sealed class WaitingDialogProgressStore : IProgress<double>, IDisposable
    {
        private WaitingDialogViewModel _waitingDialog;

        public WaitingDialogProgressStore(WaitingDialogViewModel waitingDialog)
        {
            _waitingDialog = waitingDialog;
        }

        public void Report(double value)
        {
            var waitingDialog = _waitingDialog;
            if (waitingDialog != null)
            {
                waitingDialog.ProgressPercentage = value;
            }
        }

        public void Dispose()
        {
            _waitingDialog = null;
        }
    }
}
