/*
 * Backs a waiting dialog. Message, ProgressPercentage and CancelLabel are bindable, while
 * CanCancel and HasProgressPercentage are fixed at construction. CancelCommand signals a token
 * source, and the running operation reads that token through CancellationToken. Dispose releases
 * the source, so it must come after the last use of the command or the token, since a disposed
 * source throws.
 */
using System;
using System.Threading;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.Common
{
    public sealed class WaitingDialogViewModel : Microsoft.Practices.Prism.Mvvm.BindableBase, IDisposable, IWaitingDialogViewModel
    {
        private readonly CancellationTokenSource _cancellationTokenSource;

        private double _progressPercentage;
        private string _message;
        private string _cancelLabel;

        public WaitingDialogViewModel(ISafeCommandFactory safeCommandFactory, bool canCancel = true, bool hasProgressPercentage = true)
        {
            CanCancel = canCancel;
            HasProgressPercentage = hasProgressPercentage;
            _cancellationTokenSource = new CancellationTokenSource();
            CancelCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), Cancel);
        }

        private void Cancel()
        {
            // This only signals the token, so the waiting code must observe CancellationToken.
            // Repeated clicks do no harm because cancelling an already cancelled source has no
            // further effect.
            _cancellationTokenSource.Cancel(); // キャンセルをリクエストする。
        }

        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }
        }

        public ICommand CancelCommand { get; private set; }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetProperty(ref _message, value);
            }
        }

        /// <summary>
        /// Stores whatever number callers assign; no range is enforced here.
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                return _progressPercentage;
            }
            set
            {
                SetProperty(ref _progressPercentage, value);
            }
        }

        public string CancelLabel
        {
            get
            {
                return _cancelLabel;
            }
            set
            {
                SetProperty(ref _cancelLabel, value);
            }
        }

        public bool CanCancel { get; private set; }

        public bool HasProgressPercentage { get; private set; }

        public void Dispose()
        {
            _cancellationTokenSource.Dispose();
        }
    }
}
