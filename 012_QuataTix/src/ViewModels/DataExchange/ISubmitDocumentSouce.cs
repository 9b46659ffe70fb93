/*
 * Describes a source that supplies one submitted document to a view: its kind, id, file extension,
 * frame count, current frame position, content size and thumbnails. A thumbnail can be requested
 * either by a render size with a fill flag or by an explicit MipmapLevel. A cache probe through
 * TryGetThumbnailCacheImage can be tried before the async fetch, which reports progress through
 * IProgress<MipmapProgress> and takes a CancellationToken. Close ends use of the source.
 */
using DravoNia.UI;
using QuataTix.Models.Documents;
using DravoNia.UI.DX;
using QuataTix.ViewModels.Cards;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// Null, FirstPage and Fullset are the three kinds a source can report through SouceType.
    /// </summary>
    public enum SubmitDocumentSouceType
    {
        Null,

        FirstPage,

        Fullset
    }
    public interface ISubmitDocumentSouce
    {
        SubmitDocumentSouceType SouceType { get; }

        bool HasDocument { get; }

        bool CanMakeAsRead { get; }

        long DocumentId { get; }

        string FileExtension { get; }

        int FrameCount { get; }

        CardClipViewModel DocumentViewModel { get; }

        ICollectionView DocumentView { get; }

        void ResetCurrentFrameIndex();

        int CurrentFrameIndex { get; }

        int CurrentFrameNumber { get; }

        Windows.Foundation.Size ContentSize { get; }

        // サムネイルを得る。
        bool HasThumbnailImage { get; }

        Task GetThumbnailImageAsync(DravoNia.UI.DX.DXImageRendererHost imageRendererHost, Windows.Foundation.Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress);

        Task GetThumbnailImageAsync(DravoNia.UI.DX.DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress);

        /// <summary>
        /// The required level and the level of the returned image are separate out values, so the
        /// cached image handed back can sit at a different level than the size calls for.
        /// </summary>
        bool TryGetThumbnailCacheImage(Windows.Foundation.Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage);

        bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage);

        MipmapLevel EstimateThumbnailMipmapLevel(Windows.Foundation.Size renderSize, bool isFilling);

        bool HandleThumbnailUpdate(int index);

        bool AdjustCurrentPage();

        void Close();
    }
}
