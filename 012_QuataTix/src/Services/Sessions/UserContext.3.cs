using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using SQLite;
using Windows.Storage;
using Windows.UI.Xaml.Media;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		private async Task StoreAssetThumbnailFileAsync(StorageFile thumbnailFile, Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			// Strokes are not accepted here, unlike in GetAssetThumbnailFileAsync. Only picture,
			// PDF and video thumbnails are stored through this path.
			if (asset.FileType != AssetFileType.Picture && asset.FileType != AssetFileType.Pdf && asset.FileType != AssetFileType.Video)
			{
				Debug.Assert(false);
				throw new ArgumentException();
			}

			// ローカル資源。
			var localFile = await this.GetAssetFileAsync(asset, cancellationToken);

			// サムネイル。
			var ext = new StorageFileThumbnailCacheExtension(thumbnailFile, size, frameIndex, this);
			// Original-size thumbnails are not saved to the cache. Only the derived sizes are
			// written.
			if (size != ThumbnailSize.Original)
			{
				await ext.SaveFileAsync(cancellationToken);
			}
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task<TemporaryFile> CreatePictureAssetThumbnailFileAsync(StorageFile pictureFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			var bitmapSource = await ImageX.CreateBitmapSourceAsync(pictureFile, OptimalCanvasBitmapSize.ForThumbnailSize(size), cancellationToken);
			// This throws when the decoded picture needs an online check, tagging the error with
			// the note that owns the asset.
			CheckOnlineEncryptedFileRequest.EnsureNoRequest(bitmapSource.IsCheckOnlineRequired(), new NoteId(this.GetAssetNoteBelonging(cancellationToken)));
			var temporaryThumbnailFile = new TemporaryFile(PictureAssetThumbnailUtil.CreateTemporaryFileName());
			using (var thumbnailStream = await temporaryThumbnailFile.AsFile().OpenAsync(FileAccessMode.ReadWriteUnsafe))
			{
				await ImageX.EncodePictureAssetThumbnailAsync(bitmapSource, thumbnailStream, cancellationToken, size);
				// The temporary file is returned from inside the using block, so the stream is
				// closed before the caller gets the file.
				return temporaryThumbnailFile;
			}
		}

		/// <exception cref="EncryptedFileException"/>
		private async Task<TemporaryFile> CreatePdfAssetThumbnailFileAsync(StorageFile pdfFile, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			Debug.Assert(size != ThumbnailSize.Original);

			AssetFile thumbnailFile;
			
			// CardClip 側で PDF にアス比指定しても即座に反映されない都合で、
			// 標準規格の 1.414 にしておく。
			var pdfAspectRatio = asInstance<IReadableWritable>(pdfFile).AspectRatio;
			// When no ratio is stored, the PDF thumbnail falls back to 1.414, the standard paper
			// ratio described above.
			if (pdfAspectRatio == null) pdfAspectRatio = 1.414;
			
			thumbnailFile = await pdfFile.UsePdf(async (pdf) =>
			{
				using (await pdf.Mutex.LockAsync(cancellationToken))
				{	
					AssetFile pageThumbnailFile;
					var pdfDocument = pdf.PdfDocument;
					try
					{
						var pdfPage = pdfDocument.GetPage(frameIndex);
						// The render width is the shorter edge length defined for the requested
						// thumbnail size, and the height follows from the aspect ratio.
						pageThumbnailFile = await pdfPage.RenderPageThumbnailFileAsync(PictureAssetThumbnailUtil.CreateTemporaryFileName(), (double)pdfAspectRatio, (prop) => prop.DestinationWidth = (uint)OptimalCanvasBitmapSize.PdfThumbnailSizeInfo.ForThumbnailSize(size).ShorterLength);
					}
					catch (UnexpectedPdfException ex)
					{
						throw new UnexpectedFileFormatException(ex.Interpretable, ex);
					}
					finally
					{
						((IDisposable)pdfDocument)?.Dispose();
					}
					return pageThumbnailFile;
				}
			});
			// The rendered page file is disposed after it has been converted to a cached file,
			// even if that conversion throws.
			StorageFile resultFile;
			try
			{
				resultFile = thumbnailFile.ToCachedFile(this);
			}
			finally
			{
				((IDisposable)thumbnailFile)?.Dispose();
			}
			return new TemporaryFile(resultFile);
		}

		private async Task<TemporaryFile> CreateVideoAssetThumbnailFileAsync(StorageFile videoFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			Debug.Assert(size != ThumbnailSize.Original);

			// CardClip 側で Video にアス比指定しても即座に反映されない都合で、
			// 標準規格の 16:9 にしておく・・・
			// それもどうかと思うが今回は、
			// 16:9 が標準規格だと勘違いしているであろう、あまたのユーザーのため・・・
			var videoAspectRatio = asInstance<IReadableWritable>(videoFile).AspectRatio;
			// When no ratio is stored, the video thumbnail falls back to 16/9, about 1.7778.
			if (videoAspectRatio == null) videoAspectRatio = 1.777777777777778;

			// Video から標準規格の 16:9 のサムネは精度良く生成できないので、
			// 真っ黒なサムネを生成して返す（ぬるぽ
			var optimalCanvasBitmapSize = OptimalCanvasBitmapSize.ForThumbnailSize(size).GetSizeByAspectRatio((double)videoAspectRatio);
			var temporaryFile = new TemporaryFile(PictureAssetThumbnailUtil.CreateTemporaryFileName());
			using (var stream = await temporaryFile.AsFile().OpenAsync(FileAccessMode.ReadWriteUnsafe))
			using (var canvasRenderer = new CanvasRenderer(BlackPageRenderer.Current, optimalCanvasBitmapSize))
			using (var canvasBitmap = canvasRenderer.CreateCanvasBitmap())
			{
				canvasBitmap.SaveAsPng(stream.AsStream());

				await WriteStreamAsync(cancellationToken, stream);
			}
			return temporaryFile;
		}

		private async Task<TemporaryFile> CreateStrokeAssetThumbnailFileAsync(StorageFile strokeFile, ThumbnailSize size, CancellationToken cancellationToken)
		{
			IResourceResolver resourceResolver = this;
			StorageFile bitmapFile = await resourceResolver.ResourceRepository.CardStrokeResolver.GetCardStrokeBitmapFileAsync(await resourceResolver.ReadAsStrokeBitmapReferenceAsync(strokeFile)).ResultTask;
			// A stroke whose bitmap cannot be resolved has no thumbnail and fails here.
			if (bitmapFile == null)
			{
				throw new InvalidOperationException();
			}
			return new TemporaryFile(bitmapFile);
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task SynchronizeAssetInClipAsync(SQLiteConnection connection, IEnumerable<ICard> cards, CancellationToken cancellationToken)
		{
			await this.SaveCardDataToDatabaseAsync(connection, cards, cancellationToken);
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task SynchronizeAssetInClipAsync(CardClip cardClip, CancellationToken cancellationToken)
		{
			await this.SynchronizeAssetInClipAsync(connection: null, cards: cardClip, cancellationToken: cancellationToken);
		}

		/// <summary>
		/// The result holds each remote asset id only once across all entries. Every entry is cast
		/// to IAssetHolder, so a clip entry that is not an asset holder throws here.
		/// </summary>
		private IEnumerable<Guid> PickAssetReference(CardClip clip)
		{
			return clip.SelectMany(entry => ((IAssetHolder)entry).Assets).Select(entry => entry.Asset.RemoteId).Distinct().ToList();
		}

		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		/// <exception cref="UploadPermissionException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="CourseNotFoundException"/>
		/// <exception cref="DownloadCredentialException"/>
		private async Task<bool> SynchronizeNoteHeadersCacheAsync(SQLiteConnection connection, Guid localCourseId, List<RemoteNoteHeader> remoteNoteHeaders)
		{
			// Both the connection and the header list are required. An empty header list is passed
			// through as is.
			if (connection == null) throw new ArgumentNullException(nameof(connection));
			if (remoteNoteHeaders == null) throw new ArgumentNullException(nameof(remoteNoteHeaders));

			try
			{
				using (var client = this.CreateLocalStoreClient())
				{
					return await client.SynchronizeNoteHeadersCacheAsync(connection, localCourseId, remoteNoteHeaders);
				}
			}
			catch (AggregateException ex)
			{
				throw new HttpRequestAggregateException(ex);
			}
		}

		/// <exception cref="DirectoryNotFoundException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="IOException"/>
		/// <exception cref="OperationCanceledException"/>
		/// <exception cref="NoteFormatException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task UpdateNoteFileAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			if (cardClip == null) throw new ArgumentNullException(nameof(cardClip));
			// An empty clip is refused, so a note file is never written without cards.
			if (cardClip.IsEmpty) throw new ArgumentException();

			SQLiteConnection connection = null;
			try
			{
				connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken);

				// Saving goes through a separate SyncingUserContext that shares this context's
				// connection, request, resource and thumbnail objects. The upload task registered
				// below is bound to that same instance.
				var syncingUserContext = new SyncingUserContext(this.ConnectionContext, this.RequestContext, this.ResourceRepository, this.ThumbnailRepository);
				var updatingNoteFile = await syncingUserContext.SaveNoteFileAsync(connection, noteId, cardClip, cancellationToken);
				var addingSrcFile = updatingNoteFile;
				var addedFile = await this.GetUserNoteDataFolder(cancellationToken).CreateNoteDataFileAsync(connection, noteId, addingSrcFile, cancellationToken);

				// Old data is cleared only for an immediate upload, and an upload task is
				// registered only in that case. Otherwise the note is saved locally and its upload
				// is left to later scheduling.
				var clearOldData = immediateUpload;
				connection.UpdateNoteTime(noteId, clearOldData);
				if (immediateUpload)
				{
					await this.Services.Retrieve<IUserContextTasker>().RegisterAsync(this, syncingUserContext, x => x.CreateUploadNoteTask(noteId));
				}
			}
			finally
			{
				((IDisposable)connection)?.Dispose();
			}
		}

		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		public async Task SaveNoteDataAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			if (cardClip == null) throw new ArgumentNullException(nameof(cardClip));
			if (cardClip.IsEmpty) throw new ArgumentException();

			// 部品情報を DB に反映するフェーズ (同期的エラーあり)、
			// 監物の実ファイルを保存するフェーズ (非同期的エラーあり)、
			// UI に反映するフェーズ (同期的エラーのみ) があることに注意が必要だ！

			try
			{
				using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
				{
					await this.SynchronizeAssetInClipAsync(connection, cardClip, cancellationToken);
				}
			}
			catch (AggregateException ex)
			{
				throw new DatabaseAggregateException(ex);
			}

			await this.UpdateNoteFileAsync(noteId, cardClip, immediateUpload, cancellationToken);
		}

		public async Task TriggerUploadNoteAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				connection.UpdateNoteTime(localNoteId, clearOldData: true);
			}
		}

		public async Task DelayNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				connection.DelayNoteUploading(localNoteId);
			}
		}

		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task<Tuple<long, CardClip>> DeserializeDownloadedNoteAsync(IStorageFile downloadedFile, long headVersion, bool checkCompatibility, CancellationToken cancellationToken)
		{
			using (var encryptedMemento = new EncryptedMemento(this.RandomProvider.GetBytes))
			{
				using (var fileStreamSource = new FileContentStreamSource(downloadedFile))
				using (var source = await fileStreamSource.OpenSourceAsync())
				{
					var cardClip = new NoteDataReader().Read(new NoteDataStreamSource(), source, encryptedMemento, cancellationToken);
					var noteVersion = source.Properties.UpdateVersion;

					// ダウンロードしたデータを暗号化された状態で保存したい場合にも、
					// フォーマット互換性エラーを知っておく必要がある。
					if (checkCompatibility && noteVersion > headVersion)
					{
						// The flag is cleared before ensureCompatible(false) runs, so the
						// incompatibility is reported once per read, and only when the stored note
						// version is newer than headVersion. For example, a file at version 5 read
						// with a headVersion of 4 is reported, while one at version 4 is not.
						checkCompatibility = false;
						ensureCompatible(false);
					}

					return Tuple.Create(noteVersion, cardClip);
				}
			}
		}

		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="PartException"/>
		public async Task<bool> IsNewerNoteAvailableAsync(Guid noteId, CancellationToken cancellationToken)
		{
			NoteLocalStore localStore;
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				localStore = connection.GetNoteLocalStore(new NoteId(noteId));
			}
			if (localStore == null) return false;

			var noteState = localStore.TryGetNoteState();
			if (noteState == null) return false;

			// UpdateCount が大きい側が、データ転送における最新版。
			return noteState.UploadUpdateCount < noteState.DownloadUpdateCount;
		}

		/// <exception cref="PartException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		/// <exception cref="EncryptedFileException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		public async Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			await this.GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
		}

		// NoteDataReader の利用者向けの薄いラッパーメソッド。
		//
		// とりあえず監物用に開発しているファイルフォーマットを、
		// フォーマットが異なる系統のサーバーと、
		// フォーマットには依存しないクライアント側のコードが介することから、
		// 「フォーマットをほとんど知っていないアクセスは全て NoteDataReader 系のメソッドが行う」
		// という事実が予想できたのでこういうメソッドを作ってみた。

		/// <exception cref="PartException"/>
		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="WhiteboardMigrationException"/>
		/// <exception cref="NoteMigrationException"/>
		/// <exception cref="EncryptedFileException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		public async Task<CardClip> GetNoteDataAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			var userDataFile = await this.GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
			try
			{
				using (var stream = await userDataFile.OpenForReadAsync())
				using (var source = new NoteDataStreamSource())
				using (var bufferedStream = new WritableBufferedStreamSource(stream, source))
				using (var encryptedMemento = new EncryptedMemento(this.RandomProvider.GetBytes))
				{
					return new NoteDataReader().Read(source, bufferedStream, encryptedMemento, cancellationToken);
				}
			}
			catch (FileFormatException ex)
			{
				throw new UnexpectedFileFormatException(ex.Interpretable, ex);
			}
		}

		/// <exception cref="OperationCanceledException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		/// <exception cref="ApiInvalidResponseException"/>
		/// <exception cref="ApiDecodeException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(Guid srcNoteId, Guid dstNoteId, CancellationToken cancellationToken)
		{
			var selfNoteFileDownloadHandler = new DefaultNoteFileDownloadHandler();
			selfNoteFileDownloadHandler.CancellationToken = cancellationToken;

			using (var client = this.CreateLocalStoreClient())
			using (CancellationTokenSources.LinkAndAssign(ref client.NoteFileDownloadHandler, selfNoteFileDownloadHandler))
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				var remoteNote = await client.ListNoteHeaderAsync(dstNoteId);
				// The destination must already exist as an empty note that can be reached with the
				// remote download credential, and this is checked before any download starts.
				var note = await dstNoteId.FindEmptyNoteAsync(connection, remoteNote.DownloadCredential, cancellationToken);

				// 空のノートへの作成途中処理なので、本質的にキャンセル不可なはずだが、ひとまずキャンセルしておいて、
				// 中途アプリは DB にダミーノート作っておくが、上書きできるところからやり直す・・・のを GUI でやりたいかな。
				//
				// そのために最低限、事前チェックをして、空のノートがあるかを調べれるようにある。
			}

			var dstFileName = dstNoteId.ToString() + LocalFileExtensions.Note;
			var dstFolder = this.GetUserNoteDataFolder(cancellationToken);
			using (var srcDownloadStream = new NoteFileDownloadStream(srcNoteId, this, cancellationToken))
			using (var srcBufferedStream = new BufferedStream(srcDownloadStream, LocalIOUtil.QuataTixDefaultBufferSize * 2)) // HACK: 変換処理率からくる限界かは不明。
			using (var dstBufferedStream = new StorageFileCachingLoader(dstFileName).ConnectToWriter(dstFolder))
			using (var encryptedMemento = new EncryptedMemento(this.RandomProvider.GetBytes))
			using (var buffered2StreamHub = new Buffered2StreamHub(srcBufferedStream, dstBufferedStream))
			{
				try
				{
					// The resource resolver here moves resources through the database connection
					// source instead of using this context directly.
					var resourceResolver = new ResourceMovingResolver(this, this.DBConnectionSource);

					// 一元化しない理由については Models/Local/NoteDataReader.cs 参照。
					// 一元化できると処理系統がキレイになるが、うまいこと遅延を小さくできない。
					using (var stream = await buffered2StreamHub.ReaderSource.OpenReadableStreamAsync()) // .Stream を使わず、ReadAsync の例外を統一して、ダウンロード読み取りの進捗を得る効率的な手段を使っている。
					{
						while (true)
						{
							// 構造ヘッダを得る。
							await LocalIOUtil.ReadAsync(stream, cancellationToken);

							var chunk = await ChunkConsumers.Of((RawChunk x) => x).ConsumeAsync(stream, cancellationToken);
							Debug.Assert(chunk != null);
							// The footer chunk is written before the loop breaks, so the copy
							// always ends with the end-of-file marker. Any other chunk has its
							// header written first and then its body, in stream order.
							if (chunk == EndOfFileChunk.Instance)
							{
								// フッタを書き込む。
								await buffered2StreamHub.WriterSource.WriteChunkAsync(chunk);
								break;
							}
							else
							{
								// ヘッダを書き込む。
								await buffered2StreamHub.WriterSource.WriteChunkAsync(chunk);

								// 構造の書き込み。
								await resourceResolver.UploadCardsAsync(stream, buffered2StreamHub, encryptedMemento, chunk);
							}
						}
					}

					// The destination file is looked up only after the EndOfFileChunk footer is
					// written, so the file being checked is complete.
					var dstStorageFile = await dstFolder.GetFileAsync(dstFileName);
					bool checkOnlineRequired = dstStorageFile.IsCheckOnlineRequired();
					// The flag passed to SaveAllAsync comes from the written destination file, so
					// it is read only after the chunk loop has finished writing it.
					ensureCompatible(await buffered2StreamHub.WriterSource.SaveAllAsync(dstNoteId, checkOnlineRequired));
				}
				catch (DownloadException ex)
				{
					var httpException = ex.InnerException as HttpException;
					if (httpException != null)
					{
						if (httpException.HttpErrorStatus == HttpStatus.Unauthorized) throw new DownloadCredentialException(httpException);
						if (httpException.HttpErrorStatus == HttpStatus.Forbidden) throw new NoteCollectionUploadPermittedException(httpException);
						if (httpException.HttpErrorStatus.IsFileNotFound()) throw new NoteFileNotFoundException(httpException);
						throw new HttpRequestAggregateException(httpException);
					}

					var apiException = ex.InnerException as ApiException;
					// A DownloadException that wraps neither an HttpException nor an ApiException
					// is treated as a credential failure.
					if (apiException == null) throw new DownloadCredentialException(ex);
					if (apiException is ForbiddenResponseException) throw new NoteCollectionUploadPermittedException((ForbiddenResponseException)apiException);
					if (apiException is LoginRequestCancellationException) throw new AccountUnavailableException((LoginRequestCancellationException)apiException);
					var remoteErrorMessage = apiException as ApiRemoteErrorMessageException;
					if (remoteErrorMessage == null) throw new ApiResponseAggregateException(apiException);
					// Of the remote API error codes, only "file_not_found" maps to a missing note
					// file. Every other remote error is wrapped unchanged.
					if (remoteErrorMessage.ErrorCode == "file_not_found") throw new NoteFileNotFoundException(remoteErrorMessage); // GET /api/v3/notes/show
					throw new ApiResponseAggregateException(apiException);
				}
			}
		}

		/// <exception cref="DatabaseAggregateException"/>
		/// <exception cref="CourseNotFoundException"/>
		/// <exception cref="DownloadCredentialException"/>
		/// <exception cref="OperationCanceledException"/>
		/// <exception cref="HttpRequestAggregateException"/>
		/// <exception cref="ApiResponseAggregateException"/>
		/// <exception cref="ApiInvalidResponseException"/>
		/// <exception cref="ApiDecodeException"/>
		/// <exception cref="UnexpectedFileFormatException"/>
		/// <exception cref="NoteCollectionUploadPermittedException"/>
		public async Task<LocalCourseNoteView> CopyIncompatibleNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// An empty note id cannot name a source note, so it is refused up front.
			if (noteId.IsEmpty()) throw new ArgumentException();

			// オンラインは，NewIncompatibleNoteUploadRequest の削除関係で，
			// 簡単に「実行途中の状況から，実行する前の状況」への操作が困難なので、
			// 非互換ノートを，最新version部品になるまでリロード(アンドゥ作業)するのは，
			// オンランの場合には「コピー先コースの指定」を含むので，ローカル上では行わない方針とする．
			//
			// UIからも ダウンロードのプロパティーパネル上から
			// 「ローカル上での最新版への更新」の操作は行えない仕様にする．

			// 非互換ノートのダウンロード状態を調べるのは，単なるキャッシュなのでトランザクションは不要。
			if (!await this.IsThereNoteContentUploadRequestAsync(noteId, cancellationToken))
			{
				throw new NoteConflictStateException();
			}

			int revision;
			var selfNoteFileDownloadHandler = new DefaultNoteFileDownloadHandler();
			selfNoteFileDownloadHandler.CancellationToken = cancellationToken;
			using (var client = this.CreateLocalStoreClient())
			using (selfNoteFileDownloadHandler.ForwardTo(downloadProgress))
			using (CancellationTokenSources.LinkAndAssign(ref client.NoteFileDownloadHandler, selfNoteFileDownloadHandler))
			using (var connection = await this.CreateUserDatabaseConnectionAsync(cancellationToken))
			{
				var remoteNote = await client.ListNoteHeaderAsync(noteId);
				await (await noteId.FindSelfNoteAsync(connection, remoteNote.DownloadCredential, cancellationToken)).CopyNoteToAsync(remoteNote.ConflictState, cancellationToken);

				// The revision is read while the client is still open, because it is compared
				// later against the cached partial data of the source file.
				revision = remoteNote.AsyncActualHead();
			}

			// ひとまず非互換ノートをダウンロードしてコピーし、
			// コースページで２度切りの「Note 作成」操作を利用可能にしておく、雑な実装。
			var dstNoteId = new NoteId(
				(await this.CreateNoteAsync(courseId: noteId.SelectCourseIdOrDefault(), title: ResourceLoaders.AppResources.GetString("Text.ImportedNoteNew"), cancellationToken: cancellationToken))
				.ToGuidOrDefault());

			var srcStorageFile = await this.GetUserNoteDataFolder(CancellationToken.None).GetFileAsync(noteId + LocalFileExtensions.Note);
			var destination = new StorageFileNoteFileSource(srcStorageFile, downloadIfNeeded: true);
			(await noteId.EnsureBinderAsync(destination, CancellationToken.None, null)).ThrowIfFaulted(); // 非互換ノートなので，リビジョン不整合は起こりえない．
			// The cached partial fragments are cleared only when their valid revision matches the
			// head revision read from the server above. Fragments from another revision are left
			// in place.
			if (srcStorageFile.GetResolver().ResourceLoader.FilePartialData.ValidRevision == revision) srcStorageFile.GetResolver().ResourceLoader.FilePartialData.ClearFragments();
			var sourceReference = new ReadableStorageFileNoteFileSource(srcStorageFile);
			// The copy and the steps after it pass CancellationToken.None. Once the new note
			// exists, these steps run to the end regardless of the caller's cancellation.
			await this.ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(await sourceReference.GetRepositoryReferenceAsync(CancellationToken.None), dstNoteId, CancellationToken.None);

			// 部品更新。
			await dstNoteId.DownloadNoteByJrAsync(this.Services, this.DBConnectionSource, CancellationToken.None);

			// Compatibility is reset only after the copied file and its parts are in place, so the
			// new note is never flagged compatible while it is incomplete.
			await this.ResetNoteCompatibilityAsync(dstNoteId, cancellationToken);

			// 他の target.GetDownloadNoteByJrTask() と独立させて実行するのでインスタンスはここ限定。
			{
				var remoteMessageSource = new RemoteMessageSource(this.ConnectionContext);
				var courseDownloadDelegate = new UserContextCourseDownloadDelegate(this, remoteMessageSource, this.DBConnectionSource);
				await this.Services.Retrieve<IUserContextTasker>().RegisterAsync(null, remoteMessageSource, x => new EnsureNoteTask(courseDownloadDelegate, dstNoteId, x.JrRoomName));
			}

			// The returned view is the first listed note flagged as a new incompatible-note copy.
			// It is null when no note carries that flag.
			var dstLocalNoteView = (await this.ListNoteAsync(cancellationToken)).FirstOrDefault(x => x.IsNewIncompatibleNoteForCopy);

			// コマンドハブとして使われているので、監物を開き直して
			// コマンドによる resolveRemote 成功時の形式で ResolveEventArgs を省略して発行。
			Services.Retrieve<IPartsManageService>().PartsChangedProcess(gatherConflictParts: conflictParts => conflictParts.Count);

			return dstLocalNoteView;
		}
	}
}
