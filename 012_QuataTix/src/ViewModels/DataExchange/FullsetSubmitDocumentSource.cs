using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.DataExchange
{
	public sealed class FullsetSubmitDocumentSource : ISubmitDocumentSouce
	{
		private readonly Models.Submissions.SubmittedDocumentInfo _documentInfo;

		private readonly CollectionViewSource _documentViewSource;

		private readonly DocumentOperationMonitor _monitor;

		private FullsetSubmitDocumentSource(Models.Submissions.SubmittedDocumentInfo documentInfo, CardClipViewModel documentViewModel, IFullscreenDocumentOperationReporter operationReporter, ScreenSharingSyncState syncState)
		{
			this._documentInfo = documentInfo;
			this.DocumentViewModel = documentViewModel;
			this._documentViewSource = new CollectionViewSource
			{
				IsSourceGrouped = true,
				Source = CardGroupViewModel.CreateCardGroupViewModelList(documentViewModel[0])
			};
			this._documentViewSource.View.MoveCurrentToFirst();
			this._monitor = new DocumentOperationMonitor(this._documentViewSource.View, syncState, operationReporter);
		}

		private CardViewModel CurrentViewModel
		{
			get
			{
				return this._documentViewSource.View[this.CurrentFrameIndex] as CardViewModel;
			}
		}

		public SubmitDocumentSouceType SouceType
		{
			get
			{
				return SubmitDocumentSouceType.Fullset;
			}
		}

		public bool HasDocument
		{
			get
			{
				return true;
			}
		}

		public bool CanMakeAsRead
		{
			get
			{
				return true;
			}
		}

		public long DocumentId
		{
			get
			{
				return this._documentInfo.Document.RemoteId;
			}
		}

		public string FileExtension
		{
			get
			{
				return this._documentInfo.Document.Extension;
			}
		}

		public int FrameCount
		{
			get
			{
				return this._documentInfo.Document.FrameCount;
			}
		}

		public CardClipViewModel DocumentViewModel { get; }

		public ICollectionView DocumentView
		{
			get
			{
				return this._documentViewSource.View;
			}
		}

		public void ResetCurrentFrameIndex()
		{
			this._documentViewSource.View.MoveCurrentToFirst();
		}

		public int CurrentFrameIndex
		{
			get
			{
				return Math.Max(0, this._documentViewSource.View.CurrentPosition);
			}
		}

		public int CurrentFrameNumber
		{
			get
			{
				return this.CurrentFrameIndex + 1;
			}
		}

		public Size ContentSize
		{
			get
			{
				return this.CurrentViewModel.ContentSize;
			}
		}

		public bool HasThumbnailImage
		{
			get
			{
				return true;
			}
		}

		public async Task GetThumbnailImageAsync(DravoNia.UI.DX.DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			await this.CurrentViewModel.GetThumbnailImageAsync(imageRendererHost, renderSize, isFilling, cancellationToken, progress);
		}

		public async Task GetThumbnailImageAsync(DravoNia.UI.DX.DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			await this.CurrentViewModel.GetThumbnailImageAsync(imageRendererHost, level, cancellationToken, progress);
		}

		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage)
		{
			return this.CurrentViewModel.TryGetThumbnailCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage)
		{
			return this.CurrentViewModel.TryGetThumbnailCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			return this.CurrentViewModel.EstimateThumbnailMipmapLevel(renderSize, isFilling);
		}

		public bool HandleThumbnailUpdate(int index)
		{
			if (index < 0 || index >= this._documentViewSource.View.Count)
			{
				return false;
			}
			CardViewModel cardViewModel = this._documentViewSource.View[index] as CardViewModel;
			if (cardViewModel == null)
			{
				return false;
			}
			cardViewModel.InvalidateThumbnail();
			return true;
		}

		public bool AdjustCurrentPage()
		{
			if (this._documentViewSource.View.CurrentPosition >= 0)
			{
				return false;
			}
			this._documentViewSource.View.MoveCurrentToFirst();
			return true;
		}

		public void Close()
		{
			this._monitor.Dispose();
		}

		public static async Task<FullsetSubmitDocumentSource> LoadAsync(Services.Sessions.IDocumentResolver documentResolver, ICardClipViewModelFactory clipViewModelFactory, BooleanViewModel isScreenSharing, IFullscreenDocumentOperationReporter operationReporter, ScreenSharingSyncState syncState, Models.Submissions.SubmittedDocumentInfo documentInfo, IEnumerable<KeyValuePair<MipmapLevel, Windows.UI.Xaml.Media.Imaging.BitmapImage>> firstPageThumbnailCache, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (documentInfo == null)
			{
				throw new NullReferenceException();
			}
			CardClip cardClip = await documentResolver.GetDocumentDataAsync(documentInfo, cancellationToken, downloadProgress);
			if (cardClip.Count <= 0)
			{
				throw new InvalidDataException();
			}
			CardClipViewModel documentViewModel = clipViewModelFactory.Create(new DirtyState(), isScreenSharing);
			documentViewModel.LoadClip(cardClip);
			documentViewModel[0].FillThumbnailImageCache(firstPageThumbnailCache);
			return new FullsetSubmitDocumentSource(documentInfo, documentViewModel, operationReporter, syncState);
		}
	}
}
