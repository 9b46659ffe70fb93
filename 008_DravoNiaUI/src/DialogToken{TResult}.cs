/*
 * Typed counterpart of DialogToken: waiting is forwarded to a DialogTokenSource<TResult> that
 * yields a DialogResult, and disposing ends the dialog through that source.
 */
using System;
using System.Threading;


namespace DravoNia.UI
{
    public sealed class DialogToken<TResult> : IDisposable
    {
        private readonly DialogTokenSource<TResult> _source;
        private readonly CancellationToken _cancellationToken;

        internal DialogToken(DialogTokenSource<TResult> source, CancellationToken cancellationToken)
        {
            _source = source;
            _cancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken => _cancellationToken;

        public System.Threading.Tasks.Task<DialogResult<TResult>> WaitForCompletionAsync() => _source.WaitForCompletionAsync();
        public void Dispose() => _source.EndDialog();
    }
}
