using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;

namespace QuataTix.Services.Print
{
    /// <summary>
    /// Callback module for printing.
    /// </summary>
    public interface IPrintCallback
    {
        /// <summary>
        /// Begin print operation.
        /// </summary>
        void OnBeginPrinting();

        /// <summary>
        /// Gets target document information.
        /// </summary>
        /// <returns>The information.</returns>
        PrintTargetInformaion QueryTargetInformation();

        /// <summary>
        /// Gets page for print preview.
        /// </summary>
        /// <param name="page">Page index.</param>
        /// <param name="desc">Print description.</param>
        /// <param name="isContentLayoutAdjusting">For print dialog preview, set this to true.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Printing element.</returns>
        Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken);

        /// <summary>
        /// Gets page content for printing.
        /// </summary>
        /// <param name="page">Page index.</param>
        /// <param name="desc">Print description.</param>
        /// <param name="isContentLayoutAdjusting">For print dialog preview, set this to true.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Printing element.</returns>
        Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken);

        /// <summary>
        /// End print operation.
        /// </summary>
        void OnEndPrinting();
    }
}
