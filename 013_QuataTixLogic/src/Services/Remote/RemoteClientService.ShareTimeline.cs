/*
 * Fetches a course's shared-file list and its combined timeline from the remote server and turns
 * the JSON replies into model objects. Both methods pass a request-building lambda to
 * RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token and hands
 * back the HTTP response. Each method checks the status with EnsureSuccessStatusCode before
 * reading the body. ListShareTimelineAsync leaves body parsing to PerseShareTimelineAsync.
 * ListTimelineEntriesAsync parses the body itself: it dispatches on each entry's type string to
 * one of four entry value kinds and tags each entry as sent or received by comparing its author id
 * with the signed-in user's id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.DataExchange;
using Windows.Data.Json;
using Windows.Networking;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Web.Http.Filters;
using System.Threading;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// 遠隔サーバー上の Teacher あるいは Adiministrator とのやりとりを行うためのサービスを提供します。
    /// <para>
    /// 遠隔サーバーに対する各種ネットワーク通信情報を持ち、ローカルのデータベースと通信したり、
    /// 遠隔サーバー上の遠隔 Assignment に対する操作を行ったりします。
    /// </para>
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// APPI を呼び同じように、共有用文書全体のリストを取得できます。
        /// </summary>
        public async Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The lambda only builds the URI and issues the GET, using the token passed in by
            // RunPersonalUserFunctionAsync. The response is disposed when the using block ends,
            // which is after parsing has finished.
            using (var httpResponse = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // A beforeId of 0 means no cursor, so the before parameter is left out. Any other
                // value, for example 120, becomes the third format argument and adds before=120 to
                // the query.
                var requestUri = beforeId == 0
                    ? ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/shared_files?auth_token={0}", userToken.AuthToken, courseId)
                    : ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/shared_files?auth_token={0}&before={2}", userToken.AuthToken, courseId, beforeId);

                return await this._httpClient.HookGetAsync(requestUri, cancelToken);
            }, user, cancellationToken))
            {
                // The status is checked before any body is read, so parsing only sees a response
                // that passed this check.
                this.EnsureSuccessStatusCode(httpResponse);
                // Parsing needs the user as well as the response, and the same cancellation token
                // is passed on.
                return await PerseShareTimelineAsync(user, httpResponse, cancellationToken);
            }
        }


        /// <summary>
        /// APPI を呼び同じように、提出ボックス内の Assignment を取得できます。
        /// </summary>
        public async Task<Timeline2> ListTimelineEntriesAsync(long courseId, long? queryId, bool? queryAfter, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var httpResponse = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                // Capabilities come from the token supplied for this call, so the check runs
                // before any URI is built. When quick sendback is unsupported, no request is sent
                // and NotSupportedServerVersionApiException is thrown instead.
                if (!capabilities.IsQuickSendbackSupported)
                {
                    throw new NotSupportedServerVersionApiException("Required server api version 12.");
                }

                // 1. 提出ボックスを読み込む
                var builder = new StringBuilder($"/api/courses/{courseId}/timeline_entries?auth_token={userToken.AuthToken}");
                // With no queryId, neither cursor is added. A queryAfter of null counts as false:
                // queryId 50 with queryAfter null appends before=50, and only an explicit true
                // gives after=50.
                if (queryId.HasValue)
                {
                    if (queryAfter ?? false)
                    {
                        builder.Append($"&after={queryId.Value}");
                    }
                    else
                    {
                        builder.Append($"&before={queryId.Value}");
                    }
                }
                // Unlike the shared-file call, the whole query string, including the token, is
                // formatted beforehand and passed with no extra format arguments.
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, builder.ToString());
                return await this._httpClient.HookGetAsync(requestUri, cancelToken);
            }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(httpResponse);

                // The local clock and the response's Date header are read together, right after
                // the status check and before the body is read, so the Timeline2 carries both
                // readings.
                var serverClock = new ServerClock(DateTimeOffset.Now, httpResponse.Headers.Date);

                // Each entry's author id is compared with this id to choose between Sended and
                // Recieved.
                var self = user.PersonalUser.Id;
                var json = await httpResponse.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);

                // Only the top-level entries array and read_position are used from the reply.
                var obj = JsonObject.Parse(json);
                var entries = obj.SafeGetNamedArray("entries");

                var result = new List<Timeline2Entry>();
                // A reply without an entries array yields an empty list rather than an error.
                // Array items that are not objects are skipped one at a time.
                if (entries != null)
                {
                    foreach (var token in entries)
                    {
                        var entryObj = token.SafeGetObject();
                        if (entryObj != null)
                        {
                            // Every entry kind reads its id, timestamp and type the same way, and
                            // a missing id becomes 0.
                            var entryId = entryObj.SafeGetNamedInt64("id", 0);
                            var timestamp = entryObj.SafeGetNamedDateTimeOffset("timestamp");
                            var type = entryObj.SafeGetNamedString("type");

                            // Only the four type strings below are handled. Any other type, or a
                            // missing one, matches no case and the entry is dropped without an
                            // error.
                            switch (type)
                            {
                                // 共有文書
                                case "share":
                                {
                                    var shareObj = entryObj.SafeGetNamedObject("share");
                                    var documentObj = shareObj.SafeGetNamedObject("document");
                                    var id = documentObj.SafeGetNamedInt64("id", 0);
                                    var extension = documentObj.SafeGetNamedString("extension");
                                    var pageCount = documentObj.SafeGetNamedInt32("page_count", 0);

                                    var authorObj = shareObj.SafeGetNamedObject("author");
                                    var authorId = authorObj.SafeGetNamedInt64("id", 0);
                                    var authorName = authorObj.SafeGetNamedString("display_name");

                                    // The author is removed from the recipient list: with author 7
                                    // and shared_with [7, 9, 12], sharedWithIds becomes [9, 12].
                                    // Values read with the default 0 are kept unless the author id
                                    // is also 0.
                                    var sharedWithArray = shareObj.SafeGetNamedArray("shared_with");
                                    var sharedWithIds = new List<long>();
                                    if (sharedWithArray != null)
                                    {
                                        foreach (var val in sharedWithArray)
                                        {
                                            var userid = val.SafeGetInt64(0);

                                            if (authorId != userid)
                                            {
                                                sharedWithIds.Add(userid);
                                            }
                                        }
                                    }

                                    // The entry is Sended if the signed-in user wrote the share
                                    // and Recieved otherwise. Each case below repeats the same
                                    // rule.
                                    var activityType = self == authorId ? ActivityType.Sended : ActivityType.Recieved;
                                    result.Add(new Timeline2Entry(entryId, timestamp, activityType, Timeline2EntryType.Share, new ShareTimeline2EntryValue(id, extension, pageCount, authorId, authorName, sharedWithIds)));
                                    break;
                                }

                                // 提出ボックス
                                case "assignment":
                                {
                                    var assignmentObj = entryObj.SafeGetNamedObject("assignment");
                                    var number = assignmentObj.SafeGetNamedInt64("submission_number", 0);
                                    var message = assignmentObj.SafeGetNamedString("message");
                                    // Expiry is read as nullable, so an assignment without one
                                    // keeps null instead of a default date.
                                    var expires = assignmentObj.SafeGetNamedNullableDateTimeOffset("expiry");

                                    var authorObj = assignmentObj.SafeGetNamedObject("author");
                                    var authorId = authorObj.SafeGetNamedInt64("id", 0);
                                    var authorName = authorObj.SafeGetNamedString("display_name");

                                    var activityType = self == authorId ? ActivityType.Sended : ActivityType.Recieved;
                                    result.Add(new Timeline2Entry(entryId, timestamp, activityType, Timeline2EntryType.Assignment, new AssignmentTimeline2EntryValue(number, message, expires, authorId, authorName)));
                                    break;
                                }

                                // 提出
                                case "submission":
                                {
                                    var submissionObj = entryObj.SafeGetNamedObject("submission");
                                    var documentObj = submissionObj.SafeGetNamedObject("document");
                                    var id = documentObj.SafeGetNamedInt64("id", 0);
                                    var extension = documentObj.SafeGetNamedString("extension");
                                    var pageCount = documentObj.SafeGetNamedInt32("page_count", 0);

                                    var authorObj = submissionObj.SafeGetNamedObject("author");
                                    var authorId = authorObj.SafeGetNamedInt64("id", 0);
                                    var authorName = authorObj.SafeGetNamedString("display_name");

                                    // Here the number and message are read from submission_number
                                    // and submission_message, and hide_author defaults to false
                                    // when absent.
                                    var sendbackNumber = submissionObj.SafeGetNamedInt64("submission_number", 0);
                                    var sendbackMessage = submissionObj.SafeGetNamedString("submission_message");
                                    var isSendbackHideAuthor = submissionObj.SafeGetNamedBoolean("hide_author", false);
                                    // For submissions the comment snapshot id stays nullable,
                                    // whereas the reply case below reads it with a default of 0.
                                    var sendbackCommentSnapshotId = submissionObj.SafeGetNamedNullableInt64("comment_snapshot_id");

                                    var activityType = self == authorId ? ActivityType.Sended : ActivityType.Recieved;
                                    result.Add(new Timeline2Entry(entryId, timestamp, activityType, Timeline2EntryType.Submission,
                                        new SubmissionTimeline2EntryValue(id, extension, pageCount, sendbackCommentSnapshotId, authorId, authorName, sendbackNumber, sendbackMessage, isSendbackHideAuthor)));
                                    
                                    break;
                                }

                                // 差し戻し
                                case "reply":
                                {
                                    // A reply has two authors. The reply's own author decides
                                    // Sended or Recieved, and the replied document's author is
                                    // read separately below.
                                    var replyObj = entryObj.SafeGetNamedObject("reply");
                                    var authorObj = replyObj.SafeGetNamedObject("author");
                                    var authorId = authorObj.SafeGetNamedInt64("id", 0);
                                    var authorName = authorObj.SafeGetNamedString("display_name");

                                    var commentSnapshotId = replyObj.SafeGetNamedInt64("comment_snapshot_id", 0);

                                    // The replied document is wrapped: its file details sit under
                                    // document, and its own author sits beside them under author.
                                    var documentWrapperObj = replyObj.SafeGetNamedObject("replied_document");
                                    var documentObj = documentWrapperObj.SafeGetNamedObject("document");
                                    var documentId = documentObj.SafeGetNamedInt64("id", 0);
                                    var documentExtension = documentObj.SafeGetNamedString("extension");
                                    var documentPageCount = documentObj.SafeGetNamedInt32("page_count", 0);

                                    var documentAuthorObj = documentWrapperObj.SafeGetNamedObject("author");
                                    var documentAuthorId = documentAuthorObj.SafeGetNamedInt64("id", 0);
                                    var documentAuthorName = documentAuthorObj.SafeGetNamedString("display_name");

                                    var replyNumber = replyObj.SafeGetNamedInt64("submission_number", 0);
                                    var replyMessage = replyObj.SafeGetNamedString("submission_message");
                                    var isReplyHideAuthor = replyObj.SafeGetNamedBoolean("hide_author", false);

                                    var activityType = self == authorId ? ActivityType.Sended : ActivityType.Recieved;
                                    result.Add(new Timeline2Entry(entryId, timestamp, activityType, Timeline2EntryType.Reply,
                                        new ReplyTimeline2EntryValue(authorId, authorName, documentId, documentExtension, documentPageCount, commentSnapshotId, documentAuthorId, documentAuthorName, replyNumber, replyMessage, isReplyHideAuthor)));
                                    
                                    break;
                                }
                            }
                        }
                    }
                }

                // A missing read_position gives 0.
                var readPosition = obj.SafeGetNamedInt64("read_position", 0);

                // Entries keep the order of the server's array, and nothing here sorts or
                // deduplicates them.
                return new Timeline2(serverClock, result, readPosition);
            }
        }
    }
}
