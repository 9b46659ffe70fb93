/*
 * Presents a submitted document as a source that shows only its first page, answering the
 * submit-document source contract with fixed values wherever paging or views would apply. One
 * SubmittedDocumentPageMipmap for page 0 is built in the constructor, and every thumbnail load,
 * cache lookup and level estimate is handed to it. The image loads also pass the signed-in user's
 * document-attachment capability, let cancellation through and wrap every other failure in a
 * localized message. LoadFullsetAsync builds the full multi-page source from the same document
 * info and the first page's mipmap cache.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class FirstPageSubmitDocumentSource : ISubmitDocumentSouce
    {
        private readonly SubmittedDocumentInfo _documentInfo;
        private readonly IDocumentResolver _documentResolver;
        private readonly SubmittedDocumentPageMipmap _firstPageMipmap;
        private readonly IResourceLoader _resourceLoader;

        public FirstPageSubmitDocumentSource(IResourceLoader resourceLoader, IDocumentResolver documentResolver,
            SubmittedDocumentInfo documentInfo)
        {
            _resourceLoader = resourceLoader;
            _documentResolver = documentResolver;
            _documentInfo = documentInfo;
            // Page index 0 is the only page served; UtcNow is the timestamp given to the mipmap,
            // and HandleThumbnailUpdate later clears it with a fresh one.
            _firstPageMipmap = new SubmittedDocumentPageMipmap(documentInfo, 0, documentResolver, DateTime.UtcNow);
        }

        public SubmitDocumentSouceType SouceType
        {
            get { return SubmitDocumentSouceType.FirstPage; }
        }

        /// <summary>
        /// These constants describe a source that always has a document and a thumbnail but no clip
        /// view model or collection view, with ContentSize reported as zero.
        /// </summary>
        public bool HasDocument
        {
            get { return true; }
        }

        public bool CanMakeAsRead
        {
            get { return true; }
        }

        public long DocumentId
        {
            get { return _documentInfo.Document.RemoteId; }
        }

        public string FileExtension
        {
            get { return _documentInfo.Document.Extension; }
        }

        public int FrameCount
        {
            get { return _documentInfo.Document.FrameCount; }
        }

        public CardClipViewModel DocumentViewModel
        {
            get { return null; }
        }

        public ICollectionView DocumentView
        {
            get { return null; }
        }

        /// <summary>
        /// Nothing to reset, since the current frame index is fixed at 0; that also makes
        /// CurrentFrameNumber always 1.
        /// </summary>
        public void ResetCurrentFrameIndex()
        {
        }

        public int CurrentFrameIndex
        {
            get { return 0; }
        }

        public int CurrentFrameNumber
        {
            get { return CurrentFrameIndex + 1; }
        }

        public Size ContentSize
        {
            get { return new Size(0, 0); }
        }

        public bool HasThumbnailImage
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the user's attachment capability on each call and passes it to the mipmap together
        /// with the render size and fill mode.
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling,
            CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling,
                    _documentResolver.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported,
                    cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates unchanged so callers can tell it apart from a failure;
                // any other exception is wrapped with the localized thumbnail error text and kept
                // as the inner exception.
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        /// <summary>
        /// Works the same as the size-based overload, but the caller names the mipmap level
        /// directly.
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level,
            CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                await _firstPageMipmap.GetImageAsync(imageRendererHost, level,
                    _documentResolver.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported,
                    cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        /// <summary>
        /// Returns whatever the first-page mipmap's cache lookup reports, with no error wrapping.
        /// </summary>
        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel,
            out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
        }

        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        /// <summary>
        /// Delegates the level choice for this size and fill mode to the mipmap; unlike the image
        /// loads, no capability flag is passed.
        /// </summary>
        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
        {
            var level = _firstPageMipmap.GetLevel(renderSize, isFilling);
            return level;
        }

        /// <summary>
        /// Only an update for index 0 counts: it clears the mipmap under a new timestamp and
        /// returns true. For index 2, for example, it returns false and leaves the cache as it is.
        /// </summary>
        public bool HandleThumbnailUpdate(int index)
        {
            if (index != CurrentFrameIndex) { return false; }
            _firstPageMipmap.Clear(DateTime.UtcNow);
            return true;
        }

        /// <summary>
        /// Always false, since there is only the one page.
        /// </summary>
        public bool AdjustCurrentPage()
        {
            return false;
        }

        public void Close()
        {
        }

        /// <summary>
        /// Builds the full source from the same resolver and document info and hands over the first
        /// page's mipmap cache. The task is returned without awaiting, so load failures reach the
        /// caller as they are, without the thumbnail message.
        /// </summary>
        public Task<FullsetSubmitDocumentSource> LoadFullsetAsync(ICardClipViewModelFactory clipViewModelFactory,
            BooleanViewModel isScreenSharing, IFullscreenDocumentOperationReporter operationReporter,
            ScreenSharingSyncState syncState, CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var docSource = FullsetSubmitDocumentSource.LoadAsync(_documentResolver,
                clipViewModelFactory, isScreenSharing, operationReporter, syncState, _documentInfo,
                _firstPageMipmap.Cache, cancellationToken, downloadProgress);
            return docSource;
        }
    }
}
