/*
 * Publishes a course's cards and relays screen-sharing and user-group queries for the signed-in
 * user. PublishAsync builds document data from the cards, uploads its assets, serializes the
 * document and writes a PDF into one temporary file, then uploads that file for the course. The
 * screen-sharing and group listing methods pass straight through to the remote client with the
 * signed-in user. The subject queries first refresh courses remotely and then read the local
 * database while holding its connection lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Database;
using DravoNia.UI.Faye;
using DravoNia.UI.Remote;
using DravoNia.UI.Storage;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Bundles;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Extensions;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Requests;
using QuataTix.Logic.Services.Files;
using QuataTix.Logic.Services.Local;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// Contains user data.
    /// </summary>
    public sealed partial class UserContext
        : IUserContext
    {
        public async Task<long> PublishAsync(
            IProgress<UploadProgressInfo> progress,
            CancellationToken cancellationToken,
            long courseId,
            IEnumerable<ICard> cards
            )
        {
            // Assets are grouped and uploaded before the file is written, and their progress is
            // reported through OnPublishProgresses rather than straight to the caller's progress.
            var document = this.CreateDocumentData(cards);
            var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(document, cancellationToken);
            await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
                    OnPublishProgresses(progress, info)
                ));

            // アップロード
            return await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async disposables =>
            {
                // ダウンロードファイル名
                var fileName = string.Format("{0}.pdf", DateTime.Now.ToString("yyyyMMddhhmm"));

                // The temporary file is tracked in the disposables of the surrounding scope and is
                // reopened for reading by path for the upload.
                var filePath = this.CreateTemporaryFilePath(SerializeFileExtension);
                await Task.Run(() =>
                {
                    var file = this.CreateTemporaryFile(filePath);
                    disposables.Add(file);
                    using (var stream = file.OpenForWrite())
                    using (var creator = Creator.Create(WritingLanguage.Japanese))
                    {
                        // The serialized document is written uncompressed, and the PDF creator
                        // then writes into the same open stream.
                        _documentSerializer.SerializeDocument(stream, document.ToBundle(), compressed: false);
                        creator.MakePdf(stream, this);
                    }

                });

                // The method's result is the value this upload call returns.
                return await _remoteClientService.UploadCoursePdfFileAsync(
                    _signedInUser.SignedTokenString,
                    courseId,
                    fileName,
                    this.OpenTemporaryFileForRead(filePath),
                    cancellationToken
                    );
            });


        }

        public async Task<List<RemoteScreenSharingReadyState>> ListScreenSharingReadiedUsersAsync(long courseId, string screenSharingId, CancellationToken cancellationToken)
        {
            return await _remoteClientService.GetScreenSharingReadiedUsersAsync(_signedInUser, courseId, screenSharingId, cancellationToken);
        }

        public async Task NotifyPublishedAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await _remoteClientService.NotifyScreenSharingPreparingAsync(_signedInUser, courseId, screenId, cancellationToken);
        }

        public async Task NotifyThisViewReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await _remoteClientService.NotifyScreenSharingReadiedAsync(_signedInUser, courseId, screenId, cancellationToken);
        }

        public async Task<List<RemoteUserGroup>> ListUserGroupsAsync(CancellationToken cancellationToken)
        {
            return await _remoteClientService.ListUserGroupsAsync(_signedInUser, cancellationToken);
        }

        public async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            // Both course refreshes finish before the lock is taken, so the local query reads the
            // updated data and the lock is held only for the query.
            await UpdateCoursesForTeacherAsync(cancellationToken: cancellationToken);
            await UpdateCoursesInSchoolAsync(cancellationToken: cancellationToken);

            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await handle.Connection.ListNotOwnSubjectsByUserGroupAsync(_signedInUser, userGroup);
            }
        }

        /// <summary>
        /// Uses the handle it is given and takes no lock itself, so the caller supplies the
        /// connection for every per-subject query.
        /// </summary>
        public static async Task<List<KeyValuePair<LocalSubject, string>>> AddNicknameToSubject(IEnumerable<LocalSubject> subjects, SQLiteConnectionHandle handle)
        {
            var result = new List<KeyValuePair<LocalSubject, string>>();
            foreach (var subject in subjects)
            {
                // ユーザーグループ名
                var userGroups = await handle.Connection.ListUserGroupsBySubjectAsync(subject);
                // Group names are joined in query order, for example "A" and "B" give "A, B". A
                // subject with no groups gets an empty string.
                var nickname = string.Join(", ", userGroups.Select(entry => entry.Name));
                result.Add(new KeyValuePair<LocalSubject, string>(subject, nickname));
            }

            // Sorting compares the joined names with the current culture, so empty names sort
            // ahead of non-empty ones.
            result.Sort((left, right) => string.Compare(left.Value, right.Value, StringComparison.CurrentCulture));
            return result;
        }

        public async Task<List<LocalUserGroup>> ListSubjectsByUserGroupAsync(CancellationToken cancellationToken, long subjectId)
        {
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // Returns the user groups linked to subjectId. The cast selects the overload that
                // takes an ISignedInUser.
                return await handle.Connection.ListUserGroupsBySubjectAsync((ISignedInUser)_signedInUser, subjectId);
            }
        }
    }
}
