/*
 * Holds the state of a waiting dialog: a message, a progress percentage and a cancel label that
 * the view binds to, plus a cancellation token for the work being waited on. CancelCommand cancels
 * the owned CancellationTokenSource, so work given CancellationToken observes the user's cancel
 * request. CanCancel and HasProgressPercentage are fixed at construction.
 */
using System;
using System.Threading;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using Prism.Mvvm;

namespace QuataTix.ViewModels.Common
{
    public sealed class WaitingDialogViewModel : BindableBase, IDisposable, IWaitingDialogViewModel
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
            // Cancel is the local method here, not an inherited dialog action; the command only
            // signals the token.
            CancelCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), Cancel);
        }

        void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        public CancellationToken CancellationToken => _cancellationTokenSource.Token;

        public ICommand CancelCommand { get; }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public double ProgressPercentage
        {
            get { return _progressPercentage; }
            set { SetProperty(ref _progressPercentage, value); }
        }

        public string CancelLabel
        {
            get { return _cancelLabel; }
            set { SetProperty(ref _cancelLabel, value); }
        }

        public bool CanCancel { get; }

        public bool HasProgressPercentage { get; }

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Dispose only after the command can no longer run, because Cancel on a disposed
            // CancellationTokenSource throws ObjectDisposedException.
            _cancellationTokenSource.Dispose();
        }
    }
}
