using DravoNia.Foundation;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Question;
using QuataTix.Logic.Models.State;
using QuataTix.Logic.Services.Localization;
using QuataTix.Logic.Services.Navigation;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Logging;
using QuataTix.Logic.Models.State.Internal;
using QuataTix.Logic.Models.Notifications;
using QuataTix.Logic.Services.Notifications;
using QuataTix.Logic.Profile;
using QuataTix.Logic.Models.Progress.Internal;
using QuataTix.Logic.Ai;
#if QUATATIX_DESKTOP_LITE
using DravoNia.UI.Lite;
#elif QUATATIX_DX
using DravoNia.UI.DX;
#else
using DravoNia.UI.Desktop;
#endif

namespace QuataTix.Logic.Services.Remote
{
#pragma warning disable 1591

    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
#pragma warning restore

        static async Task<RemoteTimeline> PerseSubmissionTimelineAsync(ISignedInUserCore user, HttpResponseMessage response, long currentSubmissionNumber, CancellationToken cancellationToken)
        {
            var bodyString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(bodyString);
            var root = JsonObject.Parse(bodyString);
            var isOldest = root.SafeGetNamedBoolean("oldest");
            var timeline = root.SafeGetNamedArray("timeline", new JsonArray());
            var isDocumentAttachmentSupported = user.GetCapabilities().IsDocumentAttachmentSupported;

            Func<IJsonValue, IRemoteActivity> perseJsonValuerActivity = (entry) =>
            {
                var entryObject = entry.SafeGetObject(null);
                var timestemp = entryObject.SafeGetNamedDateTimeOffset("timestamp");
                if (isDocumentAttachmentSupported)
                {
                    var type = entryObject.SafeGetNamedString("type");
                    switch (type)
                    {
                        case "messsage":
                        case "message":
                            {
                                var submissionMessage = entryObject.SafeGetNamedString("submission_message");
                                var submissionNumber = entryObject.SafeGetNamedInt64("submission_number");
                                var submissionAuthorId = entryObject.SafeGetNamedInt64("submission_author_id");
                                return new RemoteSubmisionActivity(timestemp, submissionMessage, submissionNumber, submissionAuthorId, currentSubmissionNumber == submissionNumber, false);

                            }

                        case "submission":
                            {
                                var documentId = entryObject.SafeGetNamedInt64("document_id");
                                var documentExtension = entryObject.SafeGetNamedFileExtension("extension");
                                var documentAuthorId = entryObject.SafeGetNamedInt64("submission_author_id");
                                var documentPageCount = entryObject.SafeGetNamedInt32("page_count");
                                var isRead = entryObject.SafeGetNamedBoolean("is_read");
                                var attachmentSnapshot = entryObject.SafeGetNamedNullableInt64("attachment_snapshot");
                                var attachment = attachmentSnapshot.HasValue ?
                                                 DocumentAttachment.SnapshotAt(attachmentSnapshot.Value) :
                                                 DocumentAttachment.Static;
                                return new RemoteDocumentActivity(timestemp, documentId, documentExtension, documentPageCount, documentAuthorId, null, attachment, isRead);
                            }

                        case "distribution":
                            {
                                var documentId = entryObject.SafeGetNamedInt64("document_id");
                                var documentExtension = entryObject.SafeGetNamedFileExtension("extension");
                                var documentAuthorId = entryObject.SafeGetNamedInt64("document_author_id");
                                var documentPageCount = entryObject.SafeGetNamedInt32("page_count");
                                var isRead = entryObject.SafeGetNamedBoolean("is_read");
                                return new RemoteDocumentActivity(timestemp, documentId, documentExtension, documentPageCount, documentAuthorId,
                                                                  null, DocumentAttachment.Static, isRead);
                            }

                        case "comment":
                            {
                                var documentId = entryObject.SafeGetNamedInt64("document_id");
                                var documentExtension = entryObject.SafeGetNamedFileExtension("extension");
                                var documentPageCount = entryObject.SafeGetNamedInt32("page_count");
                                var isRead = entryObject.SafeGetNamedBoolean("is_read");
                                var studentId = entryObject.SafeGetNamedInt64("submission_author_id");
                                var attachmentSnapshot = entryObject.SafeGetNamedInt64("attachment_snapshot");
                                var attachement = DocumentAttachment.SnapshotAt(attachmentSnapshot);
                                return new RemoteDocumentActivity(timestemp, documentId, documentExtension, documentPageCount, studentId, null, attachement, isRead);
                            }

                        default:
                            return null;
                    }
                }
                else
                {
                    if (!entryObject.IsNamedNull("submission_number"))
                    {
                        if (!entryObject.IsNamedNull("document_id"))
                        {
                            var documentId = entryObject.SafeGetNamedInt64("document_id");
                            var documentExtension = entryObject.SafeGetNamedFileExtension("extension");
                            var documentAuthorId = entryObject.SafeGetNamedInt64("submission_author_id");
                            var documentPageCount = entryObject.SafeGetNamedInt32("page_count");
                            var isRead = entryObject.SafeGetNamedBoolean("is_read");
                            return new RemoteDocumentActivity(timestemp, documentId, documentExtension, documentPageCount, documentAuthorId,
                                                              null, DocumentAttachment.Static, isRead);
                        }
                        else
                        {
                            var submissionMessage = entryObject.SafeGetNamedString("submission_message");
                            var submissionNumber = entryObject.SafeGetNamedInt64("submission_number");
                            var submissionAuthorId = entryObject.SafeGetNamedInt64("submission_author_id");
                            return new RemoteSubmisionActivity(timestemp, submissionMessage, submissionNumber, submissionAuthorId, currentSubmissionNumber == submissionNumber, false);
                        }
                    }
                    else
                    {
                        var documentId = entryObject.SafeGetNamedInt64("document_id");
                        var documentExtension = entryObject.SafeGetNamedFileExtension("extension");
                        var documentAuthorId = entryObject.SafeGetNamedInt64("document_author_id");
                        var documentPageCount = entryObject.SafeGetNamedInt32("page_count");
                        var isRead = entryObject.SafeGetNamedBoolean("is_read");
                        return new RemoteDocumentActivity(timestemp, documentId, documentExtension, documentPageCount, documentAuthorId,
                                                          null, DocumentAttachment.Static, isRead);
                    }
                }
            };

            var t = new RemoteTimeline(isOldest, timeline.Select(perseJsonValuerActivity).Where(entry => entry != null));
            return t;
        }

