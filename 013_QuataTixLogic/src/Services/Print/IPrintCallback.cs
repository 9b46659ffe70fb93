/*
 * Callback that a print job uses. OnBeginPrinting and OnEndPrinting mark its start and end, and
 * QueryTargetInformation describes the target. Two async methods build the preview page and the
 * print page as UIElements from a page number and a PrintPageDescription, with a layout-adjusting
 * flag and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;

namespace QuataTix.Logic.Services.Print
{
    public interface IPrintCallback
    {
        void OnBeginPrinting();

        PrintTargetInformaion QueryTargetInformation();

        Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken);
        Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken);

        void OnEndPrinting();
    }
}
