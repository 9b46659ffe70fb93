/*
 * Derives from DialogSource and implements IWebCardBrowserDialogViewModel with no behavior. The
 * commands are never assigned and CardId stays Guid.Empty. Uri is a settable auto-property that
 * starts null, and BuildSearchQuery returns null for any keyword.
 */
using System;
using DravoNia.UI;
using QuataTix.ViewModels.Edit;
using System.Windows.Input;
using Windows.Storage.Streams;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class WebCardBrowserDialogDesignViewModel: DialogSource, IWebCardBrowserDialogViewModel
    {
        public bool IsReadOnly { get; private set; }

        public IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public ICommand GoHomeCommand { get; private set; }

        public Uri Uri { get; set; }

        public IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; private set; }
        public Guid CardId { get; private set; }
        public Uri BuildSearchQuery(string keyword)
        {
            return null;
        }
    }
}
