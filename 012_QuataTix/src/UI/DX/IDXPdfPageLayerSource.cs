/*
 * Layer source for one page of a PDF: PageIndex is unsigned, so it cannot be negative, and
 * GetPdfFileAsync returns a file with cancellation and download progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
{
    public interface IDXPdfPageLayerSource : IDXViewLayerSource
    {
        uint PageIndex { get; }
        Task<StorageFile> GetPdfFileAsync(CancellationToken cancellationToken,
                                           IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
