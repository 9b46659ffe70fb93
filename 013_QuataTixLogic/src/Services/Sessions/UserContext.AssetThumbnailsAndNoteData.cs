/*
 * Returns thumbnail images for assets and keeps the local note cache and the asset bookkeeping in
 * line with card clips and the server. A thumbnail lookup first checks one of two per-size file
 * caches (largeLocalAssetThumbnailCache or localAssetThumbnailCache). On a miss, it resolves the
 * asset file, renders a temporary image chosen by file extension (stroke, video, PDF, otherwise
 * picture) and copies that image into the cache. Note operations go through noteCacheLocalDb for
 * cached rows and through the userContext member for note files and server calls. Saving a note
 * raises asset reference counts for every asset the clip uses before the note is written, and
 * SynchronizeAssetInClipAsync then lowers the counts of cached assets the clip no longer uses.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Sessions
{
	/// <summary>
	/// <para>ユーザーコンテキスト クラスの動作を記述します。</para>
	/// <para>このクラスは、ファイルおよびデータの読み書き操作、並びにサーバーとの通信を提供します。これには、サーバーとのデータの同期・更新も含まれます。</para>
	/// <para>このクラスでは、DisposeAsync で破棄できます。</para>
	/// </summary>
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// 指定されたアセットのサムネイルのファイルの取得を試みます。
		/// </summary>
		/// <returns>指定されたアセットのサムネイルのファイルを返します。</returns>
		private async Task<StorageFile> TryGetLocalAssetThumbnailFileCacheAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			// サイズに応じて、どのキャッシュにアクセスするかを決定する。
			var localFileCache = size == ThumbnailSize.Large ? this.largeLocalAssetThumbnailCache : this.localAssetThumbnailCache;

			// ストレージオブジェクトを探す。
			var cacheFile = await localFileCache.TryGetFileAsync(asset.RemoteId, frameIndex);

			// ストレージオブジェクトを返却する。
			return cacheFile;
		}

		/// <summary>
		/// 指定されたアセットのサムネイル ファイルを取得します。
		/// </summary>
		/// <returns>指定されたアセットのサムネイル ファイルを返します。</returns>
		private async Task<StorageFile> ResolveAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// サムネイル画像のストレージオブジェクトを探す。
			var assetThumbnailFile = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);

			// サムネイル画像のストレージオブジェクトが存在しない場合
			if(assetThumbnailFile == null)
			{
				// サムネイル画像に対するアセット ファイルを解決する。
				var assetFile = await this.ResolveAssetFileAsync(asset.RemoteId, asset.MIMEType, cancellationToken, downloadProgress);

				// サムネイル画像を新規作成する。
				var temporaryFile = await this.CreateAssetThumbnailFileAsync(assetFile, size, frameIndex, cancellationToken);

				// サムネイル画像をキャッシュに格納する。
				await this.StoreAssetThumbnailFileAsync(temporaryFile.StorageFile, asset, size, frameIndex, cancellationToken);
				// On a miss, the thumbnail is built from the resolved asset file and copied into
				// the cache, but the caller gets the temporary file created by
				// CreateAssetThumbnailFileAsync rather than the cached copy.
				return temporaryFile.StorageFile;
			}

			// A cache hit returns right away, so this path neither resolves the asset file nor
			// renders anything.
			return assetThumbnailFile;
		}

		/// <summary>
		/// 指定されたストレージオブジェクトをサムネイル画像のキャッシュに格納します。
		/// </summary>
		/// <returns>非同期操作。</returns>
		private async Task StoreAssetThumbnailFileAsync(
			StorageFile thumbnailFile,
			Asset asset,
			ThumbnailSize size,
			uint frameIndex,
			CancellationToken cancellationToken
            )
		{
			// サイズに応じて、どのキャッシュを参照するかを決定する。
			var localFileCache = size == ThumbnailSize.Large ? this.largeLocalAssetThumbnailCache : this.localAssetThumbnailCache;

			// サムネイル画像をローカルキャッシュに格納する。
			await localFileCache.CopyFileAsync(thumbnailFile, asset.RemoteId, frameIndex);
		}

		/// <summary>
		/// 指定された写真ファイルに対するサムネイル画像を作成します。
		/// </summary>
		/// <param name="pictureFile">写真ファイル。</param>
		/// <returns>指定された写真ファイルに対するサムネイル画像の一時ファイルを返す非同期操作。</returns>
		private async Task<TemporaryFile> CreatePictureAssetThumbnailFileAsync(
			StorageFile pictureFile,
			ThumbnailSize size,
			CancellationToken cancellationToken
			)
		{
			// サムネイル画像のファイルを作成する。
			var thumbnailImageSize = this.GetAssetThumbnailSize(size);
			// GetAssetThumbnailSize turns the ThumbnailSize value into the image size, and all
			// four creators share that mapping, so the rendered size always matches the cache that
			// the result is stored in.
			var pictureFileThumbnail = await BitmapHelper.CreateThumbnailAsync(pictureFile, thumbnailImageSize, cancellationToken);
			// The using block disposes the thumbnail stream wrapper once the copy finishes, while
			// the temporary file it was copied into outlives the block and is returned.
			using (var pictureFileThumbnailStreamWrapper = await pictureFileThumbnail.GetDisposableStreamAsync())
			{
				// Every asset kind gets a temporary file with the same
				// ImagingHelper.ThumbnailFileExtension, whatever the source format was.
				var temporaryFile = this.CreateTemporaryFile(ImagingHelper.ThumbnailFileExtension);
				// The copy runs inside the using block so that the source stream is still open
				// while its bytes are written to the temporary file.
				await LocalStorageHelper.CopyAndTrimWithProgressAsync(pictureFileThumbnailStreamWrapper.Source, temporaryFile.StorageFile, cancellationToken);

				return temporaryFile;
			}
		}

		/// <summary>
		/// 指定されたPDFファイルに対するサムネイル画像を作成します。
		/// </summary>
		/// <param name="pdfFile">PDFファイル。</param>
		/// <returns>指定されたPDFファイルに対するサムネイル画像の一時ファイルを返す非同期操作。</returns>
		private async Task<TemporaryFile> CreatePdfAssetThumbnailFileAsync(StorageFile pdfFile, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			// サムネイル画像のファイルを作成する。
			var thumbnailImageSize = this.GetAssetThumbnailSize(size);
			// frameIndex is zero-based, but the PDF renderer takes a one-based page number, so
			// frame 0 renders page 1 and frame 2 renders page 3.
			var pdfFileThumbnail = await BitmapHelper.CreatePdfThumbnailAsync(pdfFile, (int)frameIndex + 1, thumbnailImageSize, cancellationToken);
			// The stream is disposed after the copy below, as in the picture path, and the
			// temporary file is what survives.
			using (var pdfFileThumbnailStreamWrapper = await pdfFileThumbnail.GetDisposableStreamAsync())
			{
				// The PDF page thumbnail uses the same extension as the other kinds, so the cache
				// does not record which source format produced it.
				var temporaryFile = this.CreateTemporaryFile(ImagingHelper.ThumbnailFileExtension);
				await LocalStorageHelper.CopyAndTrimWithProgressAsync(pdfFileThumbnailStreamWrapper.Source, temporaryFile.StorageFile, cancellationToken);

				return temporaryFile;
			}
		}

		/// <summary>
		/// 指定されたビデオファイルに対するサムネイル画像を作成します。
		/// </summary>
		/// <param name="videoFile">ビデオファイル。</param>
		/// <returns>指定されたビデオファイルに対するサムネイル画像の一時ファイルを返す非同期操作。</returns>
		private async Task<TemporaryFile> CreateVideoAssetThumbnailFileAsync(
			StorageFile videoFile,
			ThumbnailSize size,
			CancellationToken cancellationToken
			)
		{
			// サムネイル画像のファイルを作成する。
			var thumbnailImageSize = this.GetAssetThumbnailSize(size);
			// Video thumbnails take a different route from pictures and PDFs: the rendered image
			// is first encoded to PNG bytes, and those bytes are written out instead of copying a
			// stream.
			var videoFileThumbnail = await BitmapHelper.CreateVideoAsync(videoFile, thumbnailImageSize, cancellationToken);
			// The PNG buffer is produced before the stream wrapper below is opened, and the buffer
			// alone supplies the file contents.
			var pngBuffer = await DrawingHelper.EncodeToPngAsync(videoFileThumbnail, cancellationToken);
			using (var temporaryFileStreamWrapper = await videoFileThumbnail.GetDisposableStreamAsync())
			{
				var temporaryFile = this.CreateTemporaryFile(ImagingHelper.ThumbnailFileExtension);
				// The file is filled from pngBuffer, so its contents are the PNG encoding of the
				// rendered frame.
				await LocalStorageHelper.WriteWithProgressAsync(temporaryFile.StorageFile, pngBuffer, cancellationToken);

				return temporaryFile;
			}
		}

		/// <summary>
		/// 指定されたストローク ファイルに対するサムネイル画像を作成します。
		/// </summary>
		/// <param name="strokeFile">ストローク ファイル。</param>
		/// <returns>指定されたストローク ファイルに対するサムネイル画像の一時ファイルを返す非同期操作。</returns>
		private async Task<TemporaryFile> CreateStrokeAssetThumbnailFileAsync(
			StorageFile strokeFile,
			ThumbnailSize size,
			CancellationToken cancellationToken
			)
		{
			// サムネイル画像のファイルを作成する。
			var thumbnailImageSize = this.GetAssetThumbnailSize(size);
			// Stroke files follow the same encode-then-write route as video: render at the mapped
			// size, encode to PNG, then write the bytes.
			var strokeFileThumbnail = await BitmapHelper.CreateStrokeThumbnailAsync(strokeFile, thumbnailImageSize, cancellationToken);
			var pngBuffer = await DrawingHelper.EncodeToPngAsync(strokeFileThumbnail, cancellationToken);
			using (var temporaryFileStreamWrapper = await strokeFileThumbnail.GetDisposableStreamAsync())
			{
				var temporaryFile = this.CreateTemporaryFile(ImagingHelper.ThumbnailFileExtension);
				// The temporary file receives the PNG buffer encoded above, not the stream opened
				// by the using statement.
				await LocalStorageHelper.WriteWithProgressAsync(temporaryFile.StorageFile, pngBuffer, cancellationToken);

				return temporaryFile;
			}
		}

		/// <summary>
		/// 指定されたアセットのサムネイル画像を作成します。
		/// </summary>
		/// <param name="assetFile">アセット ファイル。</param>
		/// <returns>指定されたアセットに対するサムネイル画像の一時ファイルを返す非同期操作。</returns>
		private async Task<TemporaryFile> CreateAssetThumbnailFileAsync(
			StorageFile assetFile,
			ThumbnailSize size,
			uint frameIndex,
			CancellationToken cancellationToken
			)
		{
			// アセットのサムネイル画像を作成する。
			TemporaryFile temporaryFile = null;

			// The asset kind is chosen only from the file name's extension, and each comparison
			// below ignores letter case, so an upper-case extension picks the same branch as a
			// lower-case one.
			var fileExtenstion = Path.GetExtension(assetFile.Name);

			// ストローク
			if(fileExtenstion.Equals(FileExtensions.StrokeFile, StringComparison.OrdinalIgnoreCase))
			{
				// Strokes are tested first, and the checks are mutually exclusive, so exactly one
				// creator runs for each asset file.
				temporaryFile = await this.CreateStrokeAssetThumbnailFileAsync(assetFile, size, cancellationToken);
			}
			// ビデオ
			else if(fileExtenstion.Equals(FileExtensions.AssetVideoFile, StringComparison.OrdinalIgnoreCase))
			{
				// Video assets ignore frameIndex, so every frame index yields the same rendered
				// image, even though the cache stores each index separately.
				temporaryFile = await this.CreateVideoAssetThumbnailFileAsync(assetFile, size, cancellationToken);
			}
			// PDF
			else if(fileExtenstion.Equals(FileExtensions.AssetPdfFile, StringComparison.OrdinalIgnoreCase))
			{
				// PDF is the only kind that uses frameIndex; any extension not matched above,
				// including an empty one, falls through to the picture creator.
				temporaryFile = await this.CreatePdfAssetThumbnailFileAsync(assetFile, size, frameIndex, cancellationToken);
			}
			else
			{
				//other
				temporaryFile = await this.CreatePictureAssetThumbnailFileAsync(assetFile, size, cancellationToken);
			}

			// Every branch assigns temporaryFile, so the value returned is whatever the chosen
			// creator produced.
			return temporaryFile;
		}

		// 指定されたアセットのサムネイル ファイルを取得します。
		public async Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// サムネイル画像に対するアセット ファイルを解決する。
			var assetFile = await this.ResolveAssetFileAsync(asset.RemoteId, asset.MIMEType, cancellationToken, downloadProgress);

			// サムネイル画像を解決する。
			var thumbnailFile = await this.ResolveAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, downloadProgress);

			// Depending on the cache state, the result is either the cached thumbnail file or the
			// freshly created temporary file from ResolveAssetThumbnailFileAsync.
			return thumbnailFile;
		}

		/// <summary>
		/// 指定されたアセットをクリップに同期させます。
		/// </summary>
		/// <param name="connection">DBへのコネクション。</param>
		/// <param name="cards">関連付けを持たせるカードコレクション。</param>
		/// <returns>非同期処理。</returns>
		private async Task SynchronizeAssetInClipAsync(SQLiteConnection connection, IEnumerable<ICard> cards, CancellationToken cancellationToken)
		{
			// 既に登録されているアセットを取得する。
			var assetEntities = await connection.Table<AssetEntity>().ToListAsync(cancellationToken);

			// クリップ内のアセットを追加した場合には登録を行う。
			foreach(var card in cards)
			{
				// Each card can hold several asset entries, and each entry wraps an Asset whose
				// RemoteId is the key matched against the local AssetEntity rows.
				foreach(var asset in card.Assets)
				{
					// 既に存在する場合には次へ。
					if(assetEntities.Any(entry => entry.RemoteId == asset.Asset.RemoteId))
					{
						// An asset already registered, or already inserted earlier in this loop,
						// is skipped, so each RemoteId gets at most one new row per call.
						continue;
					}

					// アセットを新規作成し、紐付けを行う。
					var toCreate = new AssetEntity() { RemoteId = asset.Asset.RemoteId };
					// The new row carries only the RemoteId, and it is inserted before the
					// in-memory list is updated, so a failed insert leaves the list unchanged.
					await connection.InsertAsync(toCreate, typeof(AssetEntity), cancellationToken);

					// Adding the row to the local list stops a second insert when two cards share
					// an asset: if cards X and Y both use asset A, X inserts it and Y skips it.
					assetEntities.Add(toCreate);
				}
			}

			// クリップ内で使われていないローカルのアセットを探し、削除する。
			var existAssets = cards.SelectMany(entry => entry.Assets).Select(entry => entry.Asset.RemoteId).Distinct().ToList();
			// This query is lazy and runs over every entity, including ones just inserted; those
			// are in use, so they never match. For example, rows {A, B, C} with the clip using {A,
			// C} leaves only B.
			var unusedAssetEntities = assetEntities.Where(entry => !existAssets.Any(exist => entry.RemoteId == exist));
			// Unused entities are not deleted here; each one only has its reference count lowered
			// once per call, and removing the asset itself is left to
			// SubtractAssetReferenceCountAsync.
			foreach(var unusedAssetEntity in unusedAssetEntities)
			{
				// ローカル上のアセット参照数を減算し、予め定められた数を下回った場合には実体の削除も行われる。
				await this.SubtractAssetReferenceCountAsync(connection, unusedAssetEntity.RemoteId, cancellationToken);
			}
		}

		/// <summary>
		/// 指定されたアセットをクリップに同期させます。
		/// </summary>
		/// <param name="cardClip">関連付けを持たせるカードコレクション。</param>
		/// <returns>非同期処理。</returns>
		private async Task SynchronizeAssetInClipAsync(CardClip cardClip, CancellationToken cancellationToken)
		{
			// This overload opens its own connection on the local database file and disposes it
			// when the sync finishes, so callers need no open connection.
			var localDbFile = await this.GetLocalDbFileAsync();
			using(var connection = new SQLiteConnection(localDbFile.Path))
			{
				// The CardClip is passed as the card sequence that the connection-based overload
				// enumerates.
				await this.SynchronizeAssetInClipAsync(connection, cardClip, cancellationToken);
			}
		}

		/// <summary>
		/// 指定されたカード クリップで使用されているアセットの ID を取得します (重複した ID は含まれません)。
		/// </summary>
		/// <param name="clip">使用中のアセットの ID を取得する対象となるカード クリップ。</param>
		/// <returns>指定されたカード クリップで使用されているアセットの一覧を返します。</returns>
		private IEnumerable<Guid> PickAssetReference(CardClip clip)
		{
			// Duplicates are removed and the list is built once, so a clip whose cards use A, A
			// and B yields A and B, and later enumeration does not re-query the clip.
			return clip.SelectMany(entry => entry.Assets).Select(entry => entry.Asset.RemoteId).Distinct().ToList();
		}

		/// <summary>
		/// ローカルのノードヘッダーキャッシュを指定されたノードヘッダーコレクションに基づいて更新します。
		/// </summary>
		/// <param name="connection">ローカルデータベースのコネクション。</param>
		/// <returns>更新処理の成功時に true を返す非同期操作。</returns>
		private async Task<bool> SynchronizeNoteHeadersCacheAsync(SQLiteConnection connection, Guid localCourseId, List<RemoteNoteHeader> remoteNoteHeaders)
		{
			// ローカルキャッシュのトランザクションを開始する。
			this.noteCacheLocalDb.BeginTransaction();

			// ローカルノートを探す。
			var localNoteEntities = await connection.Table<LocalNote>().Where(entry => entry.LocalCourseId == localCourseId).ToListAsync();

			// 削除されたノートを探し、削除する。
			var deleteNoteEntities = localNoteEntities.Where(entry => !remoteNoteHeaders.Any(exist => entry.RemoteId == exist.NoteId)).ToList();
			// deleteNoteEntities was turned into a list above, so removing items from
			// localNoteEntities inside this loop does not change the sequence being enumerated.
			foreach(var deleteNoteEntity in deleteNoteEntities)
			{
				// Notes are deleted by their local Id, on the same connection that read them.
				await this.noteCacheLocalDb.DeleteNoteAsync(connection, deleteNoteEntity.Id);
				// Removing the deleted row keeps localNoteEntities equal to the rows that remain
				// in the table for this course.
				localNoteEntities.Remove(deleteNoteEntity);
			}

			// 追加・更新されたノートを探し、作成・更新を行う。
			foreach(var remoteNoteHeader in remoteNoteHeaders)
			{
				// ローカルディスクにノートが存在する場合には更新する。
				var existLocalNoteEntity = localNoteEntities.SingleOrDefault(entry => entry.RemoteId == remoteNoteHeader.NoteId);
				// SingleOrDefault throws if two local rows share this remote id, so at most one
				// cached row per remote note is a precondition of this loop.
				if(existLocalNoteEntity != null)
				{
					// The entity is changed in memory and then written back to the database.
					existLocalNoteEntity.SequentialId = remoteNoteHeader.SequentialId;
					existLocalNoteEntity.Title = remoteNoteHeader.Title;
					existLocalNoteEntity.RevisionDateTime = remoteNoteHeader.ModifiedDateTime;
					// Only SequentialId, Title and RevisionDateTime are refreshed, and
					// IsInitialized and the other local fields keep their values.
					connection.Update(existLocalNoteEntity);
					// Matched headers skip the insert. Unmatched ones become new rows with
					// IsInitialized false, which IsNewerNoteAvailableAsync treats as having
					// nothing newer.
					continue;
				}

				// ローカルディスクにノートが存在しない場合には新規作成する。
				await connection.InsertAsync(new LocalNote()
				{
					RemoteId = remoteNoteHeader.NoteId,
					SequentialId = remoteNoteHeader.SequentialId,
					LocalCourseId = localCourseId,
					Title = remoteNoteHeader.Title,
					RevisionDateTime = remoteNoteHeader.ModifiedDateTime,
					IsInitialized = false,
				});
			}

			// ローカルデータベースのトランザクションを終了する。
			this.noteCacheLocalDb.CommitTransaction();
			// This method has no false path: reaching this line means every delete, update and
			// insert was issued, and an exception thrown earlier skips the commit.
			return true;
		}

		/// <summary>
		/// リモートからノートヘッダーコレクションを取得を試みます。
		/// </summary>
		/// <param name="connection">ローカルデータベースのコネクション。</param>
		/// <returns>ノートヘッダーコレクションを返す非同期操作。</returns>
		private async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(SQLiteConnection connection, Guid localCourseId, CancellationToken cancellationToken)
		{
			// The local course row supplies the RemoteId that the server API expects, because
			// callers pass only the local course id.
			var localCourseEntity = await connection.FindAsync<LocalCourse>(entry => entry.Id == localCourseId);
			if(localCourseEntity == null)
			{
				// An unknown local course yields null, which TryUpdateCourseNotesAsync turns into
				// false without touching the cache.
				return null;
			}

			var remoteNoteHeaders = await this.ListNoteHeadersApiAsync(localCourseEntity.RemoteId, cancellationToken);
			// Both a null tuple and a non-null Item2 yield null; only otherwise is Item1 copied
			// into a new list.
			return remoteNoteHeaders != null && remoteNoteHeaders.Item2 == null ? remoteNoteHeaders.Item1.ToList() : null;
		}
		/// <summary>
		/// コースに紐づくノートの一覧の更新を試みます。
		/// </summary>
		/// <param name="courseId">コースのID。</param>
		/// <returns>更新成功時にtrueを返す非同期操作。</returns>
		private async Task<bool> TryUpdateCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
		{
			var localDbFile = await this.GetLocalDbFileAsync();
			using(var connection = new SQLiteConnection(localDbFile.Path))
			{
				// The result is copied again into a list, so the filtering below changes only this
				// local copy.
				var courseNotes = (await this.TryListNoteHeadersAsync(connection, courseId, cancellationToken))?.ToList();
				if(courseNotes == null)
				{
					// When the course is unknown or the header request fails, the method returns
					// false and the cached notes stay as they were.
					return false;
				}
				// Headers flagged IsFaulty are dropped before syncing, so they count as missing
				// from the server, and a cached note that matches only a faulty header is deleted
				// by the sync.
				courseNotes.RemoveAll(entry => entry.IsFaulty);

				// The caller gets the sync result, which is true whenever the sync completes.
				return await this.SynchronizeNoteHeadersCacheAsync(connection, courseId, courseNotes);
			}
		}

		/// <summary>
		/// 指定されたコースに紐づくノートの一覧を取得を試みます。
		/// </summary>
		/// <param name="courseId">コースのID。</param>
		/// <returns>処理の結果を返す非同期操作。</returns>
		public async Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
		{
			// This reads only the local cache and makes no server request;
			// TryUpdateAndListCourseNotesAsync is the variant that refreshes first.
			return await this.noteCacheLocalDb.ListCourseNotesAsync(courseId);
		}

		/// <summary>
		/// 指定されたコースに紐づくノートの一覧を更新した上で取得を試みます。
		/// </summary>
		/// <param name="courseId">コースのID。</param>
		/// <returns>処理結果の列挙値を返す非同期操作。</returns>
		public async Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
		{
			// ノート情報を更新する。
			var result = await this.TryUpdateCourseNotesAsync(courseId, cancellationToken);

			// ノートを取得して返却する。
			var notes = await this.noteCacheLocalDb.ListCourseNotesAsync(courseId);
			// The cached list is returned whether or not the refresh succeeded, so when the server
			// cannot be reached the caller still gets the notes cached earlier.
			return notes;
		}

		/// <summary>
		/// 指定された ID に対応するノートのディテール情報を取得します。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>指定された ID に対応するノートのディテール情報を返す非同期操作。</returns>
		public async Task<LocalCourseNoteView> GetCourseNoteViewAsync(Guid noteId, CancellationToken cancellationToken)
		{
			// ノートを取得し、返却する。
			var noteView = await this.noteCacheLocalDb.GetCourseNoteViewAsync(noteId);
			// The view comes only from the local note cache.
			return noteView;
		}

		/// <summary>
		/// 指定された ID に対応するノートのディテール情報を取得します。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>指定された ID に対応するノートのディテール情報を返す非同期操作。</returns>
		public async Task<LocalNoteView> GetNoteViewAsync(Guid noteId, CancellationToken cancellationToken)
		{
			// ノートを取得し、返却する。
			var noteView = await this.noteCacheLocalDb.GetNoteViewAsync(noteId);
			// Like the course variant, this reads the local cache and does not contact the server.
			return noteView;
		}

		/// <summary>
		/// 最後に選択されたことのあるノートを取得を試みます。
		/// </summary>
		/// <returns>最後に選択されたことのあるノートを返す非同期操作。</returns>
		public async Task<LocalNote> FindLastAccessedNoteAsync(CancellationToken cancellationToken)
		{
			// 最後に選択されたノートを検索する。
			var note = this.noteCacheLocalDb.FindLastAccessedNote();

			// ノートを返却する。
			return note;
		}

		/// <summary>
		/// ノートの名前を変更します。
		/// </summary>
		public async Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken)
		{
			// ローカルリソースを取得する。
			var note = await this.noteCacheLocalDb.RenameNoteAsync(noteId, newName);

			// 同期処理のあるノートとしてマークする。
			if(this.authenticationSetting?.UserId != null)
			{
				// The note is marked sync-aware only when a signed-in user id is known; when
				// authenticationSetting or its UserId is null, the rename still goes ahead and is
				// returned.
				await this.noteCacheLocalDb.MarkAsSyncAwareAsync(note.Id, this.authenticationSetting.UserId);
			}

			return note;
		}

		/// <summary>
		/// 指定されたIDを持つノートを削除します。
		/// </summary>
		/// <param name="noteId">ノートのID。</param>
		/// <returns>非同期操作。</returns>
		public async Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken)
		{
			// ローカルのデータベースからノートを削除する。
			await this.noteCacheLocalDb.RemoveNoteAsync(noteId);
		}

		/// <summary>
		/// 指定された ID に基づくノートのデータベースファイルを作成します。
		/// </summary>
		/// <param name="connection">ローカルデータベースの接続オブジェクト。</param>
		/// <param name="noteId">ノートの ID。</param>
		/// <param name="cardClip">ノートのクリップ データ。</param>
		/// <returns>ノートのデータベースファイルを返す非同期操作。</returns>
		private async Task<StorageFile> SaveNoteFileAsync(SQLiteConnection connection, Guid noteId, CardClip cardClip, CancellationToken cancellationToken)
		{
			// ノートのファイルを保存して返却する。
			var noteFile = await this.userContext.SaveNoteFileAsync(connection, noteId, cardClip);

			// The work is delegated to the userContext member, using the connection the caller
			// supplied.
			return noteFile;
		}

		/// <summary>
		/// 指定されたノート ID に紐づくサーバー上のノートのデータの更新リクエストを送信します。
		/// </summary>
		/// <param name="noteId">ノート ID。</param>
		/// <param name="cardClip">最新のクリップのデータ。</param>
		/// <returns>非同期操作。</returns>
		private async Task UpdateNoteFileAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			// ローカルデータベースディスク上のノートを更新する。
			await this.noteCacheLocalDb.UpdateNoteAsync(noteId, cardClip.Title);

			// 同期を待機しない場合には更新の要求を送信する。
			if(!immediateUpload)
			{
				// With immediateUpload false, only the cached title is updated and an upload is
				// queued. The immediate path below needs the cached note for its RemoteId and
				// LocalCourseId, then the course for its RemoteId, before the server PUT.
				await this.RequestUploadingWithCacheAsync(noteId, cancellationToken);
				// Returning here skips the local file cache, the server upload and
				// MarkAsUpdatedAsync.
				return;
            }

			// ローカルキャッシュ上のノートを取得する。
			var localNote = await this.noteCacheLocalDb.GetNoteAsync(noteId);

			// ローカルディスク上のノートのファイルを更新する。
			var toWriteNoteFile = await this.userContext.CacheNoteFileAsync(localNote.RemoteId, cardClip);

			// ローカルキャッシュ上のコースを取得する。
			var localCourse = await this.noteCacheLocalDb.GetCourseAsync(localNote.LocalCourseId);

			// サーバー上のノートをデータを更新する。
			var remoteNoteFile = await this.userContext.PutCourseNoteContentAsync(toWriteNoteFile, localCourse.RemoteId, localNote.RemoteId);

			// ローカルキャッシュ上のノートを最新の状態にする。
			await this.noteCacheLocalDb.MarkAsUpdatedAsync(localNote.Id, remoteNoteFile, cardClip.Title);
		}

		/// <summary>
		/// 指定されたノートを保存を試みます。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <param name="cardClip">クリップ データ。</param>
		/// <returns>非同期操作。</returns>
		public async Task SaveNoteDataAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
		{
			// 既存のアセットに関連する処理を行う。
			var useAssetIds = this.PickAssetReference(cardClip);
			// Reference counts for every asset in the clip are raised first, with a null
			// connection argument, and SynchronizeAssetInClipAsync at the end lowers the counts of
			// cached assets the clip no longer uses.
			await this.AppendAssetReferenceCountAsync(null, useAssetIds, cancellationToken);

			// 既存のクリップを更新する。
			await this.UpdateNoteFileAsync(noteId, cardClip, immediateUpload, cancellationToken);

			// マークする。
			var localNote = await this.noteCacheLocalDb.GetNoteAsync(noteId);
			// The cached note is re-read after UpdateNoteFileAsync, so the comparison sees any
			// revision time that the immediate upload path just recorded.
			if(localNote.RevisionDateTime != cardClip.RevisionDateTime)
			{
				// This overload receives the clip's RevisionDateTime, unlike the rename path,
				// which passes the user id.
				await this.noteCacheLocalDb.MarkAsSyncAwareAsync(localNote.Id, cardClip.RevisionDateTime);
			}

			// クリップとの紐付けを更新する。
			await this.SynchronizeAssetInClipAsync(cardClip, cancellationToken);
		}

		/// <summary>
		/// 指定されたノート データのサーバーへの更新動作を要求します。
		/// </summary>
		/// <param name="localNoteId">ローカルデータベースでのノートの ID。</param>
		/// <returns>非同期操作。</returns>
		public async Task TriggerUploadNoteAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			// マークを付けて、更新動作を要求する。
			await this.noteCacheLocalDb.MarkAsToBeUploadedAsync(localNoteId);
			// The note is marked to be uploaded before the upload request is made, and the mark is
			// awaited first.
			await this.RequestUploadingAsync(localNoteId, cancellationToken);
		}

		/// <summary>
		/// 指定されたノート データの更新動作を最後に要求した時刻に基づいて、次のアップロード動作の要求を予約します。
		/// </summary>
		/// <param name="localNoteId">ローカルデータベースでのノートの ID。</param>
		/// <returns>非同期操作。</returns>
		public async Task DelayNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken)
		{
			// 最後に更新動作を要求した時刻に基づいて、次に要求を伝達する予定時刻を算出する。
			var inheritedTicks = (long)(this.GetDefaultScheduledUploadWaitTime().Ticks * UserContext.LengthOfScheduleReservationBackOff);
			// The delay is the default wait multiplied by the back-off factor and cut down to
			// whole ticks; for example, a 10-second wait (100,000,000 ticks) with a factor of 1.5
			// gives 150,000,000 ticks, which is 15 seconds.
			await this.RequestUploadingInheritingAsync(localNoteId, inheritedTicks);
		}

		/// <summary>
		/// 指定されたノートのサーバー上のノートとの競合状況を取得します。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>ノートのサーバー上のノートとの競合状況を返す非同期操作。</returns>
		public async Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken)
		{
			// ローカルキャッシュからノートを検索する。
			var note = await this.noteCacheLocalDb.GetNoteAsync(noteId);
			if(note == null)
			{
				// An id with no cached note reports None instead of throwing.
				return NoteConflictState.None;
			}

			// The state comes from the cached row, with no server request.
			return note.ConflictState;
		}

		/// <summary>
		/// 指定されたダウンロードしたノートのファイルからノートのヘッドバージョンとカードクリップを展開します。
		/// </summary>
		/// <param name="downloadedFile">ダウンロードしたノートのファイル。</param>
		/// <param name="headVersion">リモート上のノートのヘッドバージョン。</param>
		/// <param name="checkCompatibility">デシリアライズ前に互換性を確認するかどうか。</param>
		/// <returns>ノートのヘッドバージョンとカードクリップを展開した結果を返す非同期操作。</returns>
		private async Task<Tuple<long, CardClip>> DeserializeDownloadedNoteAsync(IStorageFile downloadedFile, long headVersion, bool checkCompatibility, CancellationToken cancellationToken)
		{
			// ダウンロードしたノートのファイルからノートのデータを取得する。
			var cardClip = await UserContext.DeserializeNoteFileAsync(downloadedFile, headVersion, checkCompatibility);

			// The name cardClip stands for the whole tuple: the head version comes first and the
			// deserialized clip second.
			return cardClip;
		}

		/// <summary>
		/// ローカル上のノート データよりも新しいノート データがサーバー上に存在するかどうかの確認を行います。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>新しいノート データがサーバー上に存在するかどうかの結果を返す非同期操作。</returns>
		public async Task<bool> IsNewerNoteAvailableAsync(Guid noteId, CancellationToken cancellationToken)
		{
			// 対象のノートのキャッシュを取得する。
			var localNote = await this.noteCacheLocalDb.GetNoteAsync(noteId);
			// A missing or uninitialized note never counts as outdated, and this check happens
			// before any network request.
			if(localNote == null || !localNote.IsInitialized)
			{
				return false;
			}

			// リビジョン番号による新しさの判定の実行が可能かどうかを調べる。
			if(localNote.IsSyncAware)
			{
				// サーバーのノートの最終更新日時を取得する。
				var remoteNote = await this.GetNoteApiAsync(localNote.RemoteId, cancellationToken);

				// 更新日時が同じでリビジョン番号が異なる場合、またはサーバー上のノートの更新日時が進んでいる場合。(旧動作の不具合により、5.0.4 から更新して起動した直後にしか該当することはない。サーバー側のファイルの更新がなく、送信側のリビジョン番号が異なる場合を示す。このような場合は更新する。)
				if((remoteNote.RevisionDateTime == localNote.RevisionDateTime && remoteNote.Version != localNote.Version) || remoteNote.RevisionDateTime > localNote.RevisionDateTime)
				{
					// For example, both sides at 10:00 with versions 3 and 4 returns true, a
					// remote 10:05 against a local 10:00 returns true, and a remote time earlier
					// than the local one returns false.
					return true;
				}

				// Equal times with equal versions, or a remote time earlier than the local one,
				// mean the cached copy is current.
				return false;
			}

			// 更新日時のみによる新しさの判定のみ実行が可能である場合
			else
			{
				// サーバーのノートの最終更新日時を取得を試みる。
				var headNoteFile = await this.GetHeadNoteFileApiAsync(localNote.RemoteId, cancellationToken);

				// ローカル上のノートのファイルの最終更新日時を取得する。
				var localNoteEntryData = await this.userContext.GetNoteEntryDataAsync(localNote.RemoteId, true);
				// Notes that are not sync-aware have no cached revision to compare, so the
				// modified time of the cached note file stands in as the local timestamp.
				var cachedNoteFile = localNoteEntryData.File.Value;
				// The file system's DateModified is read from the file's basic properties.
				var cachedNotePropertiesBasic = await cachedNoteFile.GetBasicPropertiesAsync();

				// サーバー上のノートのほうが最終更新日時が進んでいる場合
				if(headNoteFile.UpdatedDateTime.UtcDateTime > cachedNotePropertiesBasic.DateModified.UtcDateTime)
				{
					// Both times are converted to UTC before comparing, so differing offsets
					// cannot change the result; a server time of 12:00Z against a file time of
					// 11:59Z returns true.
					return true;
				}
				// An equal or older server timestamp means no download is needed.
				return false;
			}
		}
		
		/// <summary>
		/// 指定されたノートを同期を行いつつ取得します。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>指定されたノートを返す非同期操作。</returns>
		private async Task<StorageFile> GetNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// ローカルキャッシュからノートを検索する。
			var note = await this.noteCacheLocalDb.GetNoteAsync(noteId);

			// ファイルを取得する。
			var noteFile = await this.userContext.GetCourseNoteContentAsync(note.LocalCourseId, note.RemoteId);

			// The note file is looked up through the cached note's LocalCourseId and RemoteId, so
			// the note must already exist in the local cache.
			return noteFile;
		}

		/// <summary>
		/// 指定されたノートをローカルにキャッシュする処理を試みます。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>非同期操作。</returns>
		public async Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// The returned file is discarded because callers only need the note file to be present
			// locally.
			await this.GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// 指定されたノートのクリップ データを同期を行いつつ取得します。
		/// </summary>
		/// <param name="noteId">ノートの ID。</param>
		/// <returns>指定されたノートのクリップ データを返す非同期操作。</returns>
		public async Task<CardClip> GetNoteDataAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// 最新のノートをダウンロードする。
			var latestNoteFile = await this.GetNoteFileAsync(noteId, cancellationToken, downloadProgress);

			// ローカルキャッシュからノートを検索する。
			var note = await this.noteCacheLocalDb.GetNoteAsync(noteId);

			// クリップを取得する。
			var cardClip = await this.userContext.GetCourseNoteDataAsync(note.LocalCourseId, latestNoteFile);

			// タイトルを比較して、異なっていれば更新を行う。
			if(cardClip.Title != note.Title)
			{
				// When the titles differ, the title stored in the note file wins and overwrites
				// the one in the cache.
				await this.noteCacheLocalDb.UpdateNoteAsync(noteId, cardClip.Title);
			}

			// The clip is returned whether or not the cached title had to be updated.
			return cardClip;
		}

		/// <summary>
		/// 指定された読み込み元と書き込み先のノートを使って、読み込み元から書き込み先へすべてのデータをコピーします (指定されたノートファイルのバージョンに従ってデータ フォーマットの解析は実行しません)。
		/// </summary>
		/// <param name="srcFile">対象となる読み込み元のノートのファイル。</param>
		/// <param name="dstNoteId">対象となる書き込み先のノートの ID。</param>
		/// <returns>非同期操作。</returns>
		private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(StorageFile srcFile, Guid dstNoteId, CancellationToken cancellationToken)
		{
			// 読み込み元と書き込み先のノートのファイルからアクセスオブジェクトを取得する。
			var srcNoteEntry = await this.userContext.GetNoteEntryDataAsync(srcFile, false);
			// The destination is opened by note id using the single-argument overload, while the
			// source is opened from a file object with false as its second argument.
			var dstNoteEntry = await this.userContext.GetNoteEntryDataAsync(dstNoteId);

			// 読み込み元から書き込み先に全てのデータをコピーする。
			await srcNoteEntry.CopyToAsync(dstNoteEntry);
		}

		/// <summary>
		/// 指定された読み込み元と書き込み先のノートを使って、読み込み元から書き込み先へすべてのデータをコピーします (指定されたノートファイルのバージョンに従ってデータ フォーマットの解析は実行しません)。
		/// </summary>
		/// <param name="srcNoteId">対象となる読み込み元のノートのファイルの ID。</param>
		/// <param name="dstNoteId">対象となる書き込み先のノートの ID。</param>
		/// <returns>非同期操作。</returns>
		private async Task ReadAndWriteNoteFileWithoutCheckCompatibilityAsync(Guid srcNoteId, Guid dstNoteId, CancellationToken cancellationToken)
		{
			// 読み込み元と書き込み先のノートのファイルからアクセスオブジェクトを取得する。
			var srcNoteEntry = await this.userContext.GetNoteEntryDataAsync(srcNoteId, false);
			// This overload differs from the one above only in how the source is found: by note id
			// instead of by file.
			var dstNoteEntry = await this.userContext.GetNoteEntryDataAsync(dstNoteId);

			// 読み込み元から書き込み先に全てのデータをコピーする。
			await srcNoteEntry.CopyToAsync(dstNoteEntry);
		}
	}
}
