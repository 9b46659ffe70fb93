/*
 * Stands in for a submit-document source when there is no document. Its members report an empty
 * state: no document, id 0, no frames, an empty extension, a zero size and null views. Cache
 * lookups fail with Invalid levels, update and page-adjust calls return false, and reset and close
 * do nothing.
 */
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.ViewModels.Cards;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class NullSubmitDocumentSource : ISubmitDocumentSouce
    {
        public SubmitDocumentSouceType SouceType
        {
            get { return SubmitDocumentSouceType.Null; }
        }
        public Boolean HasDocument
        {
            get { return false; }
        }
        public Boolean CanMakeAsRead
        {
            get { return false; }
        }
        public Int64 DocumentId
        {
            get { return 0; }
        }
        public String FileExtension
        {
            get { return String.Empty; }
        }
        public Int32 FrameCount
        {
            get { return 0; }
        }
        public CardClipViewModel DocumentViewModel
        {
            get { return null; }
        }
        public ICollectionView DocumentView
        {
            get { return null; }
        }
        public void ResetCurrentFrameIndex()
        { }
        public Int32 CurrentFrameIndex
        {
            get { return 0; }
        }
        public Int32 CurrentFrameNumber
        {
            get { return 0; }
        }
        public Size ContentSize
        {
            get { return new Size(0, 0); }
        }
        public Boolean HasThumbnailImage
        {
            get { return false; }
        }
        public Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, Boolean isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // HasThumbnailImage is false, and both thumbnail overloads throw rather than return a
            // task, so a caller has to check that flag before asking for a thumbnail.
            throw new NullReferenceException();
        }
        public Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            throw new NullReferenceException();
        }
        public Boolean TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            // The out values are set to Invalid or null before returning false, because C#
            // requires every out parameter to be assigned.
            requiredLevel = MipmapLevel.Invalid;
            dstLevel = MipmapLevel.Invalid;
            dstImage = null;

            return false;
        }
        public Boolean TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            dstLevel = MipmapLevel.Invalid;
            dstImage = null;

            return false;
        }
        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
        {
            // The estimate is based on the render area, width times height; a 200 by 100 size
            // passes 20000.
            var level = MipmapSpecifications.Estimate(renderSize.Width * renderSize.Height);
            // Levels at or below Level400 are returned as estimated; anything higher is capped at
            // Level400, comparing levels by their enum order.
            if (level <= MipmapLevel.Level400)
            {
                return level;
            }

            return MipmapLevel.Level400;
        }
        public Boolean HandleThumbnailUpdate(Int32 index)
        {
            // No frames exist, so no thumbnail update is ever handled.
            return false;
        }
        public Boolean AdjustCurrentPage()
        {
            return false;
        }
        public void Close()
        { }
    }
}
