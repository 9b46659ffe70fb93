/*
 * Turns a remote activity record into the matching activity view model, resolving its people and
 * content through the note session first. A document activity loads its publisher, then its
 * shared-with users, then its prepared document, each awaited in turn with the same cancellation
 * token; a submission activity loads only its publisher. Both paths decide sent versus received by
 * checking the publisher against the session's current user.
 */
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    internal static class ActivityViewModelFactory
    {
        /// <summary>
        /// Sent when UserVerify matches the sender to the session's current user, otherwise
        /// Received.
        /// </summary>
        private static ActivityType ResolveActivityType(ICourseSession courseSession, RemoteUser sender)
        {
            if (UserVerify.IsCurrentUser(courseSession, sender))
            {
                return ActivityType.Sent;
            }
            else
            {
                return ActivityType.Received;
            }
        }

        /// <summary>
        /// documentPreviewFunc reaches only document view models and submissionPreviewFunc only
        /// submission ones; the other UI dependencies are passed straight through.
        /// </summary>
        public static async Task<IActivityViewModel> TryCreateViewModelAsync(IResourceLoader resourceLoader, DravoNia.UI.ISafeCommandFactory safeCommandFactory, DravoNia.Foundation.ChangedEventSource changedEventSource, DravoNia.UI.BooleanViewModel isSelecting, INoteSession noteSession, ICardClipViewModelFactory clipViewModelFactory, IRemoteActivity activity, System.Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc, System.Func<SubmissionTag, bool, Task> submissionPreviewFunc, CancellationToken cancellationToken)
        {
            var document = activity as RemoteDocumentActivity;
            if (document != null)
            {
                RemoteUser publisher;
                // A publisher id of 0 skips the lookup, leaving the sender null, and that null
                // sender still goes to ResolveActivityType.
                if (document.Publisher == 0)
                {
                    publisher = null;
                }
                else
                {
                    publisher = await noteSession.RetrieveUserAsync(document.Publisher, cancellationToken);
                }

                var sender = publisher;
                var activityType = ResolveActivityType(noteSession, sender);

                List<RemoteUser> sharedWith;
                // A null SharedWith stays null rather than becoming an empty list, so the view
                // model receives null in that case.
                if (document.SharedWith == null)
                {
                    sharedWith = null;
                }
                else
                {
                    sharedWith = await noteSession.RetrieveUsersAsync(document.SharedWith, cancellationToken);
                }

                var timestamp = document.Timestamp;
                // The document is prepared only after both user lookups finish, using the id,
                // extension and frame count as received.
                Document data = await noteSession.PrepareDocumentAsync(document.Id, document.Extension, document.FrameCount, cancellationToken);
                var attachment = document.Attachment;

                return new DocumentActivityViewModel(resourceLoader, safeCommandFactory, changedEventSource, isSelecting, noteSession, clipViewModelFactory, documentPreviewFunc, activityType, sender, sharedWith, timestamp, data, attachment, document.IsRead);
            }

            var submission = activity as RemoteSubmisionActivity;
            if (submission != null)
            {
                // The tag pairs the submission number with its message and is handed to the view
                // model alongside submissionPreviewFunc, whose first parameter takes this type.
                var tag = new SubmissionTag(submission.Number, submission.Message);

                RemoteUser publisher;
                // Same rule as for documents: id 0 skips the lookup and leaves the sender null.
                if (submission.Publisher == 0)
                {
                    publisher = null;
                }
                else
                {
                    publisher = await noteSession.RetrieveUserAsync(submission.Publisher, cancellationToken);
                }

                var sender = publisher;
                var activityType = ResolveActivityType(noteSession, sender);

                // Unlike the document path, no resource loader, note session or clip factory is
                // passed, and no shared-with users are loaded.
                return new SubmissionActivityViewModel(safeCommandFactory, changedEventSource, isSelecting, submissionPreviewFunc, activityType, sender, submission.Timestamp, tag, submission.IsActive, submission.HideAuthor);
            }

            // Any other activity type, including a null activity, fails both casts and ends here,
            // so callers get null.
            return null;
        }
    }
}
