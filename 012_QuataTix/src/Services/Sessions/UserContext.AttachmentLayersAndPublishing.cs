/*
 * Publishing for the signed-in user, plus retrieval of annotation thumbnails and annotation
 * layers. The thumbnail and layer members are thin wrappers that pass their arguments, in a
 * different order, to other methods of this class. The one with its own logic asks the remote
 * service for a layer's generation and turns any failure other than cancellation into null. Card
 * publishing runs in two stages: the public methods turn cards into a CardClip, wrap it in a
 * ticket and queue it by ticket type, and RunPublishersAsync later starts one consumer per
 * prepared queue, plus a thumbnail updater.
 */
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
		/// <param name="isImmutable">不変性がある場合はtrue、それ以外はfalse</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, downloadProgress, cancellationToken);

		/// <summary>
		/// ドキュメントの注釈のサムネイルを更新します。
		/// </summary>
		private Task UpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress) => CreateDocumentAnnotationThumbnailAsync(documentId, page, progress, cancellationToken);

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
		public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => GetDocumentAnnotationThumbnailSnapshotAsync(document, snapshotId, size, frameIndex, downloadProgress, cancellationToken);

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
		private Task<IInkObjectDataSet> TryDeserializeInkObjectDataSetAsync(IStorageFile file, CancellationToken cancellationToken) => file == null ? Task.FromResult<IInkObjectDataSet>(null) : ReadInkObjectDataSetAsync(file, cancellationToken);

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
		public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => TryGetDocumentAttachmentLayerWithRemoteAsync(documentId, page, layerType, generation, cancellationToken, downloadProgress);

		/// <summary>
		/// 不変キャッシュの対象となるドキュメントの注釈レイヤを、ドキュメントから抽出して取得します（[id]_eraser_dataset ファイル等）
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <param name="downloadProgress">ダウンロード状態を通知する進捗オブジェクト</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private Task<IInkObjectDataSet> TryGetImmutableFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, downloadProgress, cancellationToken);

		/// <summary>
		/// ローカルキャッシュからドキュメントの注釈レイヤを復号して取得を試みます。（[id]_eraser_dataset ファイル等）
		/// ローカルキャッシュが最新である場合のみ、データが提供されます。
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerCacheDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken) => TryGetDocumentAttachmentLayerWithoutDownloadAsync(documentId, page, layerType, cancellationToken);

		/// <summary>
		/// ドキュメントの注釈レイヤの最大世代を非同期で失敗許容で推測して取得します。
		/// </summary>
		/// <param name="documentId">ドキュメントID</param>
		/// <param name="page">ページ</param>
		/// <param name="layerType">取得したい注釈レイヤの種類</param>
		/// <param name="cancellationToken">キャンセレーショントークン</param>
		/// <exception cref="OperationCanceledException">cancellationTokenによって操作が取り消された場合にスローされます。</exception>
		private async Task<long?> TryGetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken) {
			// The server's generation of the layer; any failure but cancellation gives null.
			try {
				// The lookup is made on behalf of _signedInUser, so the generation returned is the
				// one the server reports for that user's view of the page and layer.
				return await _remoteClientService.GetDocumentAttachmentLayerGenerationAsync(_signedInUser, documentId, page, layerType, cancellationToken);
			} catch (OperationCanceledException) {
				// Cancellation is rethrown before the general catch below, which would otherwise
				// swallow it and turn a cancelled request into an ordinary null result.
				throw;
			} catch (Exception ex) {
				// The failure is logged only as a warning, because the method is meant to tolerate
				// failure rather than report it.
				Log.Warn(ex);
				// Null stands for "generation unknown", so the caller gets a result instead of an
				// exception for network or server errors.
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
		public Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, downloadProgress, isImmutable);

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
		private Task<IInkObjectDataSet> TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(DrawnGadget drawnGadget, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => TryGetDocumentAttachmentAsBuildedDrawnGadgetMaterial(documentId, page, layerType, drawnGadget, cancellationToken, downloadProgress);

		#endregion

		#region Publish

		/// <summary>
		/// The single entry point that every publishing method in this region uses to queue work;
		/// it does not upload anything itself.
		/// </summary>
		private void PushTicket(ITicket ticket) {
			// ネットワークチェック
			_networkStatusMonitor.EnsureOnline();

			// The queue is partitioned by ticket type, so tickets of one type wait only behind
			// earlier tickets of the same type.
			_publishQueue.Enqueue(ticket.TicketType, ticket);
			// The event carries the ticket type and the count the queue reports for that type
			// after this enqueue, with UploadState.QueueChanged; for example, a second share
			// ticket queued before the first is taken reports Share with count 2.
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
			// CreateDocumentData packs the selected cards into the CardClip that the ticket
			// carries to the upload stage.
			var cardClip = CreateDocumentData(cards);
			// A distribute ticket holds only the course and the payload; it has no recipient list,
			// unlike a share ticket.
			var ticket = new DistributeTicket(remoteCourseId, cardClip);
			// The method returns as soon as the ticket is queued, so a failed upload is not
			// reported to this caller.
			PushTicket(ticket);
		}

		/// <summary>
		/// 選択カードを共有します。
		/// </summary>
		/// <param name="cards">共有するカード</param>
		/// <param name="sendTo">送信先</param>
		public void ShareCards(long remoteCourseId, IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo) {
			// The cards are packed before the recipient list is built, the same order the other
			// publishing methods use.
			var cardClip = CreateDocumentData(cards);
			// Recipients are serialized as a JSON array of numeric user ids, because ShareTicket
			// takes its destination as a string.
			var sendToArray = new JsonArray();
			// An empty sendTo still produces a ticket, with the destination "[]".
			foreach (var n in sendTo) {
				// Only RemoteUser.Id goes into the array; for users 12 and 34 the result is
				// "[12,34]".
				sendToArray.Add(JsonValue.CreateNumberValue(n.Id));
			}
			// Stringify turns the array into the text form stored in the ticket; the same
			// ShareTicket type also carries the literal "all" used by ShareCardsWithAll.
			var ticket = new ShareTicket(remoteCourseId, cardClip, sendToArray.Stringify());
			// The ticket goes to the Share queue, the same queue ShareCardsWithAll uses.
			PushTicket(ticket);
		}

		/// <summary>
		/// 生徒以外の全員に共有します。
		/// </summary>
		/// <param name="remoteCourseId"></param>
		/// <param name="cards"></param>
		public void ShareCardsWithAll(long remoteCourseId, IEnumerable<ICard> cards) {
			// The payload is built the same way as for ShareCards; only the destination differs.
			var cardClip = CreateDocumentData(cards);
			// The literal "all" takes the place of the JSON id array, so the share publisher
			// receives either form in the same destination string.
			var ticket = new ShareTicket(remoteCourseId, cardClip, "all");
			// The ticket joins the same Share queue as targeted shares, so the two kinds are
			// processed in the order they were queued.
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
			// Same packing step as in the other publishing methods; the ticket below differs from
			// SubmitCardsToSelected only in having no submission tag.
			var cardClip = CreateDocumentData(cards);
			// This SubmitTicket overload takes no SubmissionTag, which is what makes the receiving
			// box the default one described in the remarks.
			var ticket = new SubmitTicket(remoteCourseId, cardClip);
			// The ticket is queued under TicketType.Submit, so it is uploaded by the Submit
			// publisher through UploadSubmitItemAsync.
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
			// Cards are packed in the order given, which the remarks say matters for how
			// submissions are later opened.
			var cardClip = CreateDocumentData(cards);
			// The tag is passed into the ticket so the upload stage can target the tagged
			// submission box.
			var ticket = new SubmitTicket(remoteCourseId, submissionTag, cardClip);
			// The ticket shares the Submit queue with untagged submissions from SubmitCards.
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
			// Same packing step as in the other publishing methods; the result is stored as the
			// material's content.
			var cardClip = CreateDocumentData(cards);
			// The display name and destination are stored in the ticket as given; nothing here
			// checks them.
			var ticket = new PostMaterialTicket(remoteCourseId, name, cardClip, destination);
			// The ticket is queued under TicketType.PostMaterial, so it is processed by the
			// material-box publisher.
			PushTicket(ticket);
		}

		/// <summary>
		/// Raw storage files go up without conversion to a CardClip. Each file gets its own ticket,
		/// and an empty sequence queues nothing.
		/// </summary>
		public void UploadUnusableFilesToMaterialBox(long remoteCourseId, IEnumerable<StorageFile> files, string destination) {
			// PushTicket runs once per file, so the online check runs each time; if it throws
			// partway through, the files already queued stay queued.
			foreach (var file in files) {
				// Each ticket holds the StorageFile itself plus the course and destination.
				var ticket = new PostUnusableMaterialTicket(remoteCourseId, file, destination);
				// Each push raises its own QueueChanged event, so n files produce n events with
				// counts rising from the existing length.
				PushTicket(ticket);
			}
		}

		/// <summary>
		/// 全ての各アップロードキューを処理するタスクを生成します。
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		private Task RunPublishersAsync(CancellationToken cancellationToken) {
			// Collects one task per active consumer so the caller can wait on all of them
			// together.
			var tasks = new List<Task>();

			// 共有タスク
			if (_publishQueue.IsPrepared(TicketType.Share)) {
				// A consumer is started only when the queue reports the type as prepared;
				// otherwise tickets of that type are not processed by this call.
				var task = RunPublisherAsync<ShareTicket>(TicketType.Share, cancellationToken, UploadShareItemAsync);
				// The task is added without being awaited, so all consumers started here run at
				// the same time.
				tasks.Add(task);
			}

			// 提出タスク
			if (_publishQueue.IsPrepared(TicketType.Submit)) {
				// Submit tickets, tagged or not, are handled by UploadSubmitItemAsync.
				var task = RunPublisherAsync<SubmitTicket>(TicketType.Submit, cancellationToken, UploadSubmitItemAsync);
				// The Submit consumer joins the list and runs concurrently with the others.
				tasks.Add(task);
			}

			// 配布タスク
			if (_publishQueue.IsPrepared(TicketType.Distribute)) {
				// Distribute tickets are handled by UploadDistributeItemAsync, which passes them
				// to ExecutePublishAsync.
				var task = RunPublisherAsync<DistributeTicket>(TicketType.Distribute, cancellationToken, UploadDistributeItemAsync);
				// The Distribute consumer joins the list and runs concurrently with the others.
				tasks.Add(task);
			}

			// 教材箱タスク
			if (_publishQueue.IsPrepared(TicketType.PostMaterial)) {
				// Material-box tickets built from cards are handled by UploadMaterialItemAsync.
				var task = RunPublisherAsync<PostMaterialTicket>(TicketType.PostMaterial, cancellationToken, UploadMaterialItemAsync);
				// The material-box consumer joins the list and runs concurrently with the others.
				tasks.Add(task);
			}

			// 使えない素材タスク
			if (_publishQueue.IsPrepared(TicketType.PostUnusableMaterial)) {
				// Tickets for raw files have their own queue and handler, separate from card-based
				// material uploads.
				var task = RunPublisherAsync<PostUnusableMaterialTicket>(TicketType.PostUnusableMaterial, cancellationToken, UploadUnusableMaterialItemAsync);
				// The raw-file consumer joins the list and runs concurrently with the others.
				tasks.Add(task);
			}

			// サムネイル作成タスク
			var thumbnailUpdaterTask = RunDocumentThumbnailUpdaterAsync(cancellationToken);
			// The thumbnail updater is added without any preparation check, so the combined task
			// always includes it even when no publish queue is prepared.
			tasks.Add(thumbnailUpdaterTask);

			// 完了タスク
			return Task.WhenAll(tasks);
		}


		/// <summary>
		/// Builds the annotation upload package for a CardClip by calling
		/// UploadAnnotationLayerPackageAsync.
		/// </summary>
		private Task<AnnotationLayerUploadPackage> CreateAnnotationUploadPackage(CardClip document, CancellationToken cancellationToken) => UploadAnnotationLayerPackageAsync(document, cancellationToken);

		/// <summary>
		/// 返却カードをアップロードするタスクを生成します。
		/// </summary>
		/// <param name="remoteCourseId"></param>
		/// <param name="documentId"></param>
		/// <param name="cardClip"></param>
		/// <param name="sendTo"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		public Task SendBackCardsAsync(long remoteCourseId, long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => PublishSendBackToAsync(documentId, remoteCourseId, cardClip, sendTo, progress, cancellationToken);

		/// <summary>
		/// Reorders its arguments for PublishDocumentAsync: document, then the sendTo string,
		/// course ID and document ID, with progress placed before the token.
		/// </summary>
		private Task UploadSendBackItemAsync(long documentId, long remoteCourseId, CardClip document, string sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => PublishDocumentAsync(document, sendTo, remoteCourseId, documentId, progress, cancellationToken);

		/// <summary>
		/// 共有タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private Task UploadShareItemAsync(ShareTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => ShareDocumentAsync(ticket, progress, cancellationToken);

		/// <summary>
		/// 配布タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private Task UploadDistributeItemAsync(DistributeTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => ExecutePublishAsync(ticket, progress, cancellationToken);

		/// <summary>
		/// 提出タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private Task UploadSubmitItemAsync(SubmitTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => PostOnSubmitTicketAsync(ticket, progress, cancellationToken);

		/// <summary>
		/// 教材箱タスクのアップロードタスクを生成します。
		/// </summary>
		/// <param name="ticket"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		private Task UploadMaterialItemAsync(PostMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => PostOnMaterialTicketAsync(ticket, progress, cancellationToken);
		#endregion
	}
}
