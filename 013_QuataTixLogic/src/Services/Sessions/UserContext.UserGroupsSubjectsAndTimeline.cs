/*
 * Forwards course, user group, subject, document reply and timeline requests to
 * _remoteClientService, passing the signed-in user with each call. Most methods await a single
 * remote call and return its result unchanged. ReplyDocumentAsync is the exception: it first sends
 * a package holding only the document id. If the remote side answers that thumbnails are missing,
 * it builds those thumbnails locally, attaches them to the same package and sends it once more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザーデータのコンテキストを表します。
    /// </summary>
    public sealed partial class UserContext : IUserContext
    {
        /// <summary>
        /// Passes the course id and the signed-in user straight to the remote service.
        /// </summary>
        public async Task DeleteCourseAsync(long courseId, CancellationToken cancellationToken)
        {
            await _remoteClientService.DeleteCourseAsync(this._signedInUser, courseId, cancellationToken);
        }

        #region ユーザーグループの登録・削除

        /// <summary>
        /// 指定されたユーザーグループにおける科目名の候補の一覧を返します。
        /// </summary>
        public async Task<List<string>> ListSubjectSuggestionNamesAsync(long userGroupId, CancellationToken cancellationToken)
        {
            return await this._remoteClientService.ListSubjectSuggestionNamesAsycn(this._signedInUser, userGroupId, cancellationToken);
        }

        /// <summary>
        /// コードと照合したグループの情報を返します。
        /// </summary>
        public async Task<Models.Remote.RemoteUserGroup> GetUserGroupByCodeAsync(string groupCode, CancellationToken cancellationToken)
        {
            // The remote group is returned as received, with no local caching.
            var info = await this._remoteClientService.GetUserGroupByCodeAsync(this._signedInUser, groupCode, cancellationToken);
            return info;
        }

        /// <summary>
        /// グループへの参加をおこないます。
        /// </summary>
        public async Task JoinUserGroupAsync(long groupId, CancellationToken cancellationToken)
        {
            await this._remoteClientService.JoinUserGroupAsync(this._signedInUser, groupId, cancellationToken);
        }

        /// <summary>
        /// 指定されたユーザーグループを削除します。
        /// </summary>
        public async Task DeleteUserGroupAsync(long userGroupId, CancellationToken cancellationToken)
        {
            await this._remoteClientService.DeleteUserGroupAsync(this._signedInUser, userGroupId, cancellationToken);
        }

        /// <summary>
        /// 指定されたユーザーグループにおける利用者数を調べます。
        /// </summary>
        public async Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken)
        {
            return await this._remoteClientService.CountUsersInGroupAsync(this._signedInUser, userGroupId, cancellationToken);
        }

        public async Task LeaveSubjectAsync(long subjectId, CancellationToken cancellationToken)
        {
            await this._remoteClientService.LeaveSubjectAsync(this._signedInUser, subjectId, cancellationToken);
        }

        public async Task<Models.Remote.RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
        {
            return await this._remoteClientService.GetSameNameSubjectsAsync(this._signedInUser, targetUserGroupId, subjectName, cancellationToken);
        }

        #endregion

        public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var package = new Remote.ReplyDocumentPackage(documentId);

            // The first attempt sends no thumbnails at all, and success returns at once.
            try
            {
                await this._remoteClientService.ReplyDocumentAsync(this._signedInUser, package, cancellationToken, progress);
                return;
            }
            catch (Remote.ReplyDocumentThumbnailNotReadiedException ex)
            {
                // The document is only resolved on this path, because only the thumbnail-missing
                // answer needs the local document.
                var document = await this.TryResolveDocumentAsync(documentId, cancellationToken);
                if (document == null)
                    throw new NullReferenceException();

                {
                    var files = new List<IStorageFile>();
                    // Pages are taken in ascending order so that each list index equals its page
                    // index, with gaps padded by null. Example: pages {3, 1} become [null, t1,
                    // null, t3].
                    foreach (var pageIndex in ex.DocumentThumbnails.OrderBy(it => it))
                    {
                        for (var i = files.Count; i < pageIndex; i++) files.Add(null);

                        // The page index is cast to uint, and a fresh Progress object is passed,
                        // so thumbnail generation reports nothing to the caller's progress.
                        var thumbnail = await this.GetDocumentThumbnailFileAsync(document, DravoNia.UI.ThumbnailSize.Small, (uint)pageIndex,
                            false, cancellationToken, new Progress<AmountOfDataTransferred>());
                        files.Add(thumbnail);
                    }

                    // If no document pages were requested, the property stays unset rather than
                    // becoming an empty list.
                    if (files.Count > 0)
                        package.DocumentThumbnails = files;
                }

                {
                    // This block repeats the index-aligned padding of the block above, this time
                    // for the annotation pages the exception lists.
                    var files = new List<IStorageFile>();
                    foreach (var pageIndex in ex.AnnotationThumbnails.OrderBy(it => it))
                    {
                        for (var i = files.Count; i < pageIndex; i++) files.Add(null);

                        // Because the Try variant is used, any null it returns is stored in that
                        // page's slot just like padding.
                        var thumbnail = await this.TryGetDocumentAnnotationThumbnailFileAsync(document, DravoNia.UI.ThumbnailSize.Small, (uint)pageIndex,
                            false, cancellationToken, new Progress<AmountOfDataTransferred>());
                        files.Add(thumbnail);
                    }

                    if (files.Count > 0)
                        package.AnnotationThumbnails = files;
                }

                // The retry is outside the try block, so a second thumbnail-missing answer
                // propagates to the caller instead of looping.
                await this._remoteClientService.ReplyDocumentAsync(this._signedInUser, package, cancellationToken, progress);
            }
        }

        #region Timeline2

        /// <summary>
        /// The course id, queryId and queryAfter are handed to the remote service unchanged, and
        /// its Timeline2 is returned as received.
        /// </summary>
        public async Task<Models.Remote.Timeline2> ListTimelineEntriesAsync(long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            return await this._remoteClientService.ListTimelineEntriesAsync(this._signedInUser, courseId, queryId, queryAfter, cancellationToken);
        }

        /// <summary>
        /// The nullable count from the remote service is returned unchanged, so callers must handle
        /// null.
        /// </summary>
        public async Task<int?> TryCountUnreadTimelineEntriesAsync(long courseId, CancellationToken cancellationToken)
        {
            return await this._remoteClientService.TryCountUnreadTimelineEntriesAsync(this._signedInUser, courseId, cancellationToken);
        }
        #endregion
    }
}
