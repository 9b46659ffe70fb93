using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Remote;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
using QuataTix.Models.Submissions;

namespace QuataTix.Services.Sessions
{
    // コース内での変更はこのクラスを通して行う
    // コースに対してのリクエストがあっても、CourseData と別のメソッドは定義しない
    // 基本的にこのクラスはコースの情報だけに依存し、画面の状態や ScreenSharing の情報には依存しない
    // 一部、_submissionCountDownTimer で ScreenSharing の情報に依存していたものを
    // CourseOpenSessionManager の OnScreenSharingChanged でなんとかしているので、それと依存してる
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, QuataTix.Services.Remote.IRemoteNotificationCallback
    {
        public async Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, CancellationToken cancellationToken)
        {
            // The timeline is fetched first. If the fetch throws, no open request is answered.
            var rv = await _courseData.ListTimelineAsync(beforeId, cancellationToken);

            // 実質 LOGGED_USER_LOGGED_COURSE ではあるが、
            // 画面上は紐付けされてないよう見せているので
            // ユーザからはコースへの接続だけがハートビートされているように見える
            await _courseData.RespondOpenRequestAsync(CourseOpenType.LoggedUser, cancellationToken);

            return rv;
        }

        // 現状の実装としては
        // type == ANNOUNCE の時のみ使う
        // 現状、生徒アプリ・権限暗号化アリなしでは呼ばれない
        // もしそんなバカなことがあるなら生徒アプリ側に
        // IsReadOnly の考え方が入ってないうんぬんでバグが出ます
        public async Task<RemoteTimeline> LegacyListSubmissionTimelineAsync(DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken)
        {
            // Legacy path. The stored UDId is left unchanged here.
            var rv = await _courseData.LegacyListSubmissionTimelineAsync(beforeTimestamp, cancellationToken);

            await _courseData.RespondOpenRequestAsync(CourseOpenType.LoggedUser, cancellationToken);
            return rv;
        }

        public async Task<SubmissionList> ListSubmissionHeadlineAsync(bool isMultiSubmissionEnabled, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken)
        {
            // Syncs the course data from the open list before loading the headline. The UDId is
            // taken now but stored only after the open request is answered.
            var openList = await ListOpenSubmissionsAsync(_courseData.CurrentSubmission, cancellationToken);
            _courseData.SyncFromList(openList.BaseClock, openList.CurrentSubmissionTag);

            var udId = openList.UDId;

            var headline = await _courseData.ListSubmissionHeadlineAsync(isMultiSubmissionEnabled, beforeSubmissionNumber, serverClock, cancellationToken);

            var isReadyOnly = _courseData.SignedInUser.IsReadOnly;
            // Read-only users answer the open request as ReadOnlyUser. Every other method in this
            // class always answers as LoggedUser.
            await _courseData.RespondOpenRequestAsync(isReadyOnly ? CourseOpenType.ReadOnlyUser : CourseOpenType.LoggedUser, cancellationToken);
            // Stored last, after the remote calls succeed. If any await before this throws, the
            // repository keeps its previous value.
            SubmissionUDIdRepository.Instance.Set(udId); // ここでどうぞ

            return headline;
        }

