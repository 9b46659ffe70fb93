/*
 * Wraps a whole downloaded document as a submit-document source. LoadAsync fetches the clip
 * through the resolver, builds a CardClipViewModel and seeds the first page's thumbnail cache
 * before calling the private constructor. The constructor groups the cards of the clip's first
 * element into a CollectionViewSource, makes the first item current and attaches a
 * DocumentOperationMonitor to that view together with the sync state and reporter. The thumbnail,
 * cache and size members all delegate to the card at the view's current position, so they follow
 * whatever position ResetCurrentFrameIndex, AdjustCurrentPage or the view itself has set. Close
 * disposes the monitor.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class FullsetSubmitDocumentSource : ISubmitDocumentSouce
    {
        private readonly SubmittedDocumentInfo _documentInfo;

        private readonly CollectionViewSource _documentViewSource;

        private readonly DocumentOperationMonitor _monitor;

        /// <summary>
        /// Reads the item at the clamped current position, and the `as` cast yields null when that
        /// item is not a CardViewModel.
        /// </summary>
        private CardViewModel CurrentViewModel
        {
            get
            {
                return _documentViewSource.View[CurrentFrameIndex] as CardViewModel;
            }
        }

        public SubmitDocumentSouceType SouceType
        {
            get { return SubmitDocumentSouceType.Fullset; }
        }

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
            get; private set;
        }

        public ICollectionView DocumentView
        {
            get { return _documentViewSource.View; }
        }

        /// <summary>
        /// Moves the shared view's current item back to the first card, which also changes the card
        /// that every thumbnail and size member reads from.
        /// </summary>
        public void ResetCurrentFrameIndex()
        {
            _documentViewSource.View.MoveCurrentToFirst();
        }

        /// <summary>
        /// CurrentPosition is negative when the view has no current item, so it is clamped to 0.
        /// For example, -1 gives index 0 and CurrentFrameNumber 1.
        /// </summary>
        public int CurrentFrameIndex
        {
            get { return Math.Max(0, _documentViewSource.View.CurrentPosition); }
        }

        public int CurrentFrameNumber
        {
            get { return this.CurrentFrameIndex + 1; }
        }

        /// <summary>
        /// Reports the size of the card at the current position, so the value changes whenever the
        /// view's current item moves.
        /// </summary>
        public Size ContentSize
        {
            get { return this.CurrentViewModel.ContentSize; }
        }

        public bool HasThumbnailImage
        {
            get { return true; }
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            await this.CurrentViewModel.GetThumbnailImageAsync(imageRendererHost, renderSize, isFilling, cancellationToken, progress);
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            await this.CurrentViewModel.GetThumbnailImageAsync(imageRendererHost, level, cancellationToken, progress);
        }

        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            return this.CurrentViewModel.TryGetThumbnailCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
        }

        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            return this.CurrentViewModel.TryGetThumbnailCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
        {
            return this.CurrentViewModel.EstimateThumbnailMipmapLevel(renderSize, isFilling);
        }

        /// <summary>
        /// Returns false for an index outside the view or an item that is not a card, and otherwise
        /// invalidates that card's thumbnail. For example, with Count 5, index 5 returns false and
        /// index 4 returns true.
        /// </summary>
        public bool HandleThumbnailUpdate(int index)
        {
            if (index < 0 || index >= _documentViewSource.View.Count) return false;

            var item = _documentViewSource.View[index] as CardViewModel;
            if (item == null) return false;

            item.InvalidateThumbnail();

            return true;
        }

        /// <summary>
        /// Repositions only when the view has no current item (a negative position), and the result
        /// tells the caller whether it moved.
        /// </summary>
        public bool AdjustCurrentPage()
        {
            if (0 <= _documentViewSource.View.CurrentPosition) return false;

            _documentViewSource.View.MoveCurrentToFirst();

            return true;
        }

        /// <summary>
        /// Disposes the monitor that the constructor attached to the view.
        /// </summary>
        public void Close()
        {
            _monitor.Dispose();
        }

        /// <summary>
        /// Private, so instances come from LoadAsync, which has already rejected a null document
        /// info and an empty clip.
        /// </summary>
        private FullsetSubmitDocumentSource(SubmittedDocumentInfo documentInfo, CardClipViewModel documentViewModel, IFullscreenDocumentOperationReporter operationReporter, ScreenSharingSyncState syncState)
        {
            _documentInfo = documentInfo;
            this.DocumentViewModel = documentViewModel;

            // Only the first element of the clip view model feeds the grouped source, so the view
            // lists the card groups of that one element.
            _documentViewSource = new CollectionViewSource
            {
                IsSourceGrouped = true,
                Source = CardGroupViewModel.CreateCardGroupViewModelList(documentViewModel[0])
            };

            // Sets an initial current item before the monitor is created, so CurrentViewModel has
            // a card to return straight away.
            _documentViewSource.View.MoveCurrentToFirst();

            _monitor = new DocumentOperationMonitor(_documentViewSource.View, syncState, operationReporter);
        }

        public static async Task<FullsetSubmitDocumentSource> LoadAsync(
            IDocumentResolver documentResolver, ICardClipViewModelFactory clipViewModelFactory,
            BooleanViewModel isScreenSharing,
            IFullscreenDocumentOperationReporter operationReporter, ScreenSharingSyncState syncState,
            SubmittedDocumentInfo documentInfo, IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> firstPageThumbnailCache,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A null document info is rejected before any download starts.
            if (documentInfo == null) throw new NullReferenceException();

            // Fetches the document data with the caller's cancellation token, reporting download
            // progress as it goes.
            var clip = await documentResolver.GetDocumentDataAsync(documentInfo, cancellationToken, downloadProgress);

            // An empty clip is rejected because both the cache seeding below and the constructor
            // index element 0.
            if (clip.Count <= 0) throw new InvalidDataException();

            // Each loaded document gets its own fresh DirtyState.
            var viewModel = clipViewModelFactory.Create(new DirtyState(), isScreenSharing);
            viewModel.LoadClip(clip);
            // Pre-fills the first element's thumbnail cache with the entries the caller supplies.
            viewModel[0].FillThumbnailImageCache(firstPageThumbnailCache);

            return new FullsetSubmitDocumentSource(documentInfo, viewModel, operationReporter, syncState);
        }
    }
}
