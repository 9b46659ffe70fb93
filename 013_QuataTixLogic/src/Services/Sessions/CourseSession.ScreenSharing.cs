/*
 * Lists submitted documents, fetches submission details and drives screen sharing for the
 * session's course, passing Course.RemoteCourseId to _userContext on every remote call. A
 * RemoteCourseId of 0 short-circuits each method: listing returns an empty list, details and
 * sharing state return null, ending a share returns silently, and starting, ensuring, updating or
 * uploading throws InvalidOperationException. Both submission methods build SubmittedDocumentInfo
 * items the same way, resolving each entry's document and author in turn. For a teacher, they then
 * flag as new those items that appear in the recently submitted files since the stored last-check
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Windows.Storage;
using Microsoft.Practices.Prism.PubSubEvents;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Course;
using QuataTix.Logic.Services.Organizer;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class CourseSession
        : ICourseSession,
          IResourceResolver,
          IAssetResolver,
          ISignedInToken,
          IDocumentResolver,
          ICourseUserGroupWatcher,
          DravoNia.Foundation.IAsyncDisposable,
          IRemoteNotificationCallback
    {
        /// <summary>
        /// Returns one SubmittedDocumentInfo per remote entry, in the order the remote list gives
        /// them.
        /// </summary>
        public async Task<List<SubmittedDocumentInfo>> ListSubmittedDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            // With no remote course there is nothing to query, so callers get an empty list rather
            // than null.
            if (Course.RemoteCourseId == 0)
                return new List<SubmittedDocumentInfo>();

            var source = await _userContext.ListSubmitDocumentsAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);

            var documents = new List<SubmittedDocumentInfo>(source.Count);
            foreach (var entry in source) {
                // Each entry's document and author are awaited one after another, not in parallel,
                // so a cancellation or failure part way stops the whole listing.
                var doc = await PrepareDocumentAsync(entry.Id, entry.Extension, entry.FrameCount, cancellationToken);
                var user = await RetrieveUserAsync(entry.Author, cancellationToken);

                documents.Add(new SubmittedDocumentInfo(doc, entry.Author, user, entry.Timestamp, entry.DirectUrl, entry.DirectThumbnailUrls, entry.DirectAnnoThumbnailUrls));
            }

            var signedInUser = SignedInUser;
            // Only teachers get new-item flags; for other roles every IsNewItem keeps the value it
            // was constructed with.
            if (signedInUser.PersonalUser.Role == Role.Teacher) {
                // The last-check time is read here but not updated, so repeated calls with no new
                // check time flag the same items again.
                var lastCheckAt = _userContext.RestoreLastCheckSubmittedFilesAt(Course.RemoteCourseId);
                var recentSubmittedDocuments = await _userContext.TryGetRecentlySubmittedFilesAsync(Course.RemoteCourseId, submissionNumber, lastCheckAt, cancellationToken);
                // A null result means no recent-file information, and no item is flagged.
                if (recentSubmittedDocuments != null) {
                    var signedInUserId = signedInUser.PersonalUser.Id;
                    foreach (var document in documents) {
                        // A teacher's own uploads are never flagged. For example, with signed-in
                        // id 5, documents by authors 5 and 7, and a recent list holding both
                        // document ids, only author 7's item is flagged.
                        if (document.AuthorId != signedInUserId && recentSubmittedDocuments.Exists(entry => entry.DocumentId == document.Document.RemoteId)) {
                            document.IsNewItem = true;
                        }
                    }
                }
            }
            return documents;
        }

        /// <summary>
        /// Same resolve-and-flag steps as ListSubmittedDocumentsAsync, but the documents come from
        /// the details response and are wrapped with its message and visibility settings.
        /// </summary>
        public async Task<SubmissionDetails> GetSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) {
                // Unlike the listing method, a missing remote course yields null here, so callers
                // must check for it.
                return null;
            }

            var details = await _userContext.GetSubmissionDetailsAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);

            var documents = new List<SubmittedDocumentInfo>(details.Documents.Count);
            foreach (var entry in details.Documents) {
                var doc = await PrepareDocumentAsync(entry.Id, entry.Extension, entry.FrameCount, cancellationToken);
                var user = await RetrieveUserAsync(entry.Author, cancellationToken);

                documents.Add(new SubmittedDocumentInfo(doc, entry.Author, user, entry.Timestamp, entry.DirectUrl, entry.DirectThumbnailUrls, entry.DirectAnnoThumbnailUrls));
            }

            var signedInUser = SignedInUser;
            if (signedInUser.PersonalUser.Role == Role.Teacher) {
                var lastCheckAt = _userContext.RestoreLastCheckSubmittedFilesAt(Course.RemoteCourseId);
                var recentSubmittedDocuments = await _userContext.TryGetRecentlySubmittedFilesAsync(Course.RemoteCourseId, submissionNumber, lastCheckAt, cancellationToken);
                if (recentSubmittedDocuments != null) {
                    var signedInUserId = signedInUser.PersonalUser.Id;
                    foreach (var document in documents) {
                        if (document.AuthorId != signedInUserId && recentSubmittedDocuments.Exists(entry => entry.DocumentId == document.Document.RemoteId)) {
                            document.IsNewItem = true;
                        }
                    }
                }
            }
            return new SubmissionDetails(details.SubmissionMessage, details.HideAuthor, details.RevealAnswer, documents);
        }

        /// <summary>
        /// Returns the remote sharing state as an opaque string, or null when the course has no
        /// remote id.
        /// </summary>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) {
                return null;
            }

            return await _userContext.TryGetCurrentScreenSharingStateAsync(Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Sharing requires a remote course, so a RemoteCourseId of 0 is treated as a caller error
        /// and throws.
        /// </summary>
        public async Task ShareScreenAsync(string data, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) {
                throw new InvalidOperationException();
            }

            await _userContext.ShareScreenAsync(Course.RemoteCourseId, data, cancellationToken);
        }

        public async Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) {
                throw new InvalidOperationException();
            }

            await _userContext.EnsureNewScreenSharingAsync(Course.RemoteCourseId, data, cancellationToken);
        }

        /// <summary>
        /// The screenSharingId selects which share receives the new data within the course.
        /// </summary>
        public async Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) {
                throw new InvalidOperationException();
            }

            await _userContext.UpdateSharedScreenAsync(Course.RemoteCourseId, screenSharingId, data, cancellationToken);
        }

        /// <summary>
        /// Ending is tolerant: with no remote course there is no share to end, so the call returns
        /// instead of throwing.
        /// </summary>
        public async Task EndScreenSharingAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) {
                return;
            }

            await _userContext.EndScreenSharingAsync(Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Returns the long value produced by the upload; progress reports pass straight through to
        /// _userContext.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            if (Course.RemoteCourseId == 0) {
                throw new InvalidOperationException();
            }

            return await _userContext.UploadScreenSharingTemporaryDocumentAsync(Course.RemoteCourseId, cards, cancellationToken, progress);
        }
    }
}
