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

            // The response is disposed when the block ends, including when the status check or
            // parsing throws.
            using (response = await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // A zero beforeId omits the before parameter, so the server returns the
                        // newest page; any other value asks for entries older than that ID.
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
                // The status is checked before the body is read, so an error reply is never parsed
                // as a timeline.
                this.EnsureSuccessStatusCode(response);
                return await PerseShareTimelineAsync(user, response, cancellationToken);
            }
        }

        static async Task<RemoteTimeline> PerseShareTimelineAsync(ISignedInUserCore user, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            // The raw reply is logged before parsing, so a malformed body still appears in the
            // log.
            Log.Debug(s);
            var json = JsonObject.Parse(s);
            // A reply without an oldest flag is read as not yet at the oldest page, so callers may
            // keep paging.
            var oldest = json.SafeGetNamedBoolean("oldest", false);
            // The documents are parsed lazily by Select, so each RemoteDocumentActivity is built
            // when the timeline is enumerated, not here.
            IEnumerable<RemoteDocumentActivity> acts =
                json.SafeGetNamedArray("documents", new JsonArray())
                    .Select(v => RemoteDocumentActivity.Perse(v, user));

            var result = new RemoteTimeline(oldest, acts);
            return result;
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
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var capabilities = userToken.GetCapabilities();
                    // The capability check runs inside the delegate, before any request is built,
                    // so an old server is refused without a network call.
                    if (!capabilities.IsQuickSendbackSupported)
                    {
                        throw new NotSupportedServerVersionApiException("Required server api version 12.");
                    }
                    var path = new StringBuilder(string.Format("/api/courses/{0}/timeline_entries?auth_token={1}", courseId, userToken.AuthToken));
                    // Without a queryId neither before nor after is added and the latest entries
                    // are requested; queryAfter is then ignored.
                    if (queryId.HasValue)
                    {
                        // A missing queryAfter is treated as false, so a given queryId with no
                        // direction fetches older entries.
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
                    return await HttpAccessExtension.HookGetAsync(_httpClient, uri, cancelToken);
                }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                // The clock is read from the response headers before the body is consumed, so it
                // reflects the moment this reply was produced.
                var serverClock = ServerClock.CreateFromHttpResponceMessage(response);
                var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(s);
                var json = JsonObject.Parse(s);
                var timelineResult = ApiV2TimelineEntriesResult2.Perse(json, user);
                return new Timeline2
                {
                    HasNext = false,
                    Source = timelineResult.TimelineEntries.Select(v => (ITimelinEntry2)new ApiV1TimelineEntry2(v)),
                    ServerClock = serverClock,
                };
            }
        }
    }
}
