/*
 * Tracks whether a dialog is shown and turns the internal show, hide and abort calls into the
 * request delegates a dialog host assigns through the explicit IDialogEvent properties. Each call
 * checks and flips IsShowing before invoking its delegate. Repeated shows, or a hide or abort
 * while hidden, therefore do nothing, and the flag changes even when no delegate is set.
 */
using System.Threading.Tasks;
using Windows.Foundation;

namespace DravoNia.UI
{
    public sealed class DialogEvent : IDialogEvent
    {
        private bool _isShowing;
        public bool IsShowing => _isShowing;

        internal void ShowDialog()
        {
            if (_isShowing) return;
            _isShowing = true;
            var request = ((IDialogEvent)this).ShowDialogRequest;
            request?.Invoke();
        }

        internal async Task HideDialogAsync()
        {
            if (_isShowing)
            {
                // Cleared before awaiting, so a second hide during the await returns at once.
                _isShowing = false;
                var request = ((IDialogEvent) this).HideDialogRequestAsync;
                if (request != null)
                {
                    await request();
                }
            }
        }

        internal void AbortDialog()
        {
            if (!_isShowing) return;
            _isShowing = false;
            var request = ((IDialogEvent)this).AbortDialogRequest;
            if (request != null)
                request();
        }

        ShowDialogRequestHandler IDialogEvent.ShowDialogRequest { get; set; }
        HideDialogRequestAsyncHandler IDialogEvent.HideDialogRequestAsync { get; set; }
        AbortDialogRequestHandler IDialogEvent.AbortDialogRequest { get; set; }
    }
}
