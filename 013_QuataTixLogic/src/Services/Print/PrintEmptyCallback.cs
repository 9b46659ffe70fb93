/*
 * IPrintCallback for the case with nothing to print. Beginning printing, the target query and both
 * page requests each throw PrintNoItemException, so a caller reaching any of them must handle that
 * exception.
 */
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;


namespace QuataTix.Logic.Services.Print
{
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

        public Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting,
            CancellationToken cancellationToken)
        {
            throw new PrintNoItemException();
        }

        public Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting,
            CancellationToken cancellationToken)
        {
            throw new PrintNoItemException();
        }

        /// <summary>
        /// Unlike the other members, ending printing does nothing and does not throw.
        /// </summary>
        public void OnEndPrinting()
        {
        }
    }
}
