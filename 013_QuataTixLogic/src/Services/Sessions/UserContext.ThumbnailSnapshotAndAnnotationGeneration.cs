/*
 * Returns a thumbnail snapshot file for a document, reusing a locally stored file when one matches
 * and otherwise downloading one. A download goes into a user temporary file. The document and
 * thumbnail records are then ensured inside one local database transaction, and the file is moved
 * into the thumbnail snapshot folder. After the commit the temporary file is detached and
 * returned. A separate private helper asks the remote service for an annotation thumbnail
 * generation number; it logs any failure other than cancellation and reports it as null. Both
 * paths use the signed-in user and the remote client service.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.System;
using Windows.UI.Core;
using Microsoft.Practices.Prism.PubSubEvents;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Services.Documents;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.Assets;
using QuataTix.Logic.Services.Resources;
using QuataTix.Logic.Services.Syncs;
using Windows.Storage;
using System.Threading;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services.Tracking;
using QuataTix.Logic.Services.DravoNiaPasteboard;
using QuataTix.Logic.Services.Purchases;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// サインイン中のユーザーのサービスファサードです。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// ドキュメントのサムネイルスナップショットファイルをダウンロードします。
        /// </summary>
        /// <param name="document">
        /// サムネイルスナップショットを所属するドキュメントのメタデータです。
        /// </param>
        /// <param name="snapshotId">
        /// ダウンロードしたいドキュメントのサムネイルスナップショットを一意に識別する ID です。
        /// </param>
        /// <param name="size">
        /// ダウンロードするサムネイルのサイズです。
        /// </param>
        /// <param name="frameIndex">
        /// ダウンロードするサムネイルの複数枚ある SVG のパスのうち、何枚目のパスを指定するかを示します。
        /// </param>
        /// <param name="downloadProgress">
        /// ダウンロードの進捗を通知する先となるオブジェクトです。
        /// </param>
        /// <param name="cancellationToken">
        /// キャンセル要求を通知する先となるオブジェクトです。
        /// </param>
        /// <returns>
        /// このメソッドが返す Task は、ドキュメントのサムネイルのダウンロード、および保存が完了するとき、またはダウンロード処理が中断されたときに、状態が WaitingForActivation に遷移します。
        /// Result に対するアクセスは、Task の状態が RanToComplete の場合のみ行ってください。
        /// ダウンロードしたサムネイルファイルが返されます。
        /// </returns>
        /// <exception cref="WebException">
        /// HTTP 接続に関連する、あるいは HTTP/サーバー内部に関連する問題が発生したときにスローされます。
        /// Status プロパティで発生した問題の種類を示します。
        /// まれに AuthenticationException がスローされることもあります。
        /// </exception>
        /// <exception cref="InvalidDataException">
        /// ダウンロードに必要な情報が読み取れなかったときにスローされます。
        /// 既にドキュメントが削除されているとき、サーバー側で読み取り処理に失敗した場合にスローされます。
        /// 読み取り処理に失敗した場合、HTTP 接続は切断されます。
        /// </exception>
        public async Task<StorageFile> DownloadDocumentThumbnailSnapshotAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The whole lookup-or-download sequence is passed to RunDownloadAsync as a delegate
            // along with the caller's token, and whatever that delegate returns is what this
            // method returns.
            return await RunDownloadAsync(async () =>
            {
                // 一致するサムネイルスナップショットを取得します。
                var storageFile = await this.FindDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken) as StorageFile;
                // The lookup result is cast with as, so a non-StorageFile result is treated like a
                // miss and triggers a fresh download; a real hit returns before any temporary
                // file, network request or database lock is taken.
                if (storageFile != null)
                {
                    // 一致するサムネイルスナップショットを返して終了します。
                    return storageFile;
                }

                // 新規にサムネイルスナップショットファイルを作成するために、一時ファイルの取得を試みます。
                // ここで取得する一時ファイルは主にドキュメントスナップショットのダウンロードを目的として取得します。
                // サムネイルスナップショットは、ドキュメントスナップショットのダウンロードと、ローカルへの保存に成功した場合のみ
                // ここで生成した一時ファイルの所有権を放棄して、呼び出し元に返します。
                string thumbnailExtension = null;
                // Leaving this block by any exception, whether from the download, the database
                // work or the move, disposes the temporary file. Only the Detach call at the end
                // keeps it for the caller, and that call is reached only after the commit.
                using (var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync())
                {
                    // ドキュメントスナップショットをダウンロードして、一時ファイルに保存します。
                    // ドキュメントスナップショットの拡張子を取得できた場合は、
                    // ローカルに保存する時の拡張子も合わせてドキュメントスナップショットと同じものを使います。
                    using (var response = await this._remoteClientService.DownloadDocumentThumbnailSnapshotAsync(this._signedInUser, document.RemoteId, snapshotId, size, frameIndex, tempFile.Ref, cancellationToken, downloadProgress))
                    {
                        // The extension stays null unless the response headers supply one, and
                        // that same value, null or not, is used both for the thumbnail record and
                        // for the moved file's name.
                        string responseFileExtension;
                        // The response is disposed before the database lock is requested, so the
                        // connection is never held while data is still being transferred.
                        if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out responseFileExtension))
                        {
                            // Example: if Content-Disposition yields an extension, that extension
                            // is reused both for the local thumbnail record and for the file in
                            // the snapshot folder.
                            thumbnailExtension = responseFileExtension;
                        }
                    }

                    // 必要なローカルデータベースが存在していることを保証し、
                    // ドキュメントスナップショットのコンテナーフォルダーに、スナップショットファイルを保存します。
                    using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (var transaction = await connection.BeginTransactionAsync())
                    {
                        // ダウンロードした一時ファイルに対応しているドキュメント情報がローカルストレージで存在していないなら、作成する。
                        // 読み取り専用であるため、常に最新情報に更新する記法はしない。（上書きはしない）
                        await this.EnsureLocalDocumentAsync(connection.Connection, document);
                        // ダウンロードした一時ファイルに対応しているドキュメントのサムネイル情報がローカルストレージで存在していないなら、作成する。
                        await this.EnsureLocalDocumentSnapshotThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId);

                        // ドキュメントのサムネイルスナップショットフォルダーに一時ファイルを移動します。
                        await this._localDataRepository.MoveToDocumentThumbnailSnapshotFolderAsync(document, snapshotId, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

                        // 上記でローカルストレージに登録したドキュメント情報を、データベースに書き込みます。
                        await transaction.CommitAsync();
                        // 成功した場合は、サムネイルの保存に使用している一時ファイルの所有権を放棄して、成功したサムネイルスナップショットを返します。

                        return tempFile.Detach();
                    }
                }
            }, cancellationToken);
        }
        /// <summary>
        /// Yields the server's generation number for one annotation thumbnail frame, or null when
        /// it cannot be fetched; callers must read null as unknown rather than as a generation
        /// value.
        /// </summary>
        private async Task<long?> TryGetDocumentAnnotationThumbnailGenerationAsync(long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            try
            {
                // The signed-in user from this context is sent with the request, and the
                // documentId parameter is forwarded as given, so it must be the identifier the
                // remote service expects.
                var generation = await this._remoteClientService.GetDocumentAnnotationThumbnailGenerationAsync(this._signedInUser, documentId, thumbnailSize, index, cancellationToken);
                return generation;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown instead of logged, so a cancelled caller stops rather
                // than receiving null as though the server had failed; TaskCanceledException is
                // also caught here because it derives from OperationCanceledException.
                throw;
            }
            catch (Exception e)
            {
                // このメソッドで処理する対象のサムネイル情報は取得できなくても大きな影響はない。
                // そのため、失敗しても処理を止めないように失敗を握りつぶす。
                DravoNia.Logging.Log.Warn(e);
                // Every other exception type, network or data alike, ends here after a warning is
                // logged, so this method never surfaces those failures to its caller.
                return default(long?);
            }
        }
    }
}
