/*
 * Turns pages of a PDF into cards: each page is rendered once into an in-memory bitmap, then
 * shrunk into large and small JPEG thumbnails. Each thumbnail is written to a temporary file and
 * moved into the asset's thumbnail folder within a user transaction. The dispenser owns the
 * transaction and the temporary files it created, and releases both on dispose. The commit methods
 * detach the held files, and CommitAndNewTransactionAsync then swaps in a fresh transaction for
 * the same note so dispensing can continue.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Data.Pdf;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Thumbnails;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
	public sealed class PdfPageCardDispenser : IPdfPageCardDispenser, IAsyncDisposable
	{
		private readonly IUserContext _userContext;
		private readonly Guid _localNoteId;
		private IUserTransaction _userTransaction;
		private readonly Asset _asset;
		private readonly PdfDocument _pdf;
		/// <summary>
		/// Holds files taken out of the Using scope in PrepareThumbnailFileAsync so they outlive
		/// it. It is replaced after each CommitAndNewTransactionAsync and nulled on dispose.
		/// </summary>
		private AsyncDisposables<TemporaryFile> _temporaryFiles;

		public PdfPageCardDispenser(
			IUserContext userContext,
			Guid localNoteId,
			IUserTransaction userTransaction,
			Asset asset,
			PdfDocument pdf)
		{
			_userContext = userContext;
			_localNoteId = localNoteId;
			_userTransaction = userTransaction;
			_asset = asset;
			_pdf = pdf;
			_temporaryFiles = new AsyncDisposables<TemporaryFile>();
		}

		public uint PageCount { get{ return _pdf.PageCount; } }

		private async Task<string> PrepareThumbnailFileAsync(
			IRandomAccessStream fullSizeStream,
			ThumbnailSize thumbnailSize,
			uint pageIndex,
			CancellationToken cancellationToken)
		{
			// The same extension is returned and recorded in the AssetFile, so the card knows the
			// thumbnail format.
			const string temporaryExtension = ".jpg";

			await Awaitables.Using( async () =>
				await _userTransaction.CreateUserTemporaryFileAsync( temporaryExtension, cancellationToken ) )
				.ProcessWithDetachableAsync( async ( tempFile ) =>
				{
					// The stream is closed by this using before the move below, so the file is no
					// longer open when it is moved.
					using( var thumbnailStream = await tempFile.Ref.Ref.OpenAsync( FileAccessMode.ReadWrite ).AsTask( cancellationToken ) )
					{
						var outputArea = ThumbnailSpecifications.GetThumbnailArea( thumbnailSize );
						await ImageUtils.FitWithinAreaAsync(outputArea, fullSizeStream, BitmapEncoder.JpegEncoderId, thumbnailStream, cancellationToken );
						await thumbnailStream.FlushAsync();
					}

					await _userTransaction.MoveToUserAssetThumbnailFolderAsync(
							_asset,
							tempFile.Ref.Ref,
							thumbnailSize,
							pageIndex,
							cancellationToken);

					// Only reached after the move completes; ownership of the file passes from the
					// Using scope to _temporaryFiles.
					_temporaryFiles.Add( tempFile.Detach() );
				});

			return temporaryExtension;
		}

		public async Task<PdfPageCard> PayoutAsync( uint pageIndex, CancellationToken cancellationToken )
		{
			var pageAuthor = _userTransaction.SignedInUser.PersonalUser.ToTag();
			var assetFile = new AssetFile( _asset, pageIndex, true );
			Size pageSize;

			using( var page = _pdf.GetPage(pageIndex) )
			{
				using( var fullSizeStream = new InMemoryRandomAccessStream() )
				{
					// Captured here because the page is disposed at the end of the using, but its
					// size is still needed for the content and canvas.
					pageSize = page.Size;

					var renderOptions = new PdfPageRenderOptions();
					// BMP is the intermediate format, so both thumbnails are scaled from an
					// uncompressed rendering.
					renderOptions.BitmapEncoderId = BitmapEncoder.BmpEncoderId;

					await page.RenderToStreamAsync( fullSizeStream, renderOptions );
					await fullSizeStream.FlushAsync();

					// Rendering leaves the position at the end. Each thumbnail pass reads the
					// stream, so it is rewound before each one.
					fullSizeStream.Seek( 0  );

					var largeExtension = await PrepareThumbnailFileAsync(
								fullSizeStream,
								ThumbnailSize.Large,
								pageIndex,
								cancellationToken );
					assetFile.Add( ThumbnailSize.Large, largeExtension );

					fullSizeStream.Seek( 0  );

					var smallExtension = await PrepareThumbnailFileAsync(
								fullSizeStream,
								ThumbnailSize.Small,
								pageIndex,
								cancellationToken );
					assetFile.Add( ThumbnailSize.Small, smallExtension );
				}
			}

			var content = new PdfPageContent( pageSize, pageIndex, assetFile );
			var canvas = new DrawnGadget( DrawnGadget.CanvasSizeFromWindowSize( pageSize ), null );
			var titleBar = new TitleGadget
				{
					Forecolor = Colors.White,
					HorizontalAlignment = TextAlignment.Center,
					VerticalAlignment = VerticalAlignment.Bottom,
				};

			return new PdfPageCard
			{
				Author = pageAuthor,
				Content = content,
				TitleGadget = titleBar,
				DrawnGadget = canvas,
			};
		}

		public Task CommitAsync()
		{
			// temporary files are detached from IAsyncDisposables.
			foreach( var tempFile in _temporaryFiles ) tempFile.Detach();
			return _userTransaction.CommitAsync();
		}

		public async Task CommitAndNewTransactionAsync( CancellationToken cancellationToken )
		{
			await _userTransaction.CommitAsync();

			// It has user temporary files, so must dispose before disposing transaction.
			foreach( var tempFile in _temporaryFiles ) tempFile.Detach();
			await _temporaryFiles.DisposeAsync();
			_temporaryFiles = null;

			await _userTransaction.DisposeAsync();
			_userTransaction = null;

			// If this throws, both fields stay null and DisposeAsync skips them.
			_userTransaction = await _userContext.BeginTransactionAsync( _localNoteId, cancellationToken );

			_temporaryFiles = new AsyncDisposables<TemporaryFile>();
		}

		public async Task DisposeAsync()
		{
			// The null checks let DisposeAsync run twice, or after CommitAndNewTransactionAsync
			// stopped partway, without touching released objects. Files are disposed before the
			// transaction, as in CommitAndNewTransactionAsync.
			if( _temporaryFiles != null )
			{
				await _temporaryFiles.DisposeAsync();
				_temporaryFiles = null;
			}
			if( _userTransaction != null )
			{
				await _userTransaction.DisposeAsync();
				_userTransaction = null;
			}
		}
	}
}
