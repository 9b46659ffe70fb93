/*
 * Reads a course's HTTP response body as a JSON array and turns each element into a
 * RecentSubmittedDocument tagged with the caller's course id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// DravoNia リモート処理サービス コンポーネント。
    /// このクラスの基本設計方針と注意点と、各処理が返す IResponseInformation が一部実体が本クラスの_httpClient
    /// に持たせたドキュメントであることに注意してください。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {

        /// <summary>
        /// Parses the recent files of all submissions of a course; each entry keeps its own submission
        /// number.
        /// </summary>
        private static async Task<List<RecentSubmittedDocument>> PerseAllRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, CancellationToken cancellationToken)
        {
            // The cancellation token is applied through AsTask, so cancelling stops the wait for
            // the body text.
            var stringResponse = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(stringResponse);

            // JsonArray.Parse throws when the body is not a JSON array; an empty array gives an
            // empty list.
            return JsonArray.Parse(stringResponse).Select(entry =>
            {
                var jsonObject = entry.SafeGetObject();
                // Arguments go in the order course id, submission number, id, author id; only the
                // course id comes from the caller rather than the JSON.
                return new RecentSubmittedDocument(courseId, jsonObject.SafeGetNamedInt64("submission_number"), jsonObject.SafeGetNamedInt64("id"), jsonObject.SafeGetNamedInt64("author_id"));
            }).ToList();
        }
    }
}
