/*
 * Lets the signed-in user leave a subject, look up same-named subjects, list timeline entries and
 * count unread ones, each by passing the stored _signedInUser and the caller's arguments to
 * _remoteClientService. Replying to a document first flushes the pending thumbnail-update queue
 * and then sends a package that holds only the document id. If the remote side reports that
 * thumbnails are not ready, thumbnails for each page and its annotations are built locally at
 * medium size. They are attached to the same package, which is then sent once more.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.UI;
using Microsoft.Graphics.Canvas;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
        : IAsyncDisposable
        , IUserContext
        , IUserTemporaryFileFactory
        , ISignedInToken
        , IResourceResolver
        , IAssetResolver
        , IDocumentResolver
        , IDocumentPublisher
    {
        #region 外部機能(教室、教材)

        public async Task LeaveSubjectAsync(long subjectId, CancellationToken cancellationToken)
        {
            await _remoteClientService.LeaveSubjectAsync(_signedInUser, subjectId, cancellationToken);
        }

        public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
        {
            return await _remoteClientService.GetSameNameSubjectsAsync(_signedInUser, targetUserGroupId, subjectName, cancellationToken);
        }

        #endregion

        #region 外部機能(ドキュメント)

        /// <summary>
        /// サムネイル用ドキュメントファイルの送信準備をして返答します。
        /// </summary>
        public async Task ReplyDocumentWithThumbnailsAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            ///
            /// 権限は ListTimelineEntriesAsync で確認済みです。
            ///

            ///
            /// サムネイルファイルの送信準備をして、給仕係に返答します。
            /// 給仕係は、ここで用意したすべてのファイルを、配送係にて転送するようにします。
            ///

            var package = new ReplyDocumentPackage(documentId);

            ///
            /// (重要) TransaferFile クラスを使って確定用ファイルを作らせて送信した際に、
            /// サーバーからダウンロード時に整合性チェックに失敗する」トラブルが発生しました。
            /// このため、ドキュメントサムネイルは別の方法で用意することにしました。
            ///

            await this._documentThumbnailUpdateKeyedQueue.FlushAsync(cancellationToken);

            /// ※ ReplyDocument では原本エラーは発生しないため
            /// ドキュメントサムネイルが未生成エラーが出たときのみサムネイルの再生成を
            /// 行うようにしました。
            try
            {
                // The first send carries only the document id, because the thumbnail lists on the
                // package are filled in only on the retry path below.
                await _remoteClientService.ReplyDocumentAsync(_signedInUser, package, cancellationToken, progress);
            }
            catch (ReplyDocumentThumbnailNotReadiedException)
            {
                ///
                /// 一部のサムネイルファイルが生成できていない場合、
                /// サムネイルをその場で生成してみて、送信するようにしてみます。
                /// (良し悪しはあります。)
                /// 

                /// 1ページ1ページのサムネイルを作って再送信します。
                /// ※ 発生確率が高ければ、ユーザーに負担が分かるような演出を入れようかと思いましたが、
                ///    リリース候補の時点でその様子がなかった ≒ リリース候補者にはまず発生しなかったため、
                ///    トラブルに対しては知らないフリをすることにしました

                {
                    // A missing document is turned into an exception here, since the retry needs
                    // its frame count to build thumbnails.
                    Document document = await TryResolveDocumentAsync(documentId, cancellationToken);
                    if (null == document)
                    {
                        throw new NullReferenceException();
                    }
                    var documentThumbnails = new List<IStorageFile>();
                    var annotationThumbnails = new List<IStorageFile>();
                    // One thumbnail pair is made per frame. For example, a document with 3 frames
                    // yields pages 0, 1 and 2, so both lists end with 3 entries in page order and
                    // stay index-aligned.
                    for (int pageIndex = 0, frameCount = document.FrameCount; pageIndex < frameCount; pageIndex++)
                    {
                        // A fresh Progress object is passed, so the work for each page is not
                        // reported through the caller's progress; only the final send reports
                        // through it.
                        StorageFile documentThumbnail = await GetDocumentThumbnailFileAsync(document, ThumbnailSize.Medium, (uint)pageIndex, isImmutable: false, cancellationToken, new Progress<AmountOfDataTransferred>());
                        documentThumbnails.Add(documentThumbnail);

                        // The result is added as returned, so whatever the Try call yields for a
                        // page keeps that page's slot in annotationThumbnails.
                        StorageFile annotationThumbnail = await TryGetDocumentAnnotationThumbnailFileAsync(document, ThumbnailSize.Medium, (uint)pageIndex, isImmutable: false, cancellationToken, new Progress<AmountOfDataTransferred>());
                        annotationThumbnails.Add(annotationThumbnail);
                    }
                    package.DocumentThumbnails = documentThumbnails;
                    package.AnnotationThumbnails = annotationThumbnails;
                    // This second send is not wrapped, so a repeated thumbnail-not-ready failure,
                    // or any other error, reaches the caller.
                    await _remoteClientService.ReplyDocumentAsync(_signedInUser, package, cancellationToken, progress);
                }
            }
        }

        public async Task<Timeline2> ListTimelineEntriesAsync(
            long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            // queryId and queryAfter are passed through unchanged; the remote client decides how
            // null values select timeline entries.
            return await _remoteClientService.ListTimelineEntriesAsync(_signedInUser, courseId, queryId, queryAfter, cancellationToken);
        }

        public async Task<int?> TryCountUnreadTimelineEntriesAsync(long courseId, CancellationToken cancellationToken)
        {
            return await _remoteClientService.TryCountUnreadTimelineEntriesAsync(_signedInUser, courseId, cancellationToken);
        }

        #endregion
    }
}
