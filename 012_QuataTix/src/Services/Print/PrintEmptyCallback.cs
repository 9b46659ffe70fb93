/*
 * Stands in as the print callback when there is nothing to print: beginning a job, querying target
 * information and requesting any preview or print page each throw PrintNoItemException, while
 * OnEndPrinting does nothing and so can be called without raising.
 */
namespace QuataTix.Services.Print
{
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Graphics.Printing;
    using Windows.UI.Xaml;

    public sealed class PrintEmptyCallback : IPrintCallback
    {
        public void OnBeginPrinting()
        {
            throw new PrintNoItemException();
        }

        public PrintTargetInformaion QueryTargetInformation()
        {
            throw new PrintNoItemException();
        }

        public Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            throw new PrintNoItemException();
        }

        public Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            throw new PrintNoItemException();
        }

        public void OnEndPrinting()
        {
        }
    }
}
