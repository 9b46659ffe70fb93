using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Documents;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;
using DravoNiaDX;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;

namespace QuataTix.Services.Sessions {
	/// <summary>
	/// ユーザーコンテキストを操作するクラスを提供します。
	/// </summary>
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
		#region Thumbnail

		/// <summary>
		/// ドキュメント注釈再生用画像格納用StorageFileを取得します。（不変キャッシュ対象）
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="size">画像サイズ</param>
		/// <param name="frameIndex">画像のフレームインデックス</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private async Task<StorageFile> TryGetImmutableDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			// The generation is part of the file name, so a document whose highest annotation
			// generation is missing gets the default value and looks up a different thumbnail than
			// one that has generations recorded.
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Immutable, dir);

			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		/// <summary>
		/// ドキュメント注釈再生用画像格納用StorageFileを取得します。（不変キャッシュ対象）
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="size">画像サイズ</param>
		/// <param name="frameIndex">画像のフレームインデックス</param>
		/// <param name="isImmutable">不変性がある場合はtrue、それ以外はfalse</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);
			// When isImmutable is true, the work goes to the private overload, which caches under
			// the Immutable shard. The file name includes the highest annotation generation, so a
			// new generation produces a new name rather than overwriting an old entry.
			if (isImmutable) {
				return await TryGetImmutableDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress).ConfigureAwait(false);
			}

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Normal, dir);

			// The non-immutable path differs from the immutable one only in caching under the
			// Normal shard of the local cache, so the file can be replaced when the annotation
			// changes. The blob folder and scope passed for download are still the immutable ones.
			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		/// <summary>
		/// ドキュメントの注釈のサムネイルを更新します。
		/// </summary>
		private async Task UpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress) {
			// Every ThumbnailSize except None is rendered, so adding a value to the enum adds a
			// render and upload per frame here.
			var sizes = EnumUtility.GetValues<ThumbnailSize>().Where(n => n != ThumbnailSize.None).ToArray();
			// Only one frame is generated, and i is passed on as the frame index, so thumbnails
			// are always written for frame 0.
			var frameCount = 1;

			var mainLibrary = new MainLibrary(DocumentFormatOption.AlignImagesToCenter);
				
			// セッションごとに個別のファイルが使えるよう、サブフォルダを作成する。
			var annotationThumbnailTemporaryFolder = await TemporaryDirectory.CreateSubdirectoryAsync("annotation-thumbnail-generation");

			// 最新版のドキュメントを取得する
			var document = await GetDocumentInfoAsync(documentId, cancellationToken).ConfigureAwait(false);

			if (null == document) {
				Log.Warn($"documentId:{documentId} のドキュメント情報が取得できなかったため、注釈のサムネイル取得をスキップした。", tag: "sync", memberName: "UpdateDocumentAnnotationThumbnailAsync");
				return;
			}

			// 存在するページ以外は処理しない
			if (page < 0 || page >= document.PageCount) {
				// This keeps page within the range 0 to PageCount - 1; the page is later cast to
				// uint for the intermediate save, which must not receive a negative value.
				Log.Warn($"page:{page} が documentId:{documentId} のページ外であったため、注釈のサムネイル取得をスキップした。", tag: "sync", memberName: "UpdateDocumentAnnotationThumbnailAsync");
				return;
			}

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);

			// サムネイルがレンダリングできる asset は Body なので、Bodyを取得する
			var assetKey = DocumentAssetKey.FromDocument(document, DocumentAssetType.Body);
			var assetGeneration = document.HighestAssetGeneration.GetValueOrDefault(assetKey.AssetType);
			var cacheFile = await TryGetDocumentAssetFileAsync(document, assetKey.AssetType, false, cancellationToken, progress).ConfigureAwait(false);

			// ファイルが取得できなかった場合にも処理を抜ける
			if (null == cacheFile) {
				Log.Warn($"cacheFile が取得できなかったため、注釈のサムネイル取得をスキップした。", tag: "sync", memberName: "UpdateDocumentAnnotationThumbnailAsync");
				return;
			}

			InMemoryInkObjectDataSet annotationLayerDataSet;
			using (var s = await cacheFile.OpenAsync(FileAccessMode.Read))
			using (var r = new DataReader(s)) {
				// The whole asset is read into memory in one buffer; the size is cast to uint, so
				// the read assumes the file is under 4 GiB.
				await r.LoadAsync((uint)s.Size);
				var data = new byte[s.Size];
				r.ReadBytes(data);

				annotationLayerDataSet = AttachmentLayerSerializer.DeserializeInMemoryInkObjectDataSetFromMemory(data);

			}

			// フレーム数分 for で回す
			for (int i = 0; i < frameCount; i++) {
				try {
				// 取得したMainFileから、 Thumbnailの生成

				{ // DocumentImageCacheで Thumbnail依存のLru 解法処理をするので、Dispose出来るようadaptiveのスコープを作る
					// 指定したページが主キーになっているレイヤのデータをDocument単位で取得

					if(AuthorId.IsNull(document.AuthorId)) {
						Log.Warn("document.AuthorId が読み込めませんでした。", memberName: "UpdateDocumentAnnotationThumbnailAsync");
						// The library calls below read AuthorId.Value, so a null author is
						// replaced with ZeroId first to avoid a null access.
						document.AuthorId = MagicNumbers.ZeroId;
					}

					using(var annotationLibrary = mainLibrary.CreateProxy()) {
						// The Body asset is added first as the base layer; the annotation ink is
						// merged onto it below as the Ink label.
						annotationLibrary.AddOrUpdateLayerDataSet(document.Id, document.AuthorId.Value, MagicNumbers.ZeroId, LibraryLayerLabel.Body, cacheFile, page, true);

						// 最低限の主レイヤのみを取得する
						InMemoryInkObjectDataSet annotationCacheDataSet = null;

						var cacheDataSet = await TryGetDocumentAttachmentLayerCacheDataAsync(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode, attachmentLayerKey.AttachmentLayerType, cancellationToken).ConfigureAwait(false);

						annotationCacheDataSet = cacheDataSet as InMemoryInkObjectDataSet;

						// A cache hit of a type other than InMemoryInkObjectDataSet is treated as
						// a miss and falls through to a fresh download.
						if (null == annotationCacheDataSet) {
							if (null != cacheDataSet) {
								Log.Error($"キャッシュが異常な型です。このキャッシュの情報は表示できません。({cacheDataSet.GetType()})", memberName:"UpdateDocumentAnnotationThumbnailAsync");
							}

							// 注釈レイヤの何世代を表示するか（一世代のみ）
							var highestGen = 1;

							// 情報をダウンロードし、取得結果をキャッシュへ登録
							var downloaded = await DownloadDocumentAttachmentLayerAsync(attachmentLayerKey, cancellationToken, highestGen, progress).ConfigureAwait(false);
							if (null != downloaded) {
								System.Diagnostics.Debug.Assert(downloaded is InMemoryInkObjectDataSet);
								annotationCacheDataSet = downloaded as InMemoryInkObjectDataSet;

								await RegisterDocumentAttachmentLayerAsync(new DocumentAttachmentLayerCache(document.Id, attachmentLayerKey.PageCode, attachmentLayerKey.AttachmentLayerType, downloaded), cancellationToken).ConfigureAwait(false);
							} else {
								Log.Error($"{attachmentLayerKey.AttachmentLayerType} レイヤのダウンロードに失敗しました。");
							}

							// キャッシングに失敗した場合は失敗記録を残す。
							if (null == annotationCacheDataSet) {
								Log.Error($"{attachmentLayerKey.AttachmentLayerType} レイヤの取得に失敗しました。表示できませんでした。");
							}

						}
					    // MainFile のレイヤ達に InkData をマージする
						else {
							if(AuthorId.IsNull(document.AuthorId)) {
								Log.Warn("document.AuthorId が読み込めませんでした。", memberName: "UpdateDocumentAnnotationThumbnailAsync");
								document.AuthorId = MagicNumbers.ZeroId;
							}


							annotationLibrary.AddOrUpdateLayerDataSet(document.Id, document.AuthorId.Value, MagicNumbers.ZeroId, LibraryLayerLabel.Ink, annotationCacheDataSet, page, true);
						}

						// レイヤーたちを MainFile へ合わせて並択して、TemporaryFolder に保存（作成する親フォルダは Subdirectory（TemporaryDirectory.CreateSubfolderAsync））
						using(var intermediateFile = await annotationThumbnailTemporaryFolder.CreateTemporaryFileAsync().ConfigureAwait(false)) {
							// レイヤー合成
							await annotationLibrary.SaveIntermediateLibraryAsync(intermediateFile, new LibraryId(document.Id, document.AuthorId, MagicNumbers.ZeroId), (uint)page, 1).ConfigureAwait(false);

								// TemporaryFolder のファイル（当処理で作ったファイル） から Thumbnail を生成し、当処理で生成したファイルを削除する

							DocumentImageCache imageCache;
							using(imageCache = new DocumentImageCache(
								new SizeI((int)document.ImageWidth, (int)document.ImageHeight),
								annotationThumbnailTemporaryFolder)) {
								foreach (var size in sizes) {

									// Each size opens a new read stream on the same intermediate
									// file, so every size renders from the start of the composed
									// page.
									await GetOrCreateThumbnailAsync(document, size, (uint)i, cancellationToken, await intermediateFile.OpenReadAsync(), imageCache).ConfigureAwait(false);
								}
							}
						}

						// 最大世代を更新
						await UpdateDocumentHighestGenerationAsync(document.Id, GetAccessToken().UserId, DocumentAttachmentLayerType.Annotation, cancellationToken).ConfigureAwait(false);
					}
				}
				} catch (OutOfMemoryException oomex) {
					Log.Error($"UpdateDocumentAnnotationThumbnailAsync で {documentId}(page:{page}) の処理中に {oomex} が発生しました。"
								+ $"私たちはこの障害を報告を求めています。このエラーが発生した場合は開発元に【サムネイル生成時メモリ不足】ということと、"
								+ $"付属の【{documentId},{page}】を添えて連絡していただければ幸いです。よろしくお願いいたします。");

					// This forces a collection after running out of memory, before a dialog is
					// shown that needs memory of its own.
					GC.Collect();

					var content = $@"サムネイル生成処理が完了しませんでした。

このエラーが発生した場合は以下の文面を添えて support@notes.example へご報告いただけると幸いです。
不足しているメモリについて新たな問題点の把握やQuataTixのサポートにつながります。
よろしくお願いいたします。

＠サムネイル生成処理が完了しませんでした。
詳細はエラーログを参照してください（{documentId},{page}）。";

				// The dialog is not awaited; the method returns at once and gives up on any
				// remaining frames.
				new MessageDialog(content, title: "Classroom Board").ShowAsync();

					// 量に依らずこのエラーが発生するのであれば、余分な処理をせずに抜けてもよさそう。
					return;
				}
			}
		}

		/// <summary>
		/// ドキュメント注釈再生用画像格納用StorageFileを取得します。（不変キャッシュ対象）
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="snapshotId">スナップショットID</param>
		/// <param name="size">画像サイズ</param>
		/// <param name="frameIndex">画像のフレームインデックス</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public async Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => document, () => size, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = DocumentAttachmentLayerKey.FromDocument(document, DocumentAttachmentLayerType.Annotation);
			var maxGenOfAnnotation = document.HighestAttachmentLayerGeneration.GetValueOrDefault(DocumentAttachmentLayerType.Annotation);

			var accessor = GetReadOnlyAccessor();
			var filename = accessor.GetDocumentAnnotationThumbnailFileName(attachmentLayerKey, snapshotId, maxGenOfAnnotation, size, frameIndex);
			var dir = accessor.GetAzureStorageImmutableDocumentAnnotationThumbnailFolderUri(attachmentLayerKey.DocumentId, snapshotId: snapshotId, page: attachmentLayerKey.PageCode);
			var blobFolder = CreateLocalCacheShardBlobStorageFolder(CacheDirectory, ShardedRole.Immutable, dir);

			// The snapshot id is part of both the folder and the file name, so each snapshot has
			// its own cache entries apart from the live document's thumbnails.
			return await TryDownloadAndCopyToTemporaryFileAsync(dir, filename, ApplicationScope.Immutable, blobFolder, filename, cancellationToken, downloadProgress).ConfigureAwait(false);
		}

		#endregion

		#region Drawn Gadget


		/// <summary>
		/// ドキュメント注釈再生用画像格納用InkObjectDataSetをAzureStorageから復元し取得を試みます。
		/// </summary>
		/// <param name="file">ドキュメント注釈再生用画像格納用ファイル</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <exception cref="OperationCanceledException">
		/// cancellationTokenによって操作が取り消された場合にスローされます。
		/// </exception>
		private async Task<IInkObjectDataSet> TryDeserializeInkObjectDataSetAsync(IStorageFile file, CancellationToken cancellationToken) {
			Trace.TraceMethodEntrance();
			Trace.HandleIfOperationCanceled(cancellationToken);

			try {
				if (null == file) {
					return null;
				}

				// Files without basic properties give null instead of throwing. Any read or
				// deserialise failure below is also logged and gives null, so callers only ever
				// see null for a failure.
				if (null == await file.GetBasicPropertiesAsync()) {
					return null;
				}
				// The properties are queried a second time for the size; the buffer length is cast
				// to uint for LoadAsync.
				var buffer = new byte[(await file.GetBasicPropertiesAsync()).Size];
				using (var stream = await file.OpenAsync(FileAccessMode.Read))
				using (var reader = new DataReader(stream)) {
					await reader.LoadAsync((uint)buffer.Length);
					reader.ReadBytes(buffer);
				}

				var dataSet = AttachmentLayerSerializer.DeserializeInMemoryInkObjectDataSetFromMemory(buffer);
				Log.Verbose($"InkObjectDataSet の復号結果： {dataSet}");

				return dataSet;
			} catch (Exception ex) {
				Log.Error($"AttachmentLayerを生成できませんでした。: {ex}");
				return null;
			}
		}

		/// <summary>
		/// ドキュメントの注釈レイヤを、ドキュメントから抽出して取得します（[id]_eraser_dataset ファイル等）
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="generation">世代</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => generation, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);
			var attachmentLayerKey = new DocumentAttachmentLayerKey(documentId, page, layerType, generation);
			var cacheDataSet = await TryGetDocumentAttachmentLayerCacheDataAsync(attachmentLayerKey.DocumentId, attachmentLayerKey.PageCode, attachmentLayerKey.AttachmentLayerType, cancellationToken).ConfigureAwait(false);
			// The cached data set is returned as is, without checking it against the generation
			// that was asked for.
			if (null != cacheDataSet) {
				// キャッシュデータ
				return cacheDataSet;
			}
			// ドキュメントに書かれている最大世代を予測し取得を試みる
			var inkDataSet = await DownloadDocumentAttachmentLayerAsync(attachmentLayerKey, cancellationToken, null, downloadProgress).ConfigureAwait(false);
			if (null != inkDataSet) {
				// キャッシュ保存
				await RegisterDocumentAttachmentLayerAsync(new DocumentAttachmentLayerCache(documentId, page, layerType, inkDataSet), cancellationToken).ConfigureAwait(false);

			}
			return inkDataSet;
		}

		/// <summary>
		/// 不変キャッシュの対象となるドキュメントの注釈レイヤを、ドキュメントから抽出して取得します（[id]_eraser_dataset ファイル等）
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private async Task<IInkObjectDataSet> TryGetImmutableFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			// 取得できなかった場合、ドキュメントから取得する。
			var blob = AcdmServiceClient.StorageAgent.TryGetImmutableFullSetDocumentAttachmentLayerStorageBlob(documentId, page, layerType, cancellationToken);
			try {
				var file = await TryDownloadAndCopyToTemporaryFileAsync(blob, cancellationToken, downloadProgress).ConfigureAwait(false);
				var dataSet = await TryDeserializeInkObjectDataSetAsync(file, cancellationToken).ConfigureAwait(false);
				if (null == dataSet) {
					return null;
				}
				return dataSet;
			} catch (Exception ex) {
				Log.Error($"{ex}");
				return null;
			}
		}

		/// <summary>
		/// ローカルキャッシュからドキュメントの注釈レイヤを復号して取得を試みます。（[id]_eraser_dataset ファイル等）
		/// ローカルキャッシュが最新である場合のみ、データが提供されます。
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerCacheDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			var attachmentLayerKey = new DocumentAttachmentLayerKey(documentId, page, layerType, MagicNumbers.ZeroId);

			var highestAttachmentLayerGeneration = await TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken).ConfigureAwait(false);
			// When no generation is known, the cache counts as missing, so callers fall back to a
			// download.
			if (!highestAttachmentLayerGeneration.HasValue) {
				return null;
			}

			// ドキュメントのサイズ情報は世代を問わないので世代を specify して取得
			var dataSet = await DownloadDocumentAttachmentLayerAsync(attachmentLayerKey, cancellationToken).ConfigureAwait(false);
			var cacheDataSet = await DeserializeInkObjectDataSetAsync(dataSet, cancellationToken);

			return cacheDataSet;
		}

		/// <summary>
		/// ドキュメントの注釈レイヤの最大世代を非同期で失敗許容で推測して取得します。
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private async Task<long?> TryGetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);

			try {
				// ドキュメント情報から 世代番号を抽出する
				var document = await GetDocumentInfoAsync(documentId, cancellationToken).ConfigureAwait(false);

				// The null-conditional operator gives null when the generation map is missing. A
				// document that is null, or a layer type absent from the map, throws here and ends
				// in the catch, which also gives null.
				var highestAttachmentLayerGeneration = document.HighestAttachmentLayerGeneration?[layerType]; // レイヤの中でも最大世代のデータセットを探す（Local Layerのみが LocalID、それ以外は世代を利用するため）

				return highestAttachmentLayerGeneration;
			} catch (Exception ex) {
				Log.Error($"Generationの抽出中に例外が発生：{ex}");
				return null;
			}
		}

		/// <summary>
		/// 不変キャッシュの可能性のあるドキュメントの注釈レイヤを、ドキュメント最大世代から推測して取得します。
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="isImmutable">不変性がある場合はtrue、それ以外はfalse</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public async Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Trace.TraceMethodEntrance(() => documentId, () => cancellationToken);
			Trace.HandleIfOperationCanceled(cancellationToken);
			if (isImmutable) {
				return await TryGetImmutableFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, downloadProgress).ConfigureAwait(false);
			}

			// A missing generation returns null before any download, so documents without an
			// annotation generation never produce a full set on the mutable path.
			var highestDocumentAttachmentLayerGeneration = await TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken).ConfigureAwait(false);
			if (!highestDocumentAttachmentLayerGeneration.HasValue) {
				return null;
			}

			var dataSet = await TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, highestDocumentAttachmentLayerGeneration.Value, cancellationToken, downloadProgress).ConfigureAwait(false);

			return dataSet;
		}

		/// <summary>
		/// ドキュメントの（ドキュメント編集による）Drawingレイヤのデータを、現在開いているNoteに対するものからより最新にしたInkObjectDataSet で取得します。
		/// </summary>
		/// <param name="drawnGadget">Drawingデバイス</param>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">レイヤタイプ</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private async Task<IInkObjectDataSet> TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(DrawnGadget drawnGadget, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
			Log.Verbose($"ドキュメントの{layerType}レイヤを探す...");
			// Live ink is used only when the gadget belongs to the requested document, and also
			// only when its asset id equals the document id; otherwise null is returned.
			if(documentId != drawnGadget.DocumentId) {
				Log.Warn($"要求された document.id {documentId} と現在編集中のドキュメント id {drawnGadget.DocumentId} が異なっているので、最新の注釈編集情報を取得出来ませんでした。");
				return null;
			}


			if (drawnGadget.AssetId != documentId) {
				Log.Error($"UpdateDocumentAnnotationThumbnailAsync 内 drawnGadget.AssetId と documentId のidが異なっています。（解決方法未実装）：{drawnGadget.AssetId},{documentId}");
				return null;
			}


			DrawnGadgetLayer drawnGadgetLayerCache = null;

			// Only Annotation and Submission map to gadget layers; any other layer type gives
			// null.
			if (DocumentAttachmentLayerType.Annotation == layerType) {
				drawnGadgetLayerCache = drawnGadget.Annotation;
			}
			else if(DocumentAttachmentLayerType.Submission == layerType ) {
				drawnGadgetLayerCache = drawnGadget.Submission;
			}

			if (null == drawnGadgetLayerCache) {
				Log.Info("ドキュメントの最新編集データが取得できませんでした（null）。");
				return null;
			}
			Log.Verbose($"ドキュメント最新編集データ： {drawnGadgetLayerCache.DataSet}");

			var dataSet = drawnGadgetLayerCache.DataSet;
			return dataSet;
		}

		#endregion

		#region Publish

		private void PushTicket(ITicket ticket) {
			// ネットワークチェック
			_networkStatusMonitor.EnsureOnline();

			_publishQueue.Enqueue(ticket.TicketType, ticket);
			// The event carries the queue count after the enqueue, which is what the UI uses to
			// show pending work.
			_backgroundTaskEvent.Publish(new PublishTaskEventData(ticket.TicketType, _publishQueue.GetCount(ticket.TicketType), UploadState.QueueChanged));
		}

		/// <summary>
		/// 選択カードを生徒に配布します。
		/// </summary>
		/// <param name="cards">配布するカード</param>
		/// <remarks>
		/// 生徒へ配布以外の場合は、ShareCards、SendBackCardsを使用してください。
		/// </remarks>
		public void DistributeCards(long remoteCourseId, IEnumerable<ICard> cards) {
			var cardClip = CreateDocumentData(cards);
			var ticket = new DistributeTicket(remoteCourseId, cardClip);
			PushTicket(ticket);
		}

		/// <summary>
		/// 選択カードを共有します。
		/// </summary>
		/// <param name="cards">共有するカード</param>
		/// <param name="sendTo">送信先</param>
		public void ShareCards(long remoteCourseId, IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo) {
			var cardClip = CreateDocumentData(cards);
			var sendToArray = new JsonArray();
			// Recipients are serialised as a JSON array of numeric ids; an empty sendTo produces
			// "[]", not "all".
			foreach (var n in sendTo) {
				sendToArray.Add(JsonValue.CreateNumberValue(n.Id));
			}
			var ticket = new ShareTicket(remoteCourseId, cardClip, sendToArray.Stringify());
			PushTicket(ticket);
		}

		/// <summary>
		/// 生徒以外の全員に共有します。
		/// </summary>
		/// <param name="remoteCourseId"></param>
		/// <param name="cards"></param>
		public void ShareCardsWithAll(long remoteCourseId, IEnumerable<ICard> cards) {
			var cardClip = CreateDocumentData(cards);
			// The literal "all" takes the place of the id array, so the server must accept either
			// form in this field.
			var ticket = new ShareTicket(remoteCourseId, cardClip, "all");
			PushTicket(ticket);
		}

		/// <summary>
		/// オープン提出に対して選択カードを提出します。
		/// </summary>
		/// <param name="remoteCourseId">リモートコースID</param>
		/// <param name="cards">提出するカード</param>
		/// <remarks>
		/// 提出タグがセットされていないため、受取先が「授業中のみ参加中の生徒全員への共有」タグがついた提出箱となることに注意。
		/// </remarks>
		public void SubmitCards(long remoteCourseId, IEnumerable<ICard> cards) {
			var cardClip = CreateDocumentData(cards);
			var ticket = new SubmitTicket(remoteCourseId, cardClip);
			PushTicket(ticket);
		}

		/// <summary>
		/// 提出タグが指定された提出箱に対して、選択カードを提出します。
		/// </summary>
		/// <param name="remoteCourseId">リモートコースID</param>
		/// <param name="submissionTag">提出タグ</param>
		/// <param name="cards">提出するカード</param>
		/// <remarks>
		/// またもとのドキュメントの取得時に SubmissionLayer 中の Drawnデバイスのバージョンを必ず開くため、
		/// 提出もとのドキュメントは順序がある。 <see cref="UserContext.UploadSubmitItemAsync"/> 参照
		/// </remarks>
		public void SubmitCardsToSelected(long remoteCourseId, SubmissionTag submissionTag, IEnumerable<ICard> cards) {
			var cardClip = CreateDocumentData(cards);
			var ticket = new SubmitTicket(remoteCourseId, submissionTag, cardClip);
			PushTicket(ticket);
		}

		/// <summary>
		/// 選択カードを教材箱にアップロードします。
		/// </summary>
		/// <param name="remoteCourseId">リモートコースID</param>
		/// <param name="name">追加する名称</param>
		/// <param name="cards">アップロードするカード</param>
		/// <param name="destination">保存先</param>
		public void UploadCardsToMaterialBox(long remoteCourseId, string name, IEnumerable<ICard> cards, string destination) {
			var cardClip = CreateDocumentData(cards);
			var ticket = new PostMaterialTicket(remoteCourseId, name, cardClip, destination);
			PushTicket(ticket);
		}

		public void UploadUnusableFilesToMaterialBox(long remoteCourseId, IEnumerable<StorageFile> files, string destination) {
			// Each file becomes its own ticket; an empty sequence enqueues nothing and publishes
			// no event.
			foreach (var file in files) {
				var ticket = new PostUnusableMaterialTicket(remoteCourseId, file, destination);
				PushTicket(ticket);
			}
		}

		/// <summary>
		/// 全ての各アップロードキューを処理するタスクを生成します。
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		private Task RunPublishersAsync(CancellationToken cancellationToken) {
			var tasks = new List<Task>();

			// 共有タスク
			if (_publishQueue.IsPrepared(TicketType.Share)) {
				var task = RunPublisherAsync<ShareTicket>(TicketType.Share, cancellationToken, UploadShareItemAsync);
				tasks.Add(task);
			}

			// 提出タスク
			if (_publishQueue.IsPrepared(TicketType.Submit)) {
				var task = RunPublisherAsync<SubmitTicket>(TicketType.Submit, cancellationToken, UploadSubmitItemAsync);
				tasks.Add(task);
			}

			// 配布タスク
			if (_publishQueue.IsPrepared(TicketType.Distribute)) {
				var task = RunPublisherAsync<DistributeTicket>(TicketType.Distribute, cancellationToken, UploadDistributeItemAsync);
				tasks.Add(task);
			}

			// 教材箱タスク
			if (_publishQueue.IsPrepared(TicketType.PostMaterial)) {
				var task = RunPublisherAsync<PostMaterialTicket>(TicketType.PostMaterial, cancellationToken, UploadMaterialItemAsync);
				tasks.Add(task);
			}

			// 使えない素材タスク
			if (_publishQueue.IsPrepared(TicketType.PostUnusableMaterial)) {
				var task = RunPublisherAsync<PostUnusableMaterialTicket>(TicketType.PostUnusableMaterial, cancellationToken, UploadUnusableMaterialItemAsync);
				tasks.Add(task);
			}

			// サムネイル作成タスク
			var task2 = RunDocumentThumbnailUpdaterAsync(cancellationToken);
			tasks.Add(task2);

			// 完了タスク
			return Task.WhenAll(tasks);
		}


		private async Task<AnnotationLayerUploadPackage> CreateAnnotationUploadPackage(CardClip document, CancellationToken cancellationToken) {
			var ticket = new AnnotationLayerUploadPackage();

			// Only DrawnGadget children contribute; media, image and pdf devices match the filter
			// but add no action.
			foreach (var child in document.All(n => n is DrawnGadget || n is MediaFileDevice || n is ImageDevice || n is PdfDevice)) {
				// actual cache file へのリンクとして動いているので、指定されるデータセットの更新が必要
				var gadget = child as DrawnGadget;
				if (null != gadget) {
					var annotationLayerCache = gadget.Annotation;
					var stream = annotationLayerCache.DataSet?.SaveAsToStream();
					if (null != stream) {
						// The stream is created eagerly and captured, so the factory returns the
						// same stream instance every time it is called.
						ticket.AddAction(gadget, LocalId.FromLocalKey(annotationLayerCache), UploadMethodType.Annotation, stream.Value.size, () => Task.FromResult(stream.Value.stream));
					}
				}
			}

			return await Task.FromResult(ticket);
		}

		/// <summary>
		/// 返却カードをアップロードするタスクを生成します。
		/// </summary>
		/// <param name="remoteCourseId"></param>
		/// <param name="documentId"></param>
		/// <param name="cardClip"></param>
		/// <param name="sendTo"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		public async Task SendBackCardsAsync(long remoteCourseId, long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			var sendToArray = new JsonArray();

			var annotationLayerUploadPackage = await CreateAnnotationUploadPackage(cardClip, cancellationToken);

			sendTo.ForEach(n => sendToArray.Add(JsonValue.CreateNumberValue(n.Id)));
			var ticket = new SendBackTicket(remoteCourseId, documentId, cardClip, sendToArray.Stringify(), annotationLayerUploadPackage);
			// The online check is repeated here after the package has been built; PushTicket
			// checks again as well.
			_networkStatusMonitor.EnsureOnline();

			PushTicket(ticket);
		}

		private async Task UploadSendBackItemAsync(long documentId, long remoteCourseId, CardClip document, string sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.SendBackAsync(remoteCourseId, documentId, document, sendTo, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={document}", tag: "upload");
				document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				// The exception is rethrown after logging, so the caller decides whether to retry;
				// the same logging and rethrow pattern is used by every upload method below.
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		/// <summary>
		/// 共有タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private async Task UploadShareItemAsync(ShareTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				// The cancellation token is not passed on to the service call, so cancellation
				// only takes effect between tickets.
				await AcdmServiceClient.ShareAsync(ticket.RemoteCourseId, ticket.Document, ticket.SendTo, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		/// <summary>
		/// 配布タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private async Task UploadDistributeItemAsync(DistributeTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.DistributeAsync(ticket.RemoteCourseId, ticket.Document, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		/// <summary>
		/// 提出タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private async Task UploadSubmitItemAsync(SubmitTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.SubmitAsync(ticket.RemoteCourseId, ticket.Document, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}

		/// <summary>
		/// 教材箱タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private async Task UploadMaterialItemAsync(PostMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			try {
				await AcdmServiceClient.PostMaterialAsync(ticket.RemoteCourseId, ticket.Name, ticket.Document, ticket.Destination, progress: progress);

				Log.Info($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] document={ticket.Document}", tag: "upload");
				ticket.Document.All(n => {
					Log.Verbose($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][document.all()] gadget={n}", tag: "upload");
				});
			} catch (Microsoft.WindowsAzure.Storage.StorageException ex) {
				if (null == ex.InnerException) {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex] exception={ex}", tag: "upload");
				} else {
					Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}][storagex.innerexception({ex.DetailType()})] exception={ex.InnerException}", tag: "upload");
					foreach (var ie in ex.InnerExceptionNestingStack()) {
						Log.Info($"{ie.index}:{ie.exception.GetType()}:{ie.exception.Message}:{ie.exception.InnerException?.GetType()}");
					}
				}
				throw;
			} catch (Exception ex) {
				Log.Error($"[{QuataTix.Resources.Strings.Repository_UploadShareAsync}] exception={ex}", tag: "upload");
				throw;
			}
		}
		#endregion
	}
}
