/*
 * A handle to one open dialog, plus the result type that typed dialogs return. DialogToken
 * forwards waiting to its DialogTokenSource and ends the dialog on Dispose, so a using block over
 * the token closes the dialog when it exits. The cancellation token is passed through unchanged.
 */
namespace DravoNia.UI
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class DialogToken : IDisposable
    {
        private readonly DialogTokenSource _source;
        private readonly CancellationToken _cancellationToken;

        internal DialogToken(DialogTokenSource source, CancellationToken cancellationToken)
        {
            _source = source;
            _cancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken
        {
            get { return _cancellationToken; }
        }

        public Task<bool> WaitForCompletionAsync()
        {
            return _source.WaitForCompletionAsync();
        }

        public void Dispose()
        {
            _source.EndDialog();
        }
    }

    /// <summary>
    /// Immutable pair of the data a dialog produced and whether it was cancelled; only this
    /// assembly can create one.
    /// </summary>
    public sealed class DialogResult<TResult>
    {
        private readonly TResult _data;
        private readonly bool _isCancelled;

        internal DialogResult(TResult data, bool isCancelled)
        {
            _data = data;
            _isCancelled = isCancelled;
        }

        public TResult Data
        {
            get { return _data; }
        }

        public bool IsCancelled
        {
            get { return _isCancelled; }
        }
    }
}
