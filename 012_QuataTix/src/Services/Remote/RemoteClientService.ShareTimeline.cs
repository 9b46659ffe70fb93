/*
 * Fetches a course's timeline from the sync server in two shapes and turns the JSON body into
 * model objects. ListShareTimelineAsync builds a shared_files request and sends it through
 * RunPersonalUserFunctionAsync with the user's token. It checks the status and passes the open
 * response to PerseShareTimelineAsync for parsing. ListTimelineEntriesAsync first requires the
 * quick-sendback capability, then requests timeline_entries and parses the four entry kinds
 * inline, adding the server clock and the read position. Both share _httpClient and
 * EnsureSuccessStatusCode, and both read the body inside the using block that disposes the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Faye;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Models.Documents;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// 동기화 API 호출을 비동기로 제공합니다.
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// <para>共有ファイルリストのタイムラインを取得します。</para>
        /// <para>Gets share files.</para>
        /// </summary>
        /// <param name="beforeId">エントリのID。0の場合は最新を取得。 Gets the entries older than this ID. if 0, gets latest entries.</param>
        /// <param name="courseId">リストを取得するコースのID。 Gets entries of the course with this ID.</param>
        /// <param name="user">取得処理の実行者。 The user of this method.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>タイムラインエントリの情報群。 Timeline information.</returns>
        public async Task<RemoteTimeline> ListShareTimelineAsync(ISignedInUserCore user, long courseId, long beforeId, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;

            // The request is built inside the lambda, so the URI uses the token and cancellation
            // token that RunPersonalUserFunctionAsync supplies rather than values captured here.
            using (response = await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // A beforeId of 0 leaves out the before parameter and asks for the newest
                        // page. The format arguments fill {0} with the token, {1} with the course
                        // and {2} with beforeId. For example, course 5 with beforeId 120 yields
                        // "/api/courses/5/shared_files?auth_token=…&before=120".
                        var uri = (beforeId == 0) ?
                            ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                            "/api/courses/{1}/shared_files?auth_token={0}", userToken.AuthToken, courseId) :
                            ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                    "/api/courses/{1}/shared_files?auth_token={0}&before={2}", userToken.AuthToken, courseId, beforeId);
                        return await _httpClient.HookGetAsync(uri, cancelToken);
                    },
                    user,
                    cancellationToken))
            {
                // The status is checked before the body is touched, so a failed response goes to
                // EnsureSuccessStatusCode rather than reaching the parser.
                this.EnsureSuccessStatusCode(response);
                // The parse is awaited inside the using block because it still reads the response
                // content.
                return await PerseShareTimelineAsync(user, response, cancellationToken);
            }
        }

        /// <summary>
        /// Reads the body as text, observing cancellation, and logs the raw JSON at debug level
        /// before parsing it. A missing "oldest" counts as false, and a missing "documents" array
        /// yields an empty timeline.
        /// </summary>
        static async Task<RemoteTimeline> PerseShareTimelineAsync(ISignedInUserCore user, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(s);
            var json = JsonObject.Parse(s);
            var oldest = json.SafeGetNamedBoolean("oldest", false);
            // The Select is deferred, so nothing in the lambda runs until the sequence is
            // enumerated. Each enumeration parses the documents again, using the captured user and
            // JSON.
            IEnumerable<RemoteDocumentActivity> acts =
                json.SafeGetNamedArray("documents", new JsonArray())
                    .Select(v =>
                    {
                        var document = v.SafeGetObject();
                        var self = user.PersonalUser.Id;
                        // The signed-in user comes first in the recipients; the others keep the
                        // server's order.
                        var sharedWith = document.SafeGetNamedArray("shared_with").Select(value => value.SafeGetInt64()).OrderByDescending(value => value == self);
                        // With self 7 and shared_with [3, 7, 9], sharedWith enumerates as [7, 3,
                        // 9]. It also stays lazy, unlike the ToList used for share entries further
                        // down. Every activity here gets DocumentAttachment.Static.
                        return new RemoteDocumentActivity(document.SafeGetNamedDateTimeOffset("timestamp"), document.SafeGetNamedInt64("id"), document.SafeGetNamedFileExtension("extension"),
                            document.SafeGetNamedInt32("page_count"), document.SafeGetNamedInt64("author_id"), sharedWith, DocumentAttachment.Static, document.SafeGetNamedBoolean("is_read"));
                    });

            return new RemoteTimeline(oldest, acts);
        }

        /// <summary>
        ///     <para>タイムラインエントリを指定したIDの前後で返します。</para>
        ///     <para>Gets timeline entries before or after the entry with the given ID if it has.</para>
        /// </summary>
        /// <param name="courseId">リストを取得するコースのID。 Gets entries of the course with this ID.</param>
        /// <param name="queryId">エントリのID。nullの場合は最新を取得。 The ID of the entry. if null, gets latest entries.</param>
        /// <param name="queryAfter">trueの場合はIDより新しいエントリを取得。 If true, gets the entries newer than the ID.</param>
        /// <param name="user">取得処理の実行者。 The user of this method.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>タイムラインエントリの情報群。 Timeline information.</returns>
        /// <exception cref="NotSupportedServerVersionApiException">サーバAPIバージョン12が必要です。Required server api version 12.</exception>
        public async Task<Timeline2> ListTimelineEntriesAsync(ISignedInUserCore user, long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            // The result is a Timeline2 carrying typed entries, a server clock and a read
            // position, unlike the flat document list above.
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // The capability check runs inside the lambda, so an unsupported server fails
                    // with NotSupportedServerVersionApiException before any request is sent.
                    var capabilities = userToken.GetCapabilities();
                    if (!capabilities.IsQuickSendbackSupported)
                    {
                        throw new NotSupportedServerVersionApiException("Required server api version 12.");
                    }
                    // Here string.Format fills the path itself, with {0} as the course and {1} as
                    // the token, so the URI builder receives a finished path with no extra
                    // arguments. Course 5 with queryId 40 and queryAfter true gives
                    // "/api/courses/5/timeline_entries?auth_token=…&after=40".
                    var path = new StringBuilder(string.Format("/api/courses/{0}/timeline_entries?auth_token={1}", courseId, userToken.AuthToken));
                    if (queryId.HasValue)
                    {
                        // A null queryAfter counts as false and pages backwards with before. When
                        // queryId is null, queryAfter is ignored and the newest entries come back.
                        if (queryAfter ?? false)
                        {
                            path.Append(string.Format("&after={0}", queryId.Value));
                        }
                        else
                        {
                            path.Append(string.Format("&before={0}", queryId.Value));
                        }
                    }
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, path.ToString());
                    // This is the same HookGetAsync call as in ListShareTimelineAsync, written in
                    // static-call form.
                    return await HttpAccessExtension.HookGetAsync(_httpClient, uri, cancelToken);
                }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                // The clock pairs the local time with the response's Date header, both taken before
                // the body is read.
                var serverClock = new ServerClock(DateTimeOffset.Now, response.Headers.Date);
                var self = user.PersonalUser.Id;
                // The body is read only after the status check and after the clock has been
                // captured.
                var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(s);
                var json = JsonObject.Parse(s);
                var entries = new List<Timeline2Entry>();
                // Items that are not objects, and entry types other than these four, are skipped.
                foreach (var item in json.SafeGetNamedArray("entries", new JsonArray()))
                {
                    var entry = item.SafeGetObject();
                    if (entry == null)
                    {
                        continue;
                    }
                    var type = entry.SafeGetNamedString("type");
                    if (type != "share" && type != "assignment" && type != "submission" && type != "reply")
                    {
                        continue;
                    }
                    // The type string doubles as the name of the property holding the payload, so
                    // a "reply" entry reads its data from the "reply" object.
                    var value = entry.SafeGetNamedObject(type);
                    var author = value.SafeGetNamedObject("author");
                    // A missing author id becomes 0 and is then compared with the signed-in user's
                    // id to set the entry's direction.
                    var authorId = author.SafeGetNamedInt64("id", 0);
                    var authorName = author.SafeGetNamedString("display_name");
                    // The document is read for every type, but only share and submission use it.
                    // Reply takes its document from replied_document instead.
                    var document = value.SafeGetNamedObject("document");
                    ITimeline2EntryValue entryValue;
                    Timeline2EntryType entryType;
                    switch (type)
                    {
                        case "share":
                            // With authorId 3 and shared_with [3, 8, 9], the recipients become [8,
                            // 9]. ToList materialises them now, while the JSON is at hand. Missing
                            // ids read as 0.
                            entryType = Timeline2EntryType.Share;
                            // The author is left out of the recipients, which keep the server's order.
                            entryValue = new ShareTimeline2EntryValue(document.SafeGetNamedInt64("id", 0), document.SafeGetNamedString("extension"), document.SafeGetNamedInt32("page_count", 0),
                                authorId, authorName, value.SafeGetNamedArray("shared_with", new JsonArray()).Select(v => v.SafeGetInt64(0)).Where(id => id != authorId).ToList());
                            break;
                        case "assignment":
                            entryType = Timeline2EntryType.Assignment;
                            // Expiry is read as nullable, so an assignment without one passes null
                            // rather than a default date.
                            entryValue = new AssignmentTimeline2EntryValue(value.SafeGetNamedInt64("submission_number", 0), value.SafeGetNamedString("message"),
                                value.SafeGetNamedNullableDateTimeOffset("expiry"), authorId, authorName);
                            break;
                        case "submission":
                            entryType = Timeline2EntryType.Submission;
                            // The comment_snapshot_id is nullable here, whereas the reply branch
                            // defaults a missing one to 0. submission_number, submission_message
                            // and hide_author are read from the entry value, not from the
                            // document.
                            entryValue = new SubmissionTimeline2EntryValue(document.SafeGetNamedInt64("id", 0), document.SafeGetNamedString("extension"), document.SafeGetNamedInt32("page_count", 0),
                                value.SafeGetNamedNullableInt64("comment_snapshot_id"), authorId, authorName, value.SafeGetNamedInt64("submission_number", 0),
                                value.SafeGetNamedString("submission_message"), value.SafeGetNamedBoolean("hide_author", false));
                            break;
                        case "reply":
                            entryType = Timeline2EntryType.Reply;
                            // A reply nests the answered document and its author under
                            // replied_document. authorId and authorName describe whoever replied,
                            // while repliedAuthor describes the author of the original document.
                            var replied = value.SafeGetNamedObject("replied_document");
                            var repliedDocument = replied.SafeGetNamedObject("document");
                            var repliedAuthor = replied.SafeGetNamedObject("author");
                            entryValue = new ReplyTimeline2EntryValue(authorId, authorName, repliedDocument.SafeGetNamedInt64("id", 0), repliedDocument.SafeGetNamedString("extension"),
                                repliedDocument.SafeGetNamedInt32("page_count", 0), value.SafeGetNamedInt64("comment_snapshot_id", 0), repliedAuthor.SafeGetNamedInt64("id", 0),
                                repliedAuthor.SafeGetNamedString("display_name"), value.SafeGetNamedInt64("submission_number", 0), value.SafeGetNamedString("submission_message"),
                                value.SafeGetNamedBoolean("hide_author", false));
                            break;
                        // The filter above makes this branch unreachable, but C# definite
                        // assignment needs entryValue and entryType set on every path that reaches
                        // the Add.
                        default:
                            continue;
                    }
                    // The direction is Sent when the signed-in user wrote the entry.
                    entries.Add(new Timeline2Entry(entry.SafeGetNamedInt64("id", 0), entry.SafeGetNamedDateTimeOffset("timestamp"),
                        self == authorId ? ActivityType.Sent : ActivityType.Received, entryType, entryValue));
                }
                // A missing read_position becomes 0. The entries keep the server's order, with
                // unknown or non-object items already dropped.
                return new Timeline2(serverClock, entries, json.SafeGetNamedInt64("read_position", 0));
            }
        }
    }
}
