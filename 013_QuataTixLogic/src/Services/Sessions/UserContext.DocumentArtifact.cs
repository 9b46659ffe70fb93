/*
 * Downloads a remote document into a temporary file, turns it into a CardClip and records it
 * locally, in two overloads that share one path through RunDownloadAsync. Each overload creates
 * the temp file, downloads into it, takes any file extension from the Content-Disposition header,
 * deserializes the file, then stores it in the local database and document folder. The first
 * overload updates the caller's SubmittedDocumentInfo in place, while the second, which starts
 * from a remote ID alone, hands storage to StoreDocumentFileAsync. The temp file is detached only
 * after storage succeeds.
 */
using DravoNia.Foundation;
using DravoNia.Series.Models;
using DravoNia.Series.Services;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using DravoNia.UI.Sessions;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザーログン中のコンテキスト。
    /// ローカル・リモートデータサービス等との連携窓口としての役割を担う。
    /// </summary>
    /// 
    public sealed partial class UserContext  : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        /// <summary>
        /// ドキュメントのダウンロードを実行する。
        /// </summary>
        /// <param name="document">
        /// 公開先のドキュメント。
        /// リモートドキュメント識別子/拡張子以外のデータは無視されるので、識別子と拡張子は送る前に整合性を取ること。
        /// </param>
        /// <param name="downloadProgress">
        /// ダウンロードの進捗報告先。進捗報告を行わない場合はnullを指定する。
        /// </param>
        /// <param name="cancellationToken">
        /// 処理のキャンセル指示に使用するキャンセレーショントークン。
        /// </param>
        /// <returns>
        /// (導出先Task) ダウンロードが成功した場合はドキュメント本体(ドキュメント型が不明の場合はnull)を、失敗した場合は何かの例外を返す。
        /// </returns>
        public async Task<CardClip> GetDocumentArtifactAsync(SubmittedDocumentInfo document, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The whole sequence runs as one lambda inside RunDownloadAsync, which receives the
            // same cancellation token as each step inside it.
            return await RunDownloadAsync<CardClip>(async () =>
            {
                // The temp file takes the caller's current extension, which may differ from the
                // one the header later supplies.
                using (var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(document.Document.Extension, cancellationToken))
                {
                    // The response is written into tempFile.Ref, and downloadProgress may be null
                    // when no progress reporting is wanted.
                    using (var responseMetadata = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.RemoteId, tempFile.Ref, cancellationToken, downloadProgress))
                    {
                        // レスポンスヘッダに上書きすべき情報があれば上書きする。
                        string observedExtension;
                        // When the header has no usable extension, the caller's extension is kept
                        // unchanged.
                        if (responseMetadata.Headers.TryGetExtensionFromContentDisposition(out observedExtension))
                        {
                            // This changes the caller's own object, so the database row and the
                            // folder move below use the header's extension. For example, a
                            // document passed in as ".a" is stored as ".b" when the header says
                            // ".b".
                            document.Document.Extension = observedExtension;
                        }

                        // ダウンロードしたファイルをデシリアライズしてドキュメントを再現する。
                        var newDocument = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);
                        // FrameCount is set from the item count of the deserialized content, so
                        // the row written in the transaction reflects what was actually
                        // downloaded.
                        document.Document.FrameCount = newDocument.Count;

                        // ローカルデータベースを更新する。
                        using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var trans = await db.BeginTransactionAsync())
                        {
                            // コンテキストドキュメントが変更されているのでデータベースの対応している行を更新する。
                            await EnsureLocalDocumentAsync(db.Connection, document.Document);

                            // ローカルフォルダにファイルを移動する。
                            await _localDataRepository.MoveToDocumentFolderAsync(document.Document, tempFile.Ref, cancellationToken);

                            // 変更をコミットする。
                            await trans.CommitAsync();
                        }

                        // 処理の正常完了を宣言する。
                        tempFile.Detach();

                        // 読み込んだ内容を報告する。
                        return newDocument;
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// ドキュメントのダウンロードを実行する。
        /// </summary>
        /// <param name="documentRemoteId">
        /// リモートドキュメント識別子。
        /// </param>
        /// <param name="downloadProgress">
        /// ダウンロードの進捗報告先。進捗報告を行わない場合はnullを指定する。
        /// </param>
        /// <param name="cancellationToken">
        /// 処理のキャンセル指示に使用するキャンセレーショントークン。
        /// </param>
        /// <returns>
        /// (導出先Task) ダウンロードが成功した場合はドキュメント本体(ドキュメント型が不明の場合はnull)を、失敗した場合は何かの例外を返す。
        /// </returns>
        public async Task<CardClip> GetDocumentArtifactAsync(long documentRemoteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // A zero ID is rejected before any temp file is created or any request is sent.
            if (documentRemoteId == 0)
            {
                throw new ArgumentException();
            }

            // This uses the same RunDownloadAsync wrapper as the other overload, but storage goes
            // through StoreDocumentFileAsync instead of an inline transaction.
            return await RunDownloadAsync<CardClip>(async () =>
            {
                // まずダウンロードを行うために一時ファイルを作る。
                string documlExtension = null;
                // No document info exists yet, so the temp file is created with a null extension.
                using (var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(documlExtension, cancellationToken))
                {
                    // The server is asked for the document by its ID alone, using the signed-in
                    // user.
                    using (var responseMetadata = await _remoteClientService.DownloadDocumentAsync(_signedInUser, documentRemoteId, tempFile.Ref, cancellationToken, downloadProgress))
                    {
                        // レスポンスヘッダに上書きすべき拡張子情報があれば上書きする。
                        string observedExtension;
                        if (responseMetadata.Headers.TryGetExtensionFromContentDisposition(out observedExtension))
                        {
                            // Without this header value, documlExtension stays null and null is
                            // passed to StoreDocumentFileAsync as the extension.
                            documlExtension = observedExtension;
                        }

                        // ダウンロードしたファイルをデシリアライズしてドキュメントを再現する。
                        var newDocument = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);

                        // ローカルデータベースを更新する。
                        await StoreDocumentFileAsync(documentRemoteId, documlExtension, newDocument.Count, tempFile.Ref, cancellationToken);

                        // 処理の正常完了を宣言する。
                        tempFile.Detach();

                        // 読み込んだ内容を報告する。
                        return newDocument;
                    }
                }
            }, cancellationToken);
        }


    }
}
