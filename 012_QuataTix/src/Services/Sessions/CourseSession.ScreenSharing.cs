/*
 * A partial of the course session that routes submission lookups and screen-sharing calls to the
 * user context, each keyed by the course's remote id. A remote id of 0 means the course is not
 * linked remotely. Each method handles that case in its own way: queries return null or an empty
 * list, commands throw InvalidOperationException, and stopping does nothing. Submission details
 * are rebuilt locally by resolving each document and author, and for teachers, documents from
 * others that appear among recent submissions are flagged as new. The access-link lookup is the
 * only member here that skips the remote-id check.
 */
namespace QuataTix.Services.Sessions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.FileProperties;
    using DravoNia.Logging;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Documents;
    using QuataTix.Models.Local;
    using QuataTix.Models.Publishes;
    using QuataTix.Models.Remote;
    using QuataTix.Models.Submissions;
    using QuataTix.Services.Local;
    using QuataTix.Services.Remote;
    using Unity;

    public sealed partial class CourseSession : ICourseSession, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, IResourceResolver, IAssetResolver, DravoNia.Foundation.IAsyncDisposable, IRemoteNotificationCallback
    {
        /// <summary>
        /// Returns null for an unlinked course; otherwise each remote document is prepared locally
        /// and its author resolved one at a time, so the result keeps the remote document order.
        /// </summary>
        public async Task<SubmissionDetails> GetSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                return null;
            }

            var submissionDetails = await this._userContext.GetSubmissionDetailsAsync(this.Course.RemoteCourseId, submissionNumber, cancellationToken);
            // Capacity is preset to the remote document count, since every document becomes
            // exactly one entry.
            var documents = new List<SubmittedDocumentInfo>(submissionDetails.Documents.Count);
            foreach (var document in submissionDetails.Documents)
            {
                var doc = await this.PrepareDocumentAsync(document.Id, document.Extension, document.FrameCount, cancellationToken);
                var user = await this.RetrieveUserAsync(document.Author, cancellationToken);
                documents.Add(new SubmittedDocumentInfo(doc, document.Author, user, document.Timestamp, document.DirectUrl, document.DirectThumbnailUrls, document.DirectAnnoThumbnailUrls, document.ReplyStatus));
            }

            var signedInUser = this.SignedInUser;
            // Only a teacher's view gets new-item flags; for any other role every IsNewItem stays
            // as constructed.
            if (signedInUser.PersonalUser.Role == Role.Teacher)
            {
                // The last-check point is only read here and not advanced, so repeated calls
                // measure recency from the same stored point.
                var lastChecked = this._userContext.RestoreLastCheckSubmittedFilesAt(this.Course.RemoteCourseId);
                var recentEntries = await this._userContext.TryGetRecentlySubmittedFilesAsync(this.Course.RemoteCourseId, submissionNumber, lastChecked, cancellationToken);
                // A null result leaves every document unflagged instead of failing the whole
                // lookup.
                if (recentEntries != null)
                {
                    var id = signedInUser.PersonalUser.Id;
                    foreach (var document in documents)
                    {
                        // The teacher's own uploads are never flagged, and matching is by remote
                        // document id. For example, with teacher id 7, a document by author 9 with
                        // remote id 42 and a recent entry with DocumentId 42 is flagged, while the
                        // same match by author 7 is not.
                        if (document.AuthorId != id && recentEntries.Exists(entry => entry.DocumentId == document.Document.RemoteId))
                        {
                            document.IsNewItem = true;
                        }
                    }
                }
            }

            return new SubmissionDetails(submissionDetails.SubmissionMessage, submissionDetails.HideAuthor, submissionDetails.RevealAnswer, documents);
        }

        /// <summary>
        /// Null means either an unlinked course or whatever the user context's try-lookup yields,
        /// so callers cannot tell these two cases apart.
        /// </summary>
        public async Task<string> GetScreenSharingStateAsync(CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                return null;
            }

            return await this._userContext.TryGetCurrentScreenSharingStateAsync(this.Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Commands throw on an unlinked course rather than silently doing nothing.
        /// </summary>
        public async Task ShareScreenAsync(string data, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.ShareScreenAsync(this.Course.RemoteCourseId, data, cancellationToken);
        }

        /// <summary>
        /// Asks the user context to ensure a new sharing carrying the given data, as opposed to
        /// updating an existing one by id.
        /// </summary>
        public async Task EnsureAutoScreenSharingAsync(string data, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.EnsureNewScreenSharingAsync(this.Course.RemoteCourseId, data, cancellationToken);
        }

        /// <summary>
        /// Targets the existing sharing named by screenSharingId with new data.
        /// </summary>
        public async Task ShareAutoScreenSharingAsync(string screenSharingId, string data, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.UpdateSharedScreenAsync(this.Course.RemoteCourseId, screenSharingId, data, cancellationToken);
        }

        /// <summary>
        /// Unlike the other commands, this does nothing for an unlinked course instead of throwing.
        /// </summary>
        public async Task StopAutoScreenSharingAsync(CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId != 0)
            {
                await this._userContext.EndScreenSharingAsync(this.Course.RemoteCourseId, cancellationToken);
            }
        }

        /// <summary>
        /// Passes the cards, cancellation token and progress reporter straight through and returns
        /// the number the user context reports.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            return await this._userContext.UploadScreenSharingTemporaryDocumentAsync(this.Course.RemoteCourseId, cards, cancellationToken, progress);
        }

        /// <summary>
        /// Preparing and readied notifications are sent per screen id and go through separate
        /// calls.
        /// </summary>
        public async Task NotifyScreenSharingPreparingAsync(string screenId, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.NotifyScreenSharingPreparingAsync(this.Course.RemoteCourseId, screenId, cancellationToken);
        }

        public async Task NotifyScreenSharingReadiedAsync(string screenId, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.NotifyScreenSharingReadiedAsync(this.Course.RemoteCourseId, screenId, cancellationToken);
        }

        /// <summary>
        /// An unlinked course yields an empty list rather than null, so callers can enumerate
        /// without a null check.
        /// </summary>
        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(string screenSharingId, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                return new List<RemoteScreenSharingReadyState>();
            }

            return await this._userContext.GetScreenSharingReadiedUsersAsync(this.Course.RemoteCourseId, screenSharingId, cancellationToken);
        }

        /// <summary>
        /// Uses RemoteUserGroupId without checking it, then wraps the fetched code with the
        /// course's group id and name.
        /// </summary>
        public async Task<RemoteUserGroupEx> GetAccessLinkIdAsync(CancellationToken cancellationToken)
        {
            var linkId = await this._userContext.GetUserGroupCodeAsync(this.Course.RemoteUserGroupId, cancellationToken);
            return new RemoteUserGroupEx(this.Course.RemoteUserGroupId, this.Course.UserGroupName, linkId);
        }
    }
}
