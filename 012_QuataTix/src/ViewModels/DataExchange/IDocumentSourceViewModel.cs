/*
 * Contract for a source that supplies a document by id. It exposes the attachment, a collection
 * view of the content, an optional preparing image, and a cancellable asynchronous preparation
 * step that reports download progress.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Models.Documents;
    using DravoNia.UI.Lite;
    using DravoNia.UI.DX;
    using Microsoft.Graphics.Canvas;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.UI.Xaml.Data;
    using Windows.UI.Xaml.Media.Imaging;

    public interface IDocumentSourceViewModel
    {
        long DocumentId { get; }
        DocumentAttachment Attachment { get; }
        ICollectionView DocumentView { get; }
        /// <summary>
        /// Returns the image through an out parameter, with a boolean result.
        /// </summary>
        bool TryGetPreparingImage(out BitmapImage image);
        Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
