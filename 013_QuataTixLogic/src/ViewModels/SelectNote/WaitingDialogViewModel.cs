/*
 * Backs a waiting dialog whose cancel command cancels a private CancellationTokenSource. Whoever
 * runs the awaited work reads CancellationToken to notice the cancel. Message, progress and the
 * cancel label raise change notifications through BindableBase's SetProperty as callers set them.
 * Dispose releases the token source.
 */
using DravoNia.UI.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Threading;
using System.Windows.Input;
using DravoNia.Foundation;
 
namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed class WaitingDialogViewModel : BindableBase, IDisposable, IWaitingDialogViewModel
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
 
        private double _progressPercentage;
        private string _message;
        private string _cancelLabel;
 
        public WaitingDialogViewModel(ISafeCommandFactory safeCommandFactory)
        {
            this._cancellationTokenSource = new CancellationTokenSource();
            // The command gets its own new ProcessState, so cancelling is not blocked by any other
            // busy state.
            this.CancelCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), Cancel);
        }
 
        private void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }
 
        /// <summary>
        /// Read this before Dispose, because the token source's Token getter throws once the source
        /// is disposed.
        /// </summary>
        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }
        }
 
        #region IWaitingDialogViewModel
        public ICommand CancelCommand
        {
            get;
            private set;
        }
 
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                // SetProperty raises a change notification only when the new value differs from
                // the stored one.
                SetProperty(ref _message, value);
            }
        }
 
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
        #endregion
 
        public void Dispose()
        {
            // After this call, CancelCommand and CancellationToken should no longer be used, since
            // they depend on the disposed source.
            _cancellationTokenSource.Dispose();
        }
    }
}
