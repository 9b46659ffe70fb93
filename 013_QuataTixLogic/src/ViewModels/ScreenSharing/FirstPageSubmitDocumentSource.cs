/*
 * Presents only the first page of a submitted document as a source for thumbnails and screen
 * sharing. Each image request goes to one mipmap built for page 0 at construction, and the
 * attachment-support flag is read from the signed-in user on every call. Frame position, view
 * model and content size are fixed values, and the navigation and close members do nothing.
 * LoadFullsetAsync hands the resolver, the document info and the first page's mipmap cache to
 * FullsetSubmitDocumentSource.
 */
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using DravoNia.UI;
using DravoNia.UI.DX;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class FirstPageSubmitDocumentSource : ISubmitDocumentSouce
    {
        private readonly SubmittedDocumentInfo _documentInfo;
        private readonly IDocumentResolver _documentResolver;
        private readonly SubmittedDocumentPageMipmap _firstPageMipmap;
        private readonly IResourceLoader _resourceLoader;

        public FirstPageSubmitDocumentSource(IResourceLoader resourceLoader, IDocumentResolver documentResolver, SubmittedDocumentInfo documentInfo)
        {
            _resourceLoader = resourceLoader;
            _documentResolver = documentResolver;
            _documentInfo = documentInfo;
            // Page index 0 and the current UTC time seed the mipmap; HandleThumbnailUpdate clears
            // it later with a fresh timestamp.
            _firstPageMipmap = new SubmittedDocumentPageMipmap(documentInfo, 0, documentResolver, DateTime.UtcNow);
        }

        public SubmitDocumentSouceType SouceType { get { return SubmitDocumentSouceType.FirstPage; } }
        public bool HasDocument { get { return true; } }
        public bool CanMakeAsRead { get { return true; } }
        public long DocumentId { get { return _documentInfo.Document.RemoteId; } }
        public string FileExtension { get { return _documentInfo.Document.Extension; } }
        public int FrameCount { get { return _documentInfo.Document.FrameCount; } }
        /// <summary>
        /// This source has no clip view model or collection view, so both return null.
        /// </summary>
        public CardClipViewModel DocumentViewModel { get { return null; } }
        public ICollectionView DocumentView { get { return null; } }
        /// <summary>
        /// The frame is fixed at index 0, so a reset has nothing to change and CurrentFrameNumber
        /// is always 1.
        /// </summary>
        public void ResetCurrentFrameIndex() { }
        public int CurrentFrameIndex { get { return 0; } }
        public int CurrentFrameNumber { get { return CurrentFrameIndex + 1; } }
        public Size ContentSize { get { return new Size(0, 0); } }

        public bool HasThumbnailImage { get { return true; } }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, _documentResolver.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged, so callers can tell it apart from a failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is wrapped in a plain Exception that carries the localized
                // thumbnail-failure text and keeps the original error as InnerException.
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
            }
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                // This overload handles errors the same way as the size-based one, but the caller
                // names the mipmap level directly instead of giving a render size.
                await _firstPageMipmap.GetImageAsync(imageRendererHost, level, _documentResolver.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
            }
        }

        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
        }

        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
        {
            // The level comes from the first page's mipmap for the given size and fill mode, and
            // it can be passed to the level-based overloads.
            return _firstPageMipmap.GetLevel(renderSize, isFilling);
        }

        public bool HandleThumbnailUpdate(int index)
        {
            // Only index 0 belongs to this source. An update for index 2 returns false and keeps
            // the cache, while index 0 clears it and returns true.
            if (index != CurrentFrameIndex) return false;

            _firstPageMipmap.Clear(DateTime.UtcNow);
            return true;
        }

        /// <summary>
        /// This source has no page navigation, so adjusting always reports false.
        /// </summary>
        public bool AdjustCurrentPage() { return false; }
        public void Close() { }

        public Task<FullsetSubmitDocumentSource> LoadFullsetAsync(ICardClipViewModelFactory clipViewModelFactory, BooleanViewModel isScreenSharing, IFullscreenDocumentOperationReporter operationReporter, ScreenSharingSyncState syncState, CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress)
        {
            // The first page's mipmap cache is handed over together with the same resolver and
            // document info.
            return FullsetSubmitDocumentSource.LoadAsync(_documentResolver, clipViewModelFactory, isScreenSharing, operationReporter, syncState, _documentInfo, _firstPageMipmap.Cache, cancellationToken, downloadProgress);
        }
    }
}
