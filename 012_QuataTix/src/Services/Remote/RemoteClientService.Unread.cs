using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    // Unread counts of a course's shared and distributed files and timeline entries, the marks
    // that clear them, and the parse of one submission headline.
    public sealed partial class RemoteClientService
    {
        public Task<int?> TryCountUnreadSharedFilesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            return TryGetUnreadCountAsync(user, "/api/courses/{1}/shared_files/unread_count?auth_token={0}", courseId, cancellationToken);
        }

        public Task<int?> TryCountUnreadDistributedFilesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            return TryGetUnreadCountAsync(user, "/api/courses/{1}/distributed_files/unread_count?auth_token={0}", courseId, cancellationToken);
        }

        public Task<int?> TryCountUnreadTimelineEntriesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            return TryGetUnreadCountAsync(user, "/api/courses/{1}/timeline_entries/unread_count?auth_token={0}", courseId, cancellationToken);
        }

        public Task ClearUnreadSharedFilesCountAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            return ClearUnreadCountAsync(user, "/api/courses/{0}/shared_files/clear_unread", courseId, cancellationToken);
        }

        public Task ClearUnreadDistributedFilesCountAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            return ClearUnreadCountAsync(user, "/api/courses/{0}/distributed_files/clear_unread", courseId, cancellationToken);
        }

        // Null when the server answers with an error or no "count"; cancellation and sign-out reach the caller.
        private async Task<int?> TryGetUnreadCountAsync(ISignedInUserCore user, string apiFormat, long courseId, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
                    _httpClient.HookGetAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, apiFormat, userToken.AuthToken, courseId), cancelToken),
                    user, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response))
                    {
                        return null;
                    }
                    var json = JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
                    return json.SafeGetNamedNullableInt32("count");
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (SignedOutException)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.Warn(e);
                return null;
            }
        }

        private async Task ClearUnreadCountAsync(ISignedInUserCore user, string apiFormat, long courseId, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
                _httpClient.HookPostAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, apiFormat, courseId),
                    new MutableHttpJsonContent(new JsonObject { { "auth_token", userToken.AuthToken.SafeCreateStringValue() } }), cancelToken),
                user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
            }
        }

        private static RevealAnswer? SafeGetNamedNullableRevealAnswer(JsonObject jsonObject, string name)
        {
            return RemoteNotificationSession.SafeGetNamedNullableRevealAnswer(jsonObject, name);
        }

        // The inverse of SafeGetNamedNullableRevealAnswer: Yes is 1, YesIfClosed is 2, No is 0.
        private static string RevealAnswerToCode(RevealAnswer revealAnswer)
        {
            return revealAnswer == RevealAnswer.Yes ? "1" : revealAnswer == RevealAnswer.YesIfClosed ? "2" : "0";
        }

        // A date sent to the server, in a query string or a form field: ISO 8601 in UTC, e.g.
        // "2024-01-16T08:48:43Z", which needs no escaping.
        private static string DateTimeToQueryString(DateTimeOffset dateTime)
        {
            return dateTime.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        // One entry of the submissions list; null when the entry is not an object or has no number.
        private static RemoteSubmissionHeadline PeraseSubmissionHeadline(JsonObject entry, DateTimeOffset serverNow, bool isTeacher)
        {
            var submissionNumber = entry?.SafeGetNamedNullableInt64("submission_number");
            if (submissionNumber == null)
            {
                return null;
            }
            return new RemoteSubmissionHeadline(
                isTeacher,
                submissionNumber.Value,
                entry.SafeGetNamedString("submission_message", string.Empty),
                entry.SafeGetNamedNullableDateTimeOffset("created_at") ?? serverNow,
                entry.SafeGetNamedNullableDateTimeOffset("expiry"),
                entry.SafeGetNamedBoolean("submitted", false),
                entry.SafeGetNamedNullableDateTimeOffset("submitted_at"),
                entry.SafeGetNamedBoolean("hide_author", false),
                SafeGetNamedNullableRevealAnswer(entry, "reveal_answer") ?? default(RevealAnswer),
                serverNow);
        }
    }
}
