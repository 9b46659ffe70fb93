/*
 * Turns a remote activity record into a card-list view model by testing its runtime type: document
 * activities and submission activities each get their own view model, and any other type yields
 * null. Both branches resolve the publishing user through the note session and derive a Sent or
 * Received direction from that user. The document branch also loads the shared-with users and
 * prepares the document before building its view model. All lookups are awaited one after another
 * with the same cancellation token.
 */
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.DataExchange
{
    static class ActivityViewModelFactory
    {
        /// <summary>
        /// The direction rests only on UserVerify.IsCurrentUser. When the publisher id was 0, a
        /// null sender is passed in as it is.
        /// </summary>
        static ActivityType ResolveActivityType(ICourseSession courseSession, RemoteUser sender)
        {
            if (UserVerify.IsCurrentUser(courseSession, sender))
                return ActivityType.Sent;
            else
                return ActivityType.Received;
        }

        public static async Task<IActivityViewModel> TryCreateViewModelAsync(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            INoteSession noteSession,
            ICardClipViewModelFactory clipViewModelFactory,
            IRemoteActivity activity,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc,
            Func<SubmissionTag, bool, Task> submissionPreviewFunc,
            CancellationToken cancellationToken)
        {
            {
                var item = activity as RemoteDocumentActivity;
                if (item != null)
                {
                    // A publisher id of 0 skips the lookup, so the view model receives a null
                    // sender.
                    var sender = item.Publisher == 0 ? null : await noteSession.RetrieveUserAsync(item.Publisher, cancellationToken);
                    var activityType = ResolveActivityType(noteSession, sender);

                    // A null SharedWith list stays null here rather than becoming an empty list.
                    // The awaits run in order (sender, shared users, then the document), so a
                    // cancellation or failure in any of them ends the whole call without a view
                    // model.
                    List<RemoteUser> sharedWidth = item.SharedWith == null ? null : await noteSession.RetrieveUsersAsync(item.SharedWith, cancellationToken);
                    var timeStamp = item.Timestamp;
                    var document = await noteSession.PrepareDocumentAsync(item.Id, item.Extension, item.FrameCount, cancellationToken);
                    var attachment = item.Attachment;
                    return new DocumentActivityViewModel(resourceLoader, safeCommandFactory,
                        noteSession, clipViewModelFactory, documentPreviewFunc,
                        activityType, sender, sharedWidth, timeStamp,
                        document, attachment,
                        item.IsRead);
                }
            }
            {
                // This is reached only when the activity was not a RemoteDocumentActivity, because
                // the first matching branch returns.
                var item = activity as RemoteSubmisionActivity;
                if (item != null)
                {
                    // The submission is identified by its number together with its message, packed
                    // into the tag that the preview callback later receives.
                    var tag = new SubmissionTag(item.Number, item.Message);
                    var sender = item.Publisher == 0 ? null : await noteSession.RetrieveUserAsync(item.Publisher, cancellationToken);
                    var activityType = ResolveActivityType(noteSession, sender);
                    return new SubmissionActivityViewModel(
                        safeCommandFactory, submissionPreviewFunc,
                        activityType, sender, item.Timestamp,
                        tag,
                        item.IsActive,
                        item.HideAuthor);
                }
            }
            // This is the result for unrecognised activity types and also for a null activity,
            // since `as` on null fails both type tests.
            return null;
        }
    }
}
