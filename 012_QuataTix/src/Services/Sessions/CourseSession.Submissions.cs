/*
 * Runs submission operations for the session's course through _userContext, keyed by
 * Course.RemoteCourseId. A remote id of 0 means the course has no remote counterpart: the expiry
 * update does nothing, listing returns an empty list, details return null, and every other method
 * throws InvalidOperationException. Both start methods also store the new submission as
 * LegacyCurrentSubmission through _courseDataUpdater. Listing and details turn remote document
 * records into SubmittedDocumentInfo objects, and for teachers they flag documents from other
 * users that appear in the recently submitted files since the stored last-check time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, IAsyncDisposable, IRemoteNotificationCallback
    {
        public async Task UpdateExpiryDateInSubmissionAsync(long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken)
        {
            // This is the only write here that quietly skips a course with no remote id instead of
            // throwing.
            if (Course.RemoteCourseId != 0)
            {
                await _userContext.UpdateExpiryDateInSubmissionAsync(Course.RemoteCourseId, submissionNumber, expiryDate, cancellationToken);
            }
        }

        public async Task<NewSubmissionResult> StartNewSubmissionAsync(string message, DateTimeOffset expiry, CancellationToken cancellationToken)
        {
            // The guard throws before any remote call is made.
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            var result = await _userContext.StartNewSubmissionAsync(Course.RemoteCourseId, message, expiry, cancellationToken);
            // The new submission is stored locally only after the remote call returns. If the call
            // throws, LegacyCurrentSubmission keeps its old value.
            await _courseDataUpdater.RunAsync(() => _courseData.LegacyCurrentSubmission = new SubmissionTag(result.SubmissionNumber, result.SubmissionMessage));
            return result;
        }

        [Obsolete]
        public async Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(string message, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            var result = await _userContext.LegacyStartNewSubmissionAsync(Course.RemoteCourseId, message, cancellationToken);
            // This updates the local current submission in the same way as
            // StartNewSubmissionAsync.
            await _courseDataUpdater.RunAsync(() => _courseData.LegacyCurrentSubmission = new SubmissionTag(result.SubmissionNumber, result.SubmissionMessage));
            return result;
        }

        public async Task UpdateSubmissionMessageAsync(long submissionNumber, string message, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            await _userContext.UpdateSubmissionMessageAsync(Course.RemoteCourseId, submissionNumber, message, cancellationToken);
        }

        [Obsolete]
        public async Task LegacyUpdateSubmissionMessageAsync(string message, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            await _userContext.LegacyUpdateSubmissionMessageAsync(Course.RemoteCourseId, message, cancellationToken);
        }

        [Obsolete]
        public async Task<long> LegacyReOpenSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            // The submission number from the remote call is returned unchanged.
            return await _userContext.LegacyReOpenSubmissionAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        public async Task DeleteSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            await _userContext.DeleteSubmissionAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        public async Task<List<SubmittedDocumentInfo>> ListSubmittedDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0)
            {
                // A course without a remote id gives an empty list, so callers need no exception
                // handling here.
                return new List<SubmittedDocumentInfo>();
            }
            var results = await _userContext.ListSubmitDocumentsAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
            // The capacity is set to the remote result count, since each record produces one
            // entry.
            var documents = new List<SubmittedDocumentInfo>(results.Count);
            foreach (var result in results)
            {
                // Each record is prepared and its author fetched one after another, so the output
                // keeps the remote order. Every record costs two awaited calls.
                var document = await PrepareDocumentAsync(result.Id, result.Extension, result.FrameCount, cancellationToken);
                var author = await RetrieveUserAsync(result.Author, cancellationToken);
                documents.Add(new SubmittedDocumentInfo(document, result.Author, author, result.Timestamp, result.DirectUrl, result.DirectThumbnailUrls, result.DirectAnnoThumbnailUrls, result.ReplyStatus));
            }
            var signedInUser = SignedInUser;
            // Only teachers get new-item flags. For other roles IsNewItem is never set here.
            if (signedInUser.PersonalUser.Role == Role.Teacher)
            {
                // The cut-off comes from a time stored per course. This method reads it but does
                // not advance it.
                var lastCheckedAt = _userContext.RestoreLastCheckSubmittedFilesAt(Course.RemoteCourseId);
                var recentDocuments = await _userContext.TryGetRecentlySubmittedFilesAsync(Course.RemoteCourseId, submissionNumber, lastCheckedAt, cancellationToken);
                // A null result means no documents are flagged at all, while the list is still
                // returned.
                if (recentDocuments != null)
                {
                    var userId = signedInUser.PersonalUser.Id;
                    foreach (var document in documents)
                    {
                        // A teacher's own documents are never flagged as new.
                        if (document.AuthorId == userId) continue;
                        // Documents are matched by remote id. For example, a document with
                        // RemoteId 42 from another user is flagged if any recent entry has
                        // DocumentId 42. Exists does a linear scan for each document.
                        if (recentDocuments.Exists(entry => entry.DocumentId == document.Document.RemoteId))
                        {
                            document.IsNewItem = true;
                        }
                    }
                }
            }
            return documents;
        }

        public async Task<SubmissionDetails> RetrieveSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            // Unlike the list method, this returns null, so callers must check for it.
            if (Course.RemoteCourseId == 0) return null;
            var details = await _userContext.GetSubmissionDetailsAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
            var documents = new List<SubmittedDocumentInfo>(details.Documents.Count);
            // Records are converted exactly as in ListSubmittedDocumentsAsync: prepared document
            // plus resolved author, in remote order.
            foreach (var result in details.Documents)
            {
                var document = await PrepareDocumentAsync(result.Id, result.Extension, result.FrameCount, cancellationToken);
                var author = await RetrieveUserAsync(result.Author, cancellationToken);
                documents.Add(new SubmittedDocumentInfo(document, result.Author, author, result.Timestamp, result.DirectUrl, result.DirectThumbnailUrls, result.DirectAnnoThumbnailUrls, result.ReplyStatus));
            }
            var signedInUser = SignedInUser;
            // This is the same teacher-only new-item marking as in ListSubmittedDocumentsAsync,
            // using the same stored cut-off.
            if (signedInUser.PersonalUser.Role == Role.Teacher)
            {
                var lastCheckedAt = _userContext.RestoreLastCheckSubmittedFilesAt(Course.RemoteCourseId);
                var recentDocuments = await _userContext.TryGetRecentlySubmittedFilesAsync(Course.RemoteCourseId, submissionNumber, lastCheckedAt, cancellationToken);
                if (recentDocuments != null)
                {
                    var userId = signedInUser.PersonalUser.Id;
                    foreach (var document in documents)
                    {
                        if (document.AuthorId == userId) continue;
                        if (recentDocuments.Exists(entry => entry.DocumentId == document.Document.RemoteId))
                        {
                            document.IsNewItem = true;
                        }
                    }
                }
            }
            // The message, author hiding and answer reveal pass through unchanged; only the
            // documents are replaced with prepared ones.
            return new SubmissionDetails(details.SubmissionMessage, details.HideAuthor, details.RevealAnswer, documents);
        }
    }
}
