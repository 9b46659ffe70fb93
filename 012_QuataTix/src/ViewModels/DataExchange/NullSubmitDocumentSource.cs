/*
 * Implements ISubmitDocumentSouce with no document behind it. Every property reports no document,
 * zero counts, zero size and null views; the cache lookups always miss; and the reset, adjust and
 * close methods do nothing. The mipmap estimate is the one member that computes from its input,
 * and the two thumbnail loaders throw instead of returning a task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.ViewModels.Cards;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class NullSubmitDocumentSource: ISubmitDocumentSouce
    {
		//////////////////////////////////////////////////////////////////////////////////////////////

		#region プロパティ

		public SubmitDocumentSouceType SouceType
		{
			get { return SubmitDocumentSouceType.Null; }
		}

		public bool HasDocument
		{
			get { return false; }
		}

		public bool CanMakeAsRead
		{
			get { return false; }
		}

		public long DocumentId
		{
			get { return 0; }
		}

		public string FileExtension
		{
			get { return string.Empty; }
		}

		public int FrameCount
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
		{

		}

		public int CurrentFrameIndex
		{
			get { return 0; }
		}

		public int CurrentFrameNumber
		{
			get { return 0; }
		}

		public Size ContentSize
		{
			get { return new Size(0.0, 0.0); }
		}

		public bool HasThumbnailImage
		{
			get { return false; }
		}

		public Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize,
			bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			// Throws synchronously rather than returning a faulted task; HasThumbnailImage reports
			// false, so a caller can check it first.
			throw new NullReferenceException();
		}

		public Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			throw new NullReferenceException();
		}

		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			// The outputs are set to defaults and false is returned, so every cache lookup is a
			// miss.
			requiredLevel = default(MipmapLevel);
			dstLevel = default(MipmapLevel);
			dstImage = null;
			return false;
		}

		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			dstLevel = default(MipmapLevel);
			dstImage = null;
			return false;
		}

		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			// The estimate uses only the render area and ignores isFilling. Any level above
			// Level400 in enum order is capped to Level400.
			var level = QuataTix.Models.Cards.Imaging.MipmapSpecifications.Estimate(renderSize.Width*renderSize.Height);
			return (level <= MipmapLevel.Level400) ? level : MipmapLevel.Level400;
		}

		/// <summary>
		/// Always returns false, as does AdjustCurrentPage, since there are no frames to update.
		/// </summary>
		public bool HandleThumbnailUpdate(int index)
		{
			return false;
		}

		public bool AdjustCurrentPage()
		{
			return false;
		}

		public void Close()
		{
			
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////////
	}
}
