/*
 * Queues thumbnail regeneration for one page's extension or annotation layer, but only when the
 * signed-in user's capabilities support document attachments. It also runs a publisher loop for
 * one ticket type. The loop takes tickets from the shared publish queue and uploads each one
 * through a supplied function. Queue changes, progress and results are reported through the
 * background task event. Helpers build the annotation layer upload package and turn share
 * recipients into a share ticket.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Events.Assets;
    using QuataTix.Logic.Events.BackgroundTasks;
    using QuataTix.Logic.Exceptions;
    using QuataTix.Logic.Models.Assets;
    using QuataTix.Logic.Models.Cards;
    using QuataTix.Logic.Models.Cards.Gadgets;
    using QuataTix.Logic.Models.Courses;
    using QuataTix.Logic.Models.Documents;
    using QuataTix.Logic.Models.FileStorage;
    using QuataTix.Logic.Models.Notifications;
    using QuataTix.Logic.Models.Publishes;
    using QuataTix.Logic.Models.Remote;
    using QuataTix.Logic.Models.Users;
    using QuataTix.Logic.Services.Remote;
    using QuataTix.Logic.Services.Storages;
    using QuataTix.Logic.Services.Workbook;
    using QuataTix.Logic.Utilities;
    using Windows.Storage;
    using QuataTix.Logic.Extensions;
    using Windows.Data.Json;
    using DravoNia.Logging;
    using DravoNia.Series;
    using DravoNia.UI.Assets;
    using Windows.Storage.Streams;
    using Windows.Graphics.Display;

    public sealed partial class UserContext : IUserContext
    {
        #region Task for Thumbnail

        /// <summary>
        /// 拡張レイヤーのサムネイル再生成のタスクを行う。
        /// </summary>
        public async Task EnqueueExtensionLayerThumbnailTask(long documentId, int page, CancellationToken cancellationToken)
        {
            // The capability check comes before any queue work, so an unsupported user gets a
            // completed task and nothing is enqueued.
            var capabilities = this._signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported)
                return;

            // The key pairs document id and page with the layer type, which is the only difference
            // from the annotation variant below.
            await this._documentThumbnailUpdateKeyedQueue.EnqueueAsync(new DocumentAttachmentLayerKey(documentId, page, DocumentAttachmentLayerType.ExtensionLayer), keepOrder: 0, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// アノテーションレイヤーのサムネイル再生成のタスクを行う。
        /// </summary>
        public async Task EnqueueAnnotationLayerThumbnailTask(long documentId, int page, CancellationToken cancellationToken)
        {
            var capabilities = this._signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported)
                return;

            await this._documentThumbnailUpdateKeyedQueue.EnqueueAsync(new DocumentAttachmentLayerKey(documentId, page, DocumentAttachmentLayerType.AnnotationLayer), keepOrder: 0, cancellationToken: cancellationToken);
        }

        #endregion

        #region Publisher

        /// <summary>
        /// Returns the Task.Run task itself, so the caller observes the whole loop, which keeps
        /// processing tickets of this type until the token is cancelled or an exception escapes the
        /// inner handlers.
        /// </summary>
        private Task RunPublisherAsync<TTicket>(TicketType ticketType, CancellationToken cancellationToken, Func<TTicket, CancellationToken, IProgress<UploadProgressInfo>, Task> uploadFunc)
            where TTicket : ITicket
        {
            // Each progress report is published together with the queue count read at that moment,
            // so listeners see progress and backlog together.
            Action<UploadProgressInfo> progressHandler = info =>
            {
                this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, this._publishQueue.GetCount(ticketType), UploadState.Progress) { ProgressInfo = info });
            };

            return Task.Run(async () =>
            {
                Log.InfoFormat(Log.Current(), "[Start]Publisher for {0}", ticketType);
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        ITicket ticket;

                        #region Dequeue

                        // Dequeue sits outside the inner try blocks, so any exception it throws
                        // other than SignedOutException ends the loop and propagates to the
                        // returned task.
                        ticket = this._publishQueue.Dequeue(ticketType, cancellationToken);
                        try
                        {
                            // A ticket cancelled while it waited in the queue is reported as a
                            // cancelled completion and skipped without uploading.
                            if (ticket.IsCancellationRequested)
                            {
                                this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, this._publishQueue.GetCount(ticketType), UploadState.Completed) { IsCancelled = true });
                                continue;
                            }
                            this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, this._publishQueue.GetCount(ticketType), UploadState.Started));
                        }
                        finally
                        {
                            // The finally also runs on the continue above, so QueueChanged is
                            // published for skipped tickets as well as started ones.
                            this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticket.TicketType, this._publishQueue.GetCount(ticket.TicketType), UploadState.QueueChanged));
                        }

                        #endregion

                        #region Post to server

                        try
                        {
                            // Linking cts with the loop token lets the upload stop when either one
                            // is cancelled; cts itself is handed to the ticket's completion wait.
                            using (var cts = new CancellationTokenSource())
                            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, cancellationToken))
                            {
                                var completionTask = ticket.WaitForCompletionAndBypassCancellationAsync(cts);
                                var linkedCancellationToken = linkedCts.Token;
                                var actualTask = Task.Run(async () =>
                                {
                                    try
                                    {
                                        // The cast happens inside the upload task, so a ticket of
                                        // another type throws here and ends up in the general
                                        // catch below.
                                        await uploadFunc((TTicket)ticket, linkedCancellationToken, new Progress<UploadProgressInfo>(progressHandler));
                                        var message = ticket.GetSucceededMessage(this._resourceLoader);
                                        this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, this._publishQueue.GetCount(ticketType), UploadState.Completed) { SucceededMessage = message });
                                    }
                                    finally
                                    {
                                        // NotifyCompleted runs whether the upload succeeds or
                                        // throws.
                                        ticket.NotifyCompleted();
                                    }
                                }, linkedCancellationToken);
                                // No new ticket is dequeued until both the upload and the ticket's
                                // completion task finish; a failure from either one surfaces here.
                                await Task.WhenAll(actualTask, completionTask);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation from either task is reported as a cancelled completion,
                            // and the loop then rechecks its own token.
                            this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, this._publishQueue.GetCount(ticketType), UploadState.Completed) { IsCancelled = true });
                        }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                            // Any other failure is logged and reported with its exception, and the
                            // loop moves on to the next ticket.
                            this._backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, this._publishQueue.GetCount(ticketType), UploadState.Completed) { Exception = ex });
                        }

                        #endregion
                    }
                }
                catch (SignedOutException ex)
                {
                    // Signing out ends the publisher quietly, logging a warning instead of
                    // faulting the task.
                    Log.Warn(ex);
                }
                finally
                {
                    // The stop message is logged on every exit path, including cancellation and
                    // escaping exceptions.
                    Log.InfoFormat(Log.Current(), "[Stop]Publisher for {0}", ticketType);
                }
            });
        }

        /// <summary>
        /// Only the first list from ListAnnotationGadgets is used, and First throws if there is
        /// none. Entries are stored under their list positions, so for gadgets [a, null, c] only
        /// indexes 0 and 2 are added. A middle-size thumbnail of each drawn file's frame is
        /// fetched, and its progress reports go nowhere. Returns null when no gadget has a drawn
        /// file.
        /// </summary>
        private async Task<AnnotationLayerUploadPackage> CreateUploadAnnotationLayerPackage(CardClip document, CancellationToken cancellationToken)
        {
            //Prepare
            var package = new AnnotationLayerUploadPackage();
            var drawnGadgets = document.ListAnnotationGadgets().First();
            for (int gadgetIndex = 0; gadgetIndex < drawnGadgets.Count; gadgetIndex++)
            {
                var gadget = drawnGadgets[gadgetIndex];
                if (gadget?.DrawnFile == null)
                {
                    continue;
                }
                var thumbnailFile = await this.GetAssetThumbnailFileAsync(gadget.DrawnFile.Asset, ThumbnailSize.Middle, gadget.DrawnFile.FrameIndex, cancellationToken, new Progress<AmountOfDataTransferred>());
                package.Add(gadgetIndex, gadget.CanvasSize, thumbnailFile);
                gadget = null;
            }
            return package.Count > 0 ? package : null;

        }
        /// <summary>
        /// Recipient ids are serialized as a JSON number array, so ids 5 and 9 give "[5,9]" and an
        /// empty list gives "[]". The ticket is then passed to the ticket-based overload.
        /// </summary>
        private async Task UploadShareItemAsync(IEnumerable<RemoteUser> sendTo, long remoteCourseId, CardClip cardClip, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {

            //Prepare
            var users = new JsonArray();
            foreach (var user in sendTo)
            {
                var userid = JsonValue.CreateNumberValue(user.Id);
                users.Add(userid);
            }
            var ticket = new ShareTicket(remoteCourseId, cardClip, users.Stringify());
            await UploadShareItemAsync(ticket, cancellationToken, progress);
        }
        #endregion
    }
}