        public async Task SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken)
        {
            await _courseData.SetSubmissionSuppressNameStateAsync(submissionNumber, hideAuthor, cancellationToken);
            // Changing name suppression resets the stored UDId to 0 instead of re-reading the open
            // list, unlike the expiry and message updates.
            SubmissionUDIdRepository.Instance.Set(0);
        }

        public async Task UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken)
        {
            await _courseData.UpdateRevealAnswerInSubmissionAsync(submissionNumber, revealAnswer, cancellationToken);
            // As with name suppression, the stored UDId is cleared to 0 rather than refreshed.
            SubmissionUDIdRepository.Instance.Set(0);
        }

        public async Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            var rv = new List<SubmittedDocumentInfo>();
            // Submitted documents are fetched before the open list is synced.
            var submittedList = await _courseData.ListSubmittedDocumentsAsync(submissionNumber, cancellationToken);

            var openList = await ListOpenSubmissionsAsync(_courseData.CurrentSubmission, cancellationToken);
            _courseData.SyncFromList(openList.BaseClock, openList.CurrentSubmissionTag);
            var udId = openList.UDId;
            await _courseData.RespondOpenRequestAsync(CourseOpenType.LoggedUser, cancellationToken);
            // Each document id is written while copying. The open-list UDId is written after the
            // loop, so that is the value left in the repository, even when the list is empty.
            foreach (var doc in submittedList)
            {
                rv.Add(doc);
                SubmissionUDIdRepository.Instance.Set(doc.DocumentInfo.DocumentId);
            }
            SubmissionUDIdRepository.Instance.Set(udId);
            return rv;
        }

        // 画面のロックとタブレット送信権限取り消し
        // ドキュメントの操作権限も取り消すが 13.2 でドキュメント権限を
        // 授受できるようになったら解除する
        // ドキュメント権限を授受したままロックした状態で
        // 再接続したクライアントはロックしてるのに操作できる状態になるが
        // 緊急性はないのでいずれ修正すればいい
        //
        // 以前の実装としては UpdateConductor にまとめられていたが
        // 属性操作 API には極力責任を持たせないようにする
        public Task LockScreenAsync(CancellationToken cancellationToken)
        {
            // A RemoteCourseId of 0 means the course has no server-side id. Locking is refused
            // then, rather than being sent with id 0.
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();
            return _userContext.LockScreenAsync(Course.RemoteCourseId, cancellationToken);
        }

        // 画面のロック解除
        // 直接 ContactCounter にシグナルを送信するが
        // 15.0 基準原則につき SynchronizationArgs を介すべき
        //
        // AccessControl を使わない事は変わらないため
        // 生徒側のフォアグラウンド状態と合致させるために引き続きイベントを使用
        //
        // 生徒アプリだと合致させるタイミングがない気がするけど
        // このまま AccessControl から変える訳には行かない……。
        //
        // 以前の実装としては UpdateConductor にまとめられていたが
        // 属性操作 API には極力責任を持たせないようにする
        public Task UnlockScreenAsync(CancellationToken cancellationToken)
        {
            // Same rule as locking: without a server-side course id, this throws instead of
            // calling the server.
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();
            return _userContext.UnlockScreenAsync(Course.RemoteCourseId, cancellationToken);
        }

        // タブレット送信権限取り消し・復帰
        //
        // 以前の実装としては UpdateConductor にまとめられていたが
        // 属性操作 API には極力責任を持たせないようにする
        public Task SetEnableTunnelAsync(bool isEnabled, CancellationToken cancellationToken)
        {
            // Same rule as locking: a server-side course id is required.
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();
            return _userContext.SetEnableTunnelAsync(Course.RemoteCourseId, isEnabled, cancellationToken);
        }

        // フォルダの中身を取得
        public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken)
        {
            return _userContext.TryGetMaterialBoxContentsAsync(folder, cancellationToken);
        }

        // 新しいフォルダを作る
        public Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken)
        {
            // DocumentGroup を作るので操作に関わらず属性はなんでも構わないけど……。
            return _userContext.AddMaterialBoxSubfolderAsync(toFolder, name, cancellationToken);
        }

        // フォルダ名を変える
        public Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken)
        {
            return _userContext.RenameMaterialBoxFolderAsync(documentGroupId, name, cancellationToken);
        }

        // フォルダを移動
        public Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.MoveMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        // フォルダを(移動を伴わない)コピー
        public Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.CopyMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        // フォルダを削除
        public Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            return _userContext.DeleteMaterialBoxFoldersAsync(documentGroupIds, cancellationToken);
        }

        // ファイルの名前を変える
        public Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken)
        {
            return _userContext.RenameMaterialBoxFileAsync(documentId, name, cancellationToken);
        }

        // ファイルを移動
        public Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.MoveMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
        }

        // ファイルを(移動を伴わない)コピー
        public Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.CopyMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
        }

        // ファイルを削除
        public Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            return _userContext.DeleteMaterialBoxFilesAsync(documentIds, cancellationToken);
        }

        /// <summary>
        /// 現在画面共有されているかどうかを判定します。
        /// 
        /// newest-meeting-screen-sharing が空の場合画面共有中ではありません。
        /// </summary>
        /// <returns>
        /// 現在の共有状態を判定する一意の文字列を返します。
        /// この文字列に差異が検出された場合 ScreenShraing の
        /// Start / Stop や差し替えと判定しても大丈夫です。
        /// </returns>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken)
        {
            // A null result from the check is mapped to an empty string. An empty string means no
            // sharing is active, so callers can compare states as strings without null checks.
            var shared = await _courseData.TryCheckSharingAsync(cancellationToken);
            return shared ?? "";
        }

        public async Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken)
        {
            await _courseData.ShareScreenAsync(data, true, cancellationToken);
        }

        public async Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken)
        {
            await _courseData.UpdateSharedScreenAsync(screenSharingId, data, cancellationToken);
        }

        public async Task EndScreenSharingAsync(CancellationToken cancellationToken)
        {
            // Sharing ends by sharing empty data. This matches the empty-string "not sharing"
            // state returned above.
            await _courseData.ShareScreenAsync("", false, cancellationToken);
        }

        public Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            return _userContext.PushDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The cast selects the IDocumentResolver implementation of the user context for this
            // overload.
            return ((IDocumentResolver)_userContext).TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return ((IDocumentResolver)_userContext).TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            return _userContext.TryGetDocumentAttachmentLayerSnapshotAsync(documentId, snapshotId, page, layerType, cancellationToken, progress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentThumbnailAsync(documentId, page, cancellationToken);
        }

        public Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentAnnotationThumbnailAsync(documentId, page, cancellationToken);
        }

        public ISignedInUser SignedInUser
        {
            // The signed-in user comes from the user context, not from the course data used for
            // the open-request type.
            get { return _userContext.SignedInUser; }
        }

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
        {
            return _userContext.CreateUserTemporaryFileAsync(extension, cancellationToken);
        }

        public async Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken)
        {
            var result = await _courseData.GetUserGroupDetailsAsync(cancellationToken);
            return result;
        }

        public async Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
        {
            var rv = await _courseData.TryUpdateCourseDataAsync(cancellationToken);
            return rv;
        }

        /// <summary>
        /// Timer tick handler. It returns early after disposal, because a tick already queued can
        /// still arrive once the session is torn down.
        /// </summary>
        private void OnSubmissionCountDownTick(object sender, object e)
        {
            if (_isDisposed)
                return;

            _courseData.UpdateSubmissionTime();
            // Raised on every tick so listeners can redraw the remaining time that
            // UpdateSubmissionTime has just recalculated.
            OpenSubmissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Failures of the attendance update are only logged. They are not rethrown, so one failed
        /// refresh does not stop the session.
        /// </summary>
        private void OnUpdateCourseAttendanceCompleted(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                Log.Warn(args.Exception);
            }
        }

        /// <summary>
        /// Timer start and stop are posted to the UI thread. The dispose check runs inside the
        /// posted action because the session may be disposed between posting and running.
        /// </summary>
        private void SyncSubmissionCountDownTimer()
        {
            UIThreadDispatcher.Post(() =>
            {
                if (_isDisposed)
                    return;

                // The countdown runs only while the course data reports an expiry. Otherwise it is
                // stopped, so ticks never keep firing for a submission with no deadline.
                if (_courseData.HasSubmissionExpiry)
                    _submittionCountDownTimer.Start();
                else
                    _submittionCountDownTimer.Stop();
            });
        }
    }
}