        public async Task<RemoteTimeline> ListSubmissionTimelineAsync(ISignedInUserCore user, DateTimeOffset? beforeTimestamp, long courseId, CancellationToken cancellationToken, long currentSubmissionNumber)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = beforeTimestamp == null ?
                        ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/timeline?auth_token={0}", userToken.AuthToken, courseId) :
                        ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/timeline?auth_token={0}&before={2}", userToken.AuthToken, courseId, DateTimeToQueryString(beforeTimestamp.Value));
                return await _httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken);

            using (response)
            {
                EnsureSuccessStatusCode(response);
                var t = await PerseSubmissionTimelineAsync(user, response, currentSubmissionNumber, cancellationToken);
                return t;
            }
        }

        public async Task SetSubmissionSuppressNameStateAsync(ISignedInUserCore user, long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken)
        {
            try
            {
                var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var capabilities = userToken.GetCapabilities();
                    if (capabilities.IsSubmissionHideAuthorSupported == false)
                    {
                        throw new NotSupportedServerVersionApiException();
                    }

                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", courseId, submissionNumber);
                    var body = new HttpMultipartFormDataContent()
                    {
                        {new HttpStringContent(userToken.AuthToken), "auth_token"},
                        {new HttpStringContent(hideAuthor == true ? "true" : "false"), "hide_author"},
                    };

                    return await _httpClient.HookPatchAsync(uri, body, cancelToken);
                }, user, cancellationToken);

                using (response)
                {
                    EnsureSuccessStatusCode(response);
                    var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(text);
                }
            }
            catch (NotSupportedServerVersionApiException ex)
            {
                Log.Debug(ex);
            }
        }

        public async Task<RemoteSubmissionStateResult> RevealAnswerAsync(ISignedInUserCore user, long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", courseId, submissionNumber);
                var body = new HttpMultipartFormDataContent()
                {
                    {new HttpStringContent(userToken.AuthToken), "auth_token"},
                    {new HttpStringContent(revealAnswer.ToDescriptionForProtocol()), "reveal_answer"},
                };

                return await _httpClient.HookPatchAsync(uri, body, cancelToken);
            }, user, cancellationToken);

            using (response)
            {
                EnsureSuccessStatusCode(response);
                var bodyString = await response.Content.ReadAsStringAsync().AsTask();
                Log.Debug(bodyString);
                var root = JsonObject.Parse(bodyString);
                var s = PerseSubmissionStateResult(root);
                return s;
            }
        }

    }
}
