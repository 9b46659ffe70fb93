/*
 * Queries the current server for its clock and API capabilities, checks and registers trial school
 * codes, and fetches a remote user's profile. Each method builds a URI from the server information
 * provider and sends it through the shared _httpClient hook methods. It then checks the status,
 * logs the raw JSON body at debug level and reads named fields from it. Cancellation is always
 * rethrown, but other failures differ: the date query returns null, the capabilities query maps
 * not-found to Unknown, and the remaining methods let them propagate.
 */
namespace QuataTix.Services.Remote
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Windows.Data.Json;
    using Windows.Storage.Streams;
    using Windows.Web.Http;
    using Windows.Web.Http.Headers;

    using DravoNia.Foundation;
    using DravoNia.Logging;

    using QuataTix.Models.Remote;

    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns the HTTP Date header from the health-check endpoint, or null when the status is
        /// not a success or the request throws anything other than cancellation.
        /// </summary>
        public async Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken)
        {
            try {
                var healthCheckUri = _serverInformationProvider.GetServerInformation().HealthCheckUri;
                using (var response = await _httpClient.HookGetAsync(healthCheckUri, cancellationToken)) {
                    if (!IsSuccessStatusCode(response)) {
                        return null;
                    }
                    return response.Headers.Date;
                }
            }
            catch (OperationCanceledException) {
                // Rethrowing here keeps cancellation from reaching the general handler below,
                // which would otherwise turn it into a null date.
                throw;
            }
            catch (Exception e) {
                // Any other failure is logged as a warning and reported to the caller as "no
                // date".
                Log.Warn(e);
                return null;
            }
        }

        public async Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken)
        {
            try {
                var singedInApiUri = new Uri(
                    this._serverInformationProvider.GetServerInformation().FrontendUri,
                    "/api"
                );
                using (var response = await this._httpClient.HookGetAsync(singedInApiUri, cancellationToken)) {
                    // A 404 status is checked before EnsureSuccessStatusCode so that it yields
                    // Unknown instead of an exception.
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        return ServerCapabilities.Unknown;
                    }
                    EnsureSuccessStatusCode(response);
                    var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(json);
                    // The api_version field is the only value read from the body to build the
                    // capabilities.
                    var version = JsonObject.Parse(json).SafeGetNamedInt64("api_version");
                    return new ServerCapabilities(version);
                }
            } catch(OperationCanceledException) {
                throw;
            } catch(Exception e) {
                // A not-found failure raised as an exception carrying this HResult is also mapped
                // to Unknown, while every other error is rethrown to the caller.
                if(e.HResult == HResults.HTTP_E_STATUS_NOT_FOUND) {
                    // old server, does not supprt API
                    return ServerCapabilities.Unknown;
                }
                throw;
            }
        }

        public async Task<bool> IsAvailableSchoolIdAsync(string id, CancellationToken cancellationToken)
        {
            var singedInUri = new Uri(
                this._serverInformationProvider.GetServerInformation().FrontendUri,
                "/api/schools/code_validation"
            );
            // The school id is sent as the multipart form field "code".
            var content = new HttpMultipartFormDataContent();
            content.Add(new HttpStringContent(id), "code");

            using (var response = await this._httpClient.HookPostAsync(singedInUri, content, cancellationToken)) {
                this.EnsureSuccessStatusCode(response);

                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);

                var status = JsonObject.Parse(json).SafeGetNamedNullableInt64("status");
                // Only an explicit status of 0 gives false. For example, {"status":0} returns
                // false, while {"status":1} or a body without status returns true.
                return (status == null || status != 0);
            }
        }

        /// <summary>
        /// 体験版新型のみ対応
        /// </summary>
        public async Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
        {
            var uri = new Uri(
                this._serverInformationProvider.GetServerInformation().FrontendUri,
                "/api/trial_schools"
            );
            // Each entry property goes through SafeCreateStringValue under the snake_case key that
            // the trial_schools endpoint reads.
            var reqObj = new JsonObject {
                { "school_name", entry.SchoolName.SafeCreateStringValue() },
                { "school_code", entry.SchoolId.SafeCreateStringValue() },
                { "first_name", entry.FirstName.SafeCreateStringValue() },
                { "last_name", entry.LastName.SafeCreateStringValue() },
                { "email", entry.Email.SafeCreateStringValue() },
                { "phone_number", entry.PhoneNumber.SafeCreateStringValue() },
                { "password", entry.Password.SafeCreateStringValue() },
                { "student_password", entry.StudentPassword.SafeCreateStringValue() },
                { "country", entry.Country.SafeCreateStringValue() },
                { "state", entry.State.SafeCreateStringValue() },
            };
            var content = new MutableHttpJsonContent(reqObj);
            using (var response = await this._httpClient.HookPostAsync(uri, content, cancellationToken)) {
                this.EnsureSuccessStatusCode(response);
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);

                var status = JsonObject.Parse(json).SafeGetNamedNullableInt64("status");
                // The same status rule as in IsAvailableSchoolIdAsync applies: a missing or
                // nonzero status is a failure and raises the localized create-school error.
                if (status == null || status != 0) {
                    throw new Exception(_resourceLoader.GetString("Code_FaildToCreateSchool"));
                }
            }
        }

        public async Task<RemoteUser> GetUserAsync(ISignedInUserCore user, long userId, CancellationToken cancellationToken)
        {
            // RunPersonalUserFunctionAsync supplies the token, so the URI is built from that
            // token's server information. The auth token fills {0} and userId fills {1}.
            Task<HttpResponseMessage> GetFuncAsync(SignedInToken userToken, CancellationToken cancelToken) {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/users/{1}?auth_token={0}", userToken.AuthToken, userId);
                return _httpClient.HookGetAsync(uri, cancelToken);
            }
            using (var response = await RunPersonalUserFunctionAsync(GetFuncAsync, user, cancellationToken)) {
                EnsureSuccessStatusCode(response);
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);
                var jsonObject = JsonObject.Parse(json);
                var isTeacher = jsonObject.SafeGetNamedBoolean("is_teacher");
                var username = jsonObject.SafeGetNamedString("username");
                var firstName = jsonObject.SafeGetNamedString("first_name");
                var lastName = jsonObject.SafeGetNamedString("last_name");
                var locale = jsonObject.SafeGetNamedString("lang");
                var sortKey = jsonObject.SafeGetNamedString("sort_key");
                // The username comes from the response, but the domain is taken from the local
                // user's sign-in id. The is_teacher flag selects Teacher and otherwise Student.
                return new RemoteUser(new SignInId(username, user.PersonalUser.SignInId.Domain), userId, firstName, lastName, locale, isTeacher ? Role.Teacher : Role.Student, sortKey);
            }
        }
    }
}
