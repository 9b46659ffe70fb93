/*
 * Carries out the course session's submission operations by forwarding each request to the user
 * context, keyed by the course's remote id, and mirrors some results into the course data held
 * locally. The methods that change name suppression, answer reveal or expiry do nothing when the
 * remote id is 0. Starting, editing, reopening or deleting a submission throws
 * InvalidOperationException in that case. Local course data is only written inside
 * _courseDataUpdater.RunAsync callbacks, which both the start methods and the recent-document
 * methods use. The document lists are built by resolving each remote entry through
 * GetDocumentAsync and, where needed, a user lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Responses;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, IRemoteNotificationCallback
    {
        async Task ICourseSession.SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken)
        {
            // A remote id of 0 turns the call into a no-op that completes normally rather than an
            // error.
            if (this.Course.RemoteCourseId != 0)
            {
                await this._userContext.SetSubmissionSuppressNameStateAsync(this.Course.RemoteCourseId, submissionNumber, hideAuthor, cancellationToken);
            }
        }

        async Task ICourseSession.UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId != 0)
            {
                await this._userContext.UpdateRevealAnswerInSubmissionAsync(this.Course.RemoteCourseId, submissionNumber, revealAnswer, cancellationToken);
            }
        }

        async Task ICourseSession.UpdateExpiryDateInSubmissionAsync(long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId != 0)
            {
                await this._userContext.UpdateExpiryDateInSubmissionAsync(this.Course.RemoteCourseId, submissionNumber, expiryDate, cancellationToken);
            }
        }

        async Task<NewSubmissionResult> ICourseSession.LegacyStartNewSubmissionAsync(string message, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                // Unlike the setters above, these operations treat a course without a remote id as
                // a caller error.
                throw new InvalidOperationException();
            }

            var result = await this._userContext.LegacyStartNewSubmissionAsync(this.Course.RemoteCourseId, message, cancellationToken);
            // The server assigns the submission number first, then the updater records it as the
            // current submission in local course data. The result is returned only after that
            // callback has been awaited.
            await this._courseDataUpdater.RunAsync(token =>
            {
                this._courseData.LegacyCurrentSubmission = new SubmissionTag(result.SubmissionNumber, result.SubmissionMessage);
            });
            return result;
        }

        async Task<NewSubmissionResult> ICourseSession.StartNewSubmissionAsync(string message, DateTimeOffset expiry, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            var result = await this._userContext.StartNewSubmissionAsync(this.Course.RemoteCourseId, message, expiry, cancellationToken);
            await this._courseDataUpdater.RunAsync(token =>
            {
                // Both start variants write the same LegacyCurrentSubmission field, so whichever
                // ran last decides the stored tag.
                this._courseData.LegacyCurrentSubmission = new SubmissionTag(result.SubmissionNumber, result.SubmissionMessage);
            });
            return result;
        }

        async Task ICourseSession.LegacyUpdateSubmissionMessageAsync(string message, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.LegacyUpdateSubmissionMessageAsync(this.Course.RemoteCourseId, message, cancellationToken);
        }

        async Task ICourseSession.UpdateSubmissionMessageAsync(long submissionNumber, string message, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.UpdateSubmissionMessageAsync(this.Course.RemoteCourseId, submissionNumber, message, cancellationToken);
        }

        async Task<long> ICourseSession.LegacyReOpenSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            // Returns the number reported by the user context and leaves local course data
            // untouched.
            return await this._userContext.LegacyReOpenSubmissionAsync(this.Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        async Task ICourseSession.DeleteSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0)
            {
                throw new InvalidOperationException();
            }

            await this._userContext.DeleteSubmissionAsync(this.Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        async Task<List<SubmittedDocumentInfo>> ICourseSession.GetSubmittedDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            var submittedDocuments = new List<SubmittedDocumentInfo>();

            var remoteSubmittedDocuments = await this._userContext.GetSubmittedDocuments(this.Course.RemoteCourseId, submissionNumber, cancellationToken);
            // A null reply yields an empty list.
            if (remoteSubmittedDocuments != null)
            {
                foreach (var entry in remoteSubmittedDocuments)
                {
                    var document = await this.GetDocumentAsync(entry.DocumentId, cancellationToken);
                    // Anonymous documents get a null user and no lookup. Otherwise the uploader is
                    // fetched for each document, one awaited call after another.
                    var user = document.IsAnnonymous ? null : await this._userContext.GetUserAsync(document.UploaderId, cancellationToken);
                    submittedDocuments.Add(new SubmittedDocumentInfo(document, entry.Revision, user));
                }
            }

            return submittedDocuments;
        }

        Task ICourseSession.FinishToUseRecentSubmittedDocumentAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken)
        {
            // Works only on the list cached in local course data, not on the server. It returns
            // false when no list is cached, and true otherwise, even when the document is not in
            // the list.
            var recents = this._courseData.RecentSubmittedDocuments;
            if (recents == null)
            {
                return Task.FromResult(false);
            }

            // Entries are matched by the document's remote id, and only the first match is
            // removed.
            var index = recents.FindIndex(entry => entry.DocumentId == document.Document.RemoteId);
            if (index != -1)
            {
                // The cached list is changed in place before the updater stores it back. The
                // RunAsync task is not awaited, so this method can return before that store
                // completes.
                recents.RemoveAt(index);
                this._courseDataUpdater.RunAsync(token =>
                {
                    this._courseData.RecentSubmittedDocuments = recents;
                });
            }

            return Task.FromResult(true);
        }

        async Task<List<SubmittedDocumentInfo>> ICourseSession.GetRecentSubmittedDocumentsAsync(bool isTeacher, CancellationToken cancellationToken)
        {
            var submitted = new List<SubmittedDocumentInfo>();

            var recents = await this._userContext.ReadRecentSubmittedDocumentsAsync(this.Course.RemoteCourseId, cancellationToken);
            if (recents != null)
            {
                // Only entries that resolve are collected here, and this list replaces the cache,
                // so entries whose document or user lookup threw drop out of it.
                var currents = new List<RecentSubmittedDocument>();
                foreach (var entry in recents)
                {
                    // ドキュメントかユーザーが削除されているかもしれないので、
                    // その場合は飛ばす。
                    try
                    {
                        var document = await this.GetDocumentAsync(entry.DocumentId, cancellationToken);
                        var user = await this._userContext.GetUserAsync(entry.UserId, cancellationToken);
                        submitted.Add(new SubmittedDocumentInfo(document, entry.Revision, user));
                        // Ids are taken from the resolved document and user objects rather than
                        // copied from the raw entry.
                        currents.Add(new RecentSubmittedDocument(document.RemoteId, entry.Revision, user.UserId));
                    }
                    catch
                    {
                        // 無視
                    }
                }

                // The cache is written when something resolved or when a list already exists. For
                // example, with 3 entries and 1 failing, the cache ends up holding 2. With none
                // resolved and an existing cache, the cache becomes an empty list. With none
                // resolved and no cache, it stays null.
                if (currents.Count > 0 || this._courseData.RecentSubmittedDocuments != null)
                {
                    await this._courseDataUpdater.RunAsync(token =>
                    {
                        this._courseData.RecentSubmittedDocuments = currents;
                    });
                }
            }

            // When the read returns null, the cache is left as it was and an empty list is
            // returned.
            return submitted;
        }
    }
}
