/*
 * Gathers what a client does within one course into a single contract. It inherits resource, asset
 * and document resolution, the signed-in user and the course user-group view. It then adds events
 * for server-pushed changes, queries for users, submissions, tunnel and lock state, card
 * distribution, sharing and submission, the material box tree, unread counters and screen sharing.
 * Several events match methods of IRemoteNotificationCallback by name. The card-sending methods
 * return void, so the caller gets no task to await. The Try-prefixed queries that return bool? or
 * int? can yield null, which is distinct from false or zero.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Local.Views;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// 授業セッションです
    /// </summary>
    public interface ICourseSession : IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher
    {
        /// <summary>
        /// 現在転送中の配布カードがある場合に通知されます
        /// </summary>
        event EventHandler<WillComingNotifiedEventArgs> ShareWillComming;

        /// <summary>
        /// 現在転送中の参考資料カードがある場合に通知されます
        /// </summary>
        event EventHandler<WillComingNotifiedEventArgs> DistributeWillComming;

        /// <summary>
        /// 配布カードの追加・返信が行われたときに通知されます
        /// </summary>
        event EventHandler<ShareNotifiedEventArgs> ShareNotified;

        /// <summary>
        /// 参考資料の追加が行われたときに通知されます
        /// </summary>
        event EventHandler<DistributeNotifiedEventArgs> DistributeNotified;

        /// <summary>
        /// 提出物の追加が行われたときに通知されます
        /// </summary>
        event EventHandler<SubmitNotifiedEventArgs> SubmitNotified;

        /// <summary>
        /// 提出トレーが開いたものとして扱う提出状態が変わったときに通知されます
        /// </summary>
        event EventHandler OpenSubmissionsChanged;
        /// <summary>
        /// Unlike the other events here, this one uses the SubmissionNotification model itself as
        /// its argument type rather than a dedicated EventArgs class, so handlers receive the
        /// notification object directly.
        /// </summary>
        event EventHandler<SubmissionNotification> SubmissionNotified;

        /// <summary>
        /// 授業の通話機能の使用可否が変わったときに通知されます
        /// </summary>
        event EventHandler TunnelEnableChanged;

        /// <summary>
        /// 授業のロック状態が変わったときに通知されます
        /// </summary>
        event EventHandler ScreenLockChanged;

        /// <summary>
        /// STDU用 講師ユーザーのみ取得する
        /// </summary>
        Task<List<RemoteUser>> GetTeachersAsync(CancellationToken cancellationToken);

        /// <summary>
        /// STDU用 講師ユーザーのみ取得する
        /// </summary>
        Task<List<RemoteUser>> GetTemporaryTeachersAsync(CancellationToken cancellationToken);

        /// <summary>
        /// ユーザー情報を取得します
        /// </summary>
        Task<RemoteUser> RetrieveUserAsync(long userId, CancellationToken cancellationToken);

        /// <summary>
        /// ユーザー情報を取得します
        /// </summary>
        Task<List<RemoteUser>> RetrieveUsersAsync(IEnumerable<long> userIds, CancellationToken cancellationToken);

        /// <summary>
        /// Carries the Legacy prefix, like LegacyListSubmissionTimelineAsync and
        /// LegacyStartNewSubmissionAsync. It yields one SubmissionTag, whereas
        /// GetOpenSubmissionInfoAsync below returns an OpenSubmissionInfo.
        /// </summary>
        Task<SubmissionTag> GetLegacyCurrentSubmissionAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 受け付け中の提出トレーの番号および対象となる生徒のID一覧を取得します
        /// </summary>
        Task<OpenSubmissionInfo> GetOpenSubmissionInfoAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 授業の通話機能の使用可否を取得します
        /// </summary>
        Task<bool> GetTunnelEnableAsync(CancellationToken cancellationToken);
        
        /// <summary>
        /// 授業の通話機能の使用可否を取得します
        /// </summary>
        Task<bool?> TryGetTunnelEnableAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 授業のロック状態を取得します
        /// </summary>
        Task<bool?> TryGetScreenLockStateAsync(CancellationToken cancellationToken);

        /// <summary>
        /// カードを配布します
        /// </summary>
        void DistributeCards(IEnumerable<ICard> cards);

        /// <summary>
        /// カードを返信します
        /// </summary>
        void ShareCards(IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo);

        /// <summary>
        /// Takes no recipient list, unlike ShareCards. Like the other card-sending members, it
        /// returns void, so this call gives the caller no completion signal, no cancellation and no
        /// failure to observe.
        /// </summary>
        void ShareCardsWithAll(IEnumerable<ICard> cards);

        /// <summary>
        /// 即時転送
        /// </summary>
        Task ImmediateShareCardsAsync(CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress);

        /// <summary>
        /// カードを提出します
        /// </summary>
        void SubmitCards(IEnumerable<ICard> cards);

        /// <summary>
        /// カードを提出します
        /// </summary>
        void SubmitCardsToSelected(SubmissionTag submissionTag, IEnumerable<ICard> cards);

        /// <summary>
        /// タイムラインを取得します
        /// </summary>
        Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, CancellationToken cancellationToken);

        /// <summary>
        /// beforeTimestamp is a nullable DateTimeOffset, whereas ListShareTimelineAsync pages with
        /// a long beforeId.
        /// </summary>
        Task<RemoteTimeline> LegacyListSubmissionTimelineAsync(DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken);

        /// <summary>
        /// 提出本体一覧の先頭行を取得します
        /// </summary>
        Task<SubmissionList> ListSubmissionHeadlineAsync(bool isMultiSubmissionEnabled, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken);

        /// <summary>
        /// 新規提出を開始します
        /// </summary>
        Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(string message, CancellationToken cancellationToken);

        /// <summary>
        /// 提出メッセージを変更します
        /// </summary>
        Task LegacyUpdateSubmissionMessageAsync(string message, CancellationToken cancellationToken);

        /// <summary>
        /// 提出IDを指定して新規提出を開始します
        /// </summary>
        Task<long> LegacyReOpenSubmissionAsync(long submissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// 提出に含まれるドキュメントのリストを取得します
        /// </summary>
        Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync(long submissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// 画面のロックとブロードキャストを行います
        /// </summary>
        Task LockScreenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// ロックとブロードキャストを解除します
        /// </summary>
        Task UnlockScreenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 通話機能の使用可否を設定します
        /// </summary>
        Task SetEnableTunnelAsync(bool isEnabled, CancellationToken cancellationToken);

        /// <summary>
        /// 画面ロックの解除をリクエストします
        /// </summary>
        Task<bool> RequestUnlockScreenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 便利箱のトップディレクトリの情報を取得します
        /// </summary>
        Task<MaterialBoxRoot> GetMaterialBoxRootAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 便利箱のフォルダの内容を取得します
        /// </summary>
        Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken);
        /// <summary>
        /// Returns the created folder as a MaterialBoxFolder, while the rename, move, copy and
        /// delete calls that follow return plain tasks.
        /// </summary>
        Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken);
        /// <summary>
        /// Folders are addressed by a long documentGroupId, but move and copy destinations are
        /// given as a string token rather than an id.
        /// </summary>
        Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken);
        Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        /// <summary>
        /// Takes only ids and no destination, so the batch is removed rather than relocated.
        /// </summary>
        Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken);

        /// <summary>
        /// The file operations follow the folder ones, but they take document ids instead of
        /// document-group ids.
        /// </summary>
        Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken);
        Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a MaterialBoxFolder, whereas IDocumentPublisher.UploadCardsToMaterialBox takes a
        /// course id and a string destination. It returns void, so completion and failure are not
        /// reported to this caller.
        /// </summary>
        void UploadCardsToMaterialBox(string name, IEnumerable<ICard> cards, MaterialBoxFolder folder);

        /// <summary>
        /// 未読の配布カード数を取得します。
        /// </summary>
        Task<int?> TryCountUnreadSharedFilesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 未読の参考資料カード数を取得します。
        /// </summary>
        Task<int?> TryCountUnreadDistributedFilesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 添付された提出物の内、1ヶ月以内に追加された未読の提出物の数を取得します。
        /// </summary>
        Task<int?> TryCountRecentlySubmittedFilesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// ドキュメントを既読にする
        /// </summary>
        Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken);

        /// <summary>
        /// 提出物の件数のキャッシュをリセットして再取得する。
        /// </summary>
        void ResetLastCheckSubmittedFiles();

        /// <summary>
        /// Besides the remote id, the caller passes the file extension and the frame count; the
        /// result is a Document model.
        /// </summary>
        Task<Document> PrepareDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken);

        /// <summary>
        /// 提出トレーを削除 (生徒が提出トレーを取り消すような操作)
        /// </summary>
        Task DeleteSubmissionAsync(long submissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// 現在の画面共有情報を文字列で返却する
        /// </summary>
        Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Screen-sharing state travels as plain strings here. ShareScreenAsync and
        /// EnsureNewScreenSharingAsync take a data string, TryGetCurrentScreenSharingStateAsync
        /// returns one, and later calls name a share by a string id.
        /// </summary>
        Task ShareScreenAsync(string data, CancellationToken cancellationToken);
        /// <summary>
        /// Needs the screenSharingId of the existing share as well as the new data string.
        /// </summary>
        Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken);
        /// <summary>
        /// Takes no screen-sharing id, unlike UpdateSharedScreenAsync.
        /// </summary>
        Task EndScreenSharingAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Returns a long. It reports upload progress as UploadProgressInfo, like
        /// ImmediateShareCardsAsync, rather than the AmountOfDataTransferred used by the download
        /// methods.
        /// </summary>
        Task<long> UploadScreenSharingTemporaryDocumentAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress);

        /// <summary>
        /// The preparing and readied notices are keyed by a screenId string.
        /// GetScreenSharingReadiedUsersAsync lists RemoteScreenSharingReadyState entries for a
        /// screenSharingId.
        /// </summary>
        Task NotifyScreenSharingPreparingAsync(string screenId, CancellationToken cancellationToken);
        Task NotifyScreenSharingReadiedAsync(string screenId, CancellationToken cancellationToken);

        Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken);
        /// <summary>
        /// Returns one RemoteScreenSharingReadyState per entry in a list, for the share named by
        /// screenSharingId.
        /// </summary>
        Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(string screenSharingId, CancellationToken cancellationToken);

        /// <summary>
        /// ユーザーの一時ファイルを確保する
        /// </summary>
        Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken);

        /// <summary>
        /// 未読の配布カード数をクリアする。
        /// </summary>
        Task ClearUnreadSharedFilesCountAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 未読の参考資料カード数をクリアする。
        /// </summary>
        Task ClearUnreadDistributedFilesCountAsync(CancellationToken cancellationToken);

        /// <summary>
        /// 提出本体ののサプレッション状態 (提出者の名前を伏せる機能) を更新
        /// </summary>
        Task SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken);

        /// <summary>
        /// 新規提出を開始
        /// </summary>
        Task<NewSubmissionResult> StartNewSubmissionAsync(string message, DateTimeOffset expiry, CancellationToken cancellationToken);

        /// <summary>
        /// 提出本体の回答を開示しています。
        /// </summary>
        Task UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken);

        /// <summary>
        /// 提出トレーの提出に対してメッセージを追加 / 更新します。
        /// </summary>
        Task UpdateSubmissionMessageAsync(long submissionNumber, string message, CancellationToken cancellationToken);

        /// <summary>
        /// 指定した提出物の有効期限を更新します (授業のタイムゾーンに従います)
        /// </summary>
        Task UpdateExpiryDateInSubmissionAsync(long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken);

        /// <summary>
        /// 指定した提出トレーの詳細を取得します。
        /// </summary>
        Task<SubmissionDetails> GetSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// 選択したドキュメントを返信
        /// </summary>
        Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

        /// <summary>
        /// ドキュメントの編集履歴の差とvoteの差を取得する。
        /// </summary>
        Task<Timeline2> ListTimelineEntriesAsync(long? queryId, bool? queryAfter, CancellationToken cancellationToken);

        /// <summary>
        /// Returns int?, like the other TryCount methods, so null is a possible result that is
        /// distinct from a count of zero.
        /// </summary>
        Task<int?> TryCountUnreadTimelineEntriesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Declared apart from the other events. It carries ReplyNotifiedEventArgs, although the
        /// comment on ShareNotified says that event also covers replies.
        /// </summary>
        event EventHandler<ReplyNotifiedEventArgs> ReplyNotified;
    }
}
