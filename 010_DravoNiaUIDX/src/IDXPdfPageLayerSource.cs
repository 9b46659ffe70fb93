/*
 * Describes a layer built from a single PDF page. It pairs a page index with an asynchronous,
 * cancellable fetch of the PDF file that reports download progress.
 */
using DravoNia.Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXPdfPageLayerSource : IDXViewLayerSource
    {
        /// <summary>
        /// Being unsigned, the page index can never be negative.
        /// </summary>
        uint PageIndex { get; }
        Task<StorageFile> GetPdfFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
