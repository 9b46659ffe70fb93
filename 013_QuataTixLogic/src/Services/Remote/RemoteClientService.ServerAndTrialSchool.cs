/*
 * Wraps four HTTP calls against the configured server's frontend URI: probing the API version,
 * checking whether a school code is free, registering a trial school, and fetching a user profile.
 * Each call builds its URI from the server information provider and sends it through the shared
 * `_httpClient` hook methods. It then checks the status with `EnsureSuccessStatusCode`, logs the
 * raw JSON body at debug level and reads fields from it. The user lookup differs in that its
 * request runs inside `RunPersonalUserFunctionAsync`, which hands the request lambda a user token
 * carrying server information and an auth token.
 */
namespace QuataTix.Logic.Services.Remote
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Windows.Data.Json;
    using Windows.Web.Http;
    using Windows.Web.Http.Filters;

    using DravoNia.Foundation;
    using DravoNia.Logging;

    using QuataTix.Logic.Models.Remote;

    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Treats a missing /api endpoint as a server whose capabilities are unknown rather than as
        /// an error. A 404 can arrive either as a response status or as an exception whose HResult
        /// is `HTTP_E_STATUS_NOT_FOUND`, so both paths return `ServerCapabilities.Unknown`.
        /// </summary>
        public async Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken)
        {
            try
            {
                var uri = new Uri(this._serverInformationProvider.GetServerInformation().FrontendUri, "/api");
                using (var response = await this._httpClient.HookGetAsync(uri, cancellationToken))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return ServerCapabilities.Unknown;
                    }

                    this.EnsureSuccessStatusCode(response);

                    var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(jsonString);

                    var jsonRoot = JsonObject.Parse(jsonString);
                    // A body without api_version gives version 0.
                    var serverApiVersion = jsonRoot.SafeGetNamedInt64("api_version", 0L);

                    return new ServerCapabilities(serverApiVersion);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown before the general handler below can inspect its
                // HResult.
                throw;
            }
            catch (Exception e)
            {
                if (e.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return ServerCapabilities.Unknown;
                }

                throw;
            }
        }

        /// <summary>
        /// Sends the code as the multipart form field "code". The result is false only when the
        /// body has a status equal to 0. A missing status or any other value counts as available,
        /// so {"status":0} gives false, while {"status":1} or {} gives true.
        /// </summary>
        public async Task<bool> IsAvailableSchoolIdAsync(string id, CancellationToken cancellationToken)
        {
            var uri = new Uri(this._serverInformationProvider.GetServerInformation().FrontendUri, "/api/schools/code_validation");
            var content = new HttpMultipartFormDataContent()
                .With(x => x.Add(new HttpStringContent(id), "code"));

            using (var response = await this._httpClient.HookPostAsync(uri, content, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);

                var jsonRoot = JsonObject.Parse(jsonString);
                var status = jsonRoot.SafeGetNamedNullableInt64("status");
                if (status.HasValue && status.Value == 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Posts the entry as a JSON object built from its fields. Here a status of exactly 0 means
        /// success; a missing status or any nonzero value throws with a localized message even
        /// after a successful HTTP status.
        /// </summary>
        public async Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
        {
            var uri = new Uri(this._serverInformationProvider.GetServerInformation().FrontendUri, "/api/trial_schools");
            var json = new JsonObject
                       {
                           { "school_name", JsonExtension.SafeCreateStringValue(entry.SchoolName) },
                           { "school_code", JsonExtension.SafeCreateStringValue(entry.SchoolId) },
                           { "first_name", JsonExtension.SafeCreateStringValue(entry.FirstName) },
                           { "last_name", JsonExtension.SafeCreateStringValue(entry.LastName) },
                           { "email", JsonExtension.SafeCreateStringValue(entry.Email) },
                           { "phone_number", JsonExtension.SafeCreateStringValue(entry.PhoneNumber) },
                           { "password", JsonExtension.SafeCreateStringValue(entry.Password) },
                           { "student_password", JsonExtension.SafeCreateStringValue(entry.StudentPassword) },
                           { "country", JsonExtension.SafeCreateStringValue(entry.Country) },
                           { "state", JsonExtension.SafeCreateStringValue(entry.State) }
                       };
            var content = new HttpJsonContent(json);

            using (var response = await this._httpClient.HookPostAsync(uri, content, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);

                var jsonRoot = JsonObject.Parse(jsonString);
                var status = jsonRoot.SafeGetNamedNullableInt64("status");
                if (!status.HasValue || status.Value != 0)
                {
                    throw new Exception(this._resourceLoader.GetString("Code_FaildToCreateSchool"));
                }
            }
        }

        public async Task<RemoteUser> GetUserAsync(ISignedInUserCore user, long userId, CancellationToken cancellationToken)
        {
            // The lambda uses the token and cancellation token passed in by
            // `RunPersonalUserFunctionAsync` rather than capturing the outer ones, so the URI is
            // rebuilt from whatever token that helper supplies.
            using (var response = await this.RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                {
                    // The auth token fills placeholder {0} and `userId` fills {1}, so the argument
                    // order is the reverse of their order in the path.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/users/{1}?auth_token={0}", userToken.AuthToken, userId);
                    return this._httpClient.HookGetAsync(uri, cancelToken);
                },
                user,
                cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);

                var jsonObject = JsonObject.Parse(jsonString);
                // `is_teacher` defaults to false, so a response without the flag maps to
                // `Role.Student`.
                var isTeacher = jsonObject.SafeGetNamedBoolean("is_teacher", false);
                var username = jsonObject.SafeGetNamedString("username");
                var firstName = jsonObject.SafeGetNamedString("first_name");
                var lastName = jsonObject.SafeGetNamedString("last_name");
                var lang = jsonObject.SafeGetNamedString("lang");

                // The sign-in ID pairs the username returned by the server with the domain taken
                // from the calling user's own sign-in ID.
                return new RemoteUser(new SignInId(username, user.PersonalUser.SignInId.Domain),
                    userId,
                    firstName,
                    lastName,
                    lang,
                    isTeacher ? Role.Teacher : Role.Student);
            }
        }
    }
}
