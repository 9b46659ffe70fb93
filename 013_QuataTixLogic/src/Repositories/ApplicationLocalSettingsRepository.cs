/*
 * Persists the app's local state in Windows ApplicationData: the sign-in credential and token, the
 * chosen server, notification settings, reset progress and per-user preferences, plus a random
 * folder token per server for local data paths. Global entries sit directly in
 * LocalSettings.Values. Per-user data lives in nested containers keyed first by the server's
 * frontend URI string and then by the personal user's invariant-culture id, with further levels
 * per feature, course or submission. Restore methods check each container level with ContainsKey
 * before opening it with ApplicationDataCreateDisposition.Existing, and most turn missing data or
 * exceptions into logged null, empty or default results. Values from ISystemSettings take
 * precedence over stored or default server and notification settings, and MigrateAsync may clear
 * the stored sign-in so later readers see the cleared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Serializing;

namespace QuataTix.Logic.Repositories
{
    /// <summary>
    /// Implements every listed settings interface over the single LocalSettings store, so all of
    /// them share one set of keys and containers; apart from the two constructor values it holds no
    /// cached state, and each member reads or writes storage directly.
    /// </summary>
    public sealed class ApplicationLocalSettingsRepository :
        IUserSettingsRepository,
        ISendToSettingsRepository,
        IDrawingSettingsRepository,
        IAnnotationSettingsRepository,
        IQuickLoginSettingsRepository,
        ISubmissionSettingsRepository,
        IServerInformationProvider,
        ISignedInUserRepository,
        IServerInformationRepository,
        INotificationSettingsRepository,
        IUserSessionActivityRepository,
        ILocalDataPathRootProvider,
        ISubmissionActivityRepository,
        IScreenSharingActivityRepository,
        IApplicationLocalSettingsManager
    {
        /// <summary>
        /// Fallback returned by GetServerInformation when neither system settings nor a valid
        /// stored URI supply a server; also exposed as DefaultServerInformation.
        /// </summary>
        private readonly ServerInformation _defaultServerInformation;
        /// <summary>
        /// Source of fixed settings: a non-null ServerInformation or a
        /// NotificationAcceralatorSettings with a value here overrides anything stored, and
        /// QuickLoginSettings drives the checks in MigrateAsync.
        /// </summary>
        private readonly ISystemSettings _systemSettings;
        
        /// <summary>
        /// ResetModeKey through UserTokenKey name entries stored directly in LocalSettings.Values;
        /// the user secret is kept under "UserSecret2", while MigrateAsync deletes any entry under
        /// "UserSecret".
        /// </summary>
        private const string ResetModeKey = "ResetMode";
        private const string ResetProgressKey = "ResetProgress";
        private const string ServerUriKey = "ServerUri";
        private const string NotificationAcceralatorSettingsKey = "NotificationAcceralatorSettings";

        private const string UserIdKey = "UserId";
        private const string SafeUserSecretKey = "UserSecret2";
        private const string UserTokenKey = "UserToken";
        
        /// <summary>
        /// Drawing and annotation settings are values inside each per-user container; ServerKeys
        /// instead names a root container that maps server URI strings to folder tokens.
        /// </summary>
        private const string DrawingSettingsKey = "DrawingSettings";
        private const string AnnotationSettingsKey = "AnnotationSettings";
        private const string ServerTokensKey = "ServerKeys";

        /// <summary>
        /// SendTo, LastCheckSubmittedFilesAt and LastScreenSharing name child containers of a user
        /// container, each holding one value per course id string.
        /// </summary>
        private const string SendToKey = "SendTo";

        private const string LastCheckSubmittedFilesAtKey = "LastCheckSubmittedFilesAt";
        private const string LastScreenSharingKey = "LastScreenSharing";

        /// <summary>
        /// Courses and Submissions name container levels on the path
        /// user/Courses/{courseId}/Submissions/{submissionNumber}, and that last container holds
        /// the value named by SubmissionPreviewSettingsKey.
        /// </summary>
        private const string CoursesKey = "Courses";
        private const string SubmissionsKey = "Submissions";
        private const string SubmissionPreviewSettingsKey = "SubmissionPreviewSettings";
        
        public ApplicationLocalSettingsRepository(ServerInformation defaultServerInformation, ISystemSettings systemSettings)
        {
            _defaultServerInformation = defaultServerInformation;
            _systemSettings = systemSettings;
        }

        /// <summary>
        /// Checks the stored sign-in against the current configuration and clears it on a mismatch.
        /// A differing server URI, compared case-insensitively, clears it; with quick-login
        /// settings present, a non-generic user is cleared, and a generic user is kept only if both
        /// the id and the exact password text match. Any exception is logged as an error, leaving
        /// storage in whatever state the steps before it produced.
        /// </summary>
        public async Task MigrateAsync()
        {
            try
            {
                // The entry under "UserSecret" is removed first, even when no user can be restored
                // afterwards.
                ApplicationData.Current.LocalSettings.Values.Remove("UserSecret");

                var signedInUser = RestoreSignedInUser();
                if (signedInUser == null) return;

                // GetServerInformation yields system, stored or default server information, so the
                // comparison is made against the server the app would currently use.
                var serverInformation = GetServerInformation();
                if (serverInformation != null &&
                    !string.Equals(signedInUser.ServerInformation.UriString, serverInformation.UriString, StringComparison.OrdinalIgnoreCase))
                {
                    ClearSignedInUser();
                    return;
                }

                // With no quick-login settings configured, the restored user is kept once the
                // server check has passed.
                var quickLoginSettings = _systemSettings.QuickLoginSettings;
                if (quickLoginSettings != null)
                {
                    // With quick login configured, only a generic user can remain signed in.
                    if (!signedInUser.IsGenericUser)
                    {
                        ClearSignedInUser();
                    }
                    else
                    {
                        var savedSecure = signedInUser.SignInCredential;
                        // A generic user whose id differs from the configured quick-login id is
                        // cleared without comparing passwords.
                        if (quickLoginSettings.Id != savedSecure.Id)
                        {
                            ClearSignedInUser();
                        }
                        else
                        {
                            // Both passwords are read back as text and compared ordinally, so any
                            // difference, including letter case, counts as a mismatch.
                            var savedSecret = await savedSecure.Password.GetAsync();
                            var newSecret = await quickLoginSettings.Password.GetAsync();
                            if (!string.Equals(savedSecret, newSecret, StringComparison.Ordinal))
                            {
                                ClearSignedInUser();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Error(exception);
            }
        }
        
        /// <summary>
        /// Writes the credential id, the string returned by Password.ProtectAsync and the
        /// serialized user token under root keys, then makes sure the user's server has a folder
        /// token. RestoreCredential and RestoreSignedInUser read these same three keys back.
        /// </summary>
        public async Task SaveSignedInUserAsync(ISignedInUserCore signedInUser)
        {
            var savedSettings = ApplicationData.Current.LocalSettings;
            var secure = signedInUser.SignInCredential;
            savedSettings.Values[UserIdKey] = secure.Id.ToString();
            var values = savedSettings.Values;
            values[SafeUserSecretKey] = await secure.Password.ProtectAsync();
            values = savedSettings.Values;
            values[UserTokenKey] = (await signedInUser.CreateSignedInUserValueAsync()).Stringify();
            // Because the token is ensured here, later path lookups for this server find the
            // existing token instead of generating one.
            await EnsureServerTokenAsync(signedInUser.ServerInformation);
        }
        
        /// <summary>
        /// Rebuilds the credential from root values. It returns null when the id is missing, is not
        /// a string or fails SignInId.TryParse, and an empty-password credential when the id is
        /// valid but the secret is missing or not a string. Otherwise it passes the stored
        /// protected string to Credential.FromEncryptedPassword. Exceptions are logged as warnings
        /// and yield null.
        /// </summary>
        public Credential RestoreCredential()
        {
            try
            {
                var savedSettings = ApplicationData.Current.LocalSettings;
                object savedUserIdValue;
                if (!savedSettings.Values.TryGetValue(UserIdKey, out savedUserIdValue)) return null;
                var savedUserIdString = savedUserIdValue as string;
                if (savedUserIdString == null) return null;
                SignInId savedUserId;
                if (!SignInId.TryParse(savedUserIdString, out savedUserId)) return null;

                object savedSafeUserSecretValue;
                if (!savedSettings.Values.TryGetValue(SafeUserSecretKey, out savedSafeUserSecretValue))
                {
                    return Credential.FromEmptyPassword(savedUserId);
                }

                var safeSecureString = savedSafeUserSecretValue as string;
                if (safeSecureString == null)
                {
                    return Credential.FromEmptyPassword(savedUserId);
                }

                return Credential.FromEncryptedPassword(savedUserId, safeSecureString);
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return null;
            }
        }
        
        /// <summary>
        /// Yields a user only when a credential and a string token both exist; GetSignedInUser
        /// turns the token JSON into the user together with that credential. Every failure,
        /// including a parse exception, returns null, so callers cannot tell missing data from
        /// unreadable data.
        /// </summary>
        public ISignedInUserCore RestoreSignedInUser()
        {
            try
            {
                var signInCredential = RestoreCredential();
                if (signInCredential == null) return null;
                // A credential whose HasPassword is false gives no user, even when a token is
                // stored.
                if (!signInCredential.HasPassword) return null;
                
                var savedSettings = ApplicationData.Current.LocalSettings;
                object savedUserTokenValue;
                if (!savedSettings.Values.TryGetValue(UserTokenKey, out savedUserTokenValue)) return null;
                var savedUserTokenString = savedUserTokenValue as string;
                if (savedUserTokenString == null) return null;
                
                return JsonValue.Parse(savedUserTokenString).GetSignedInUser(signInCredential);
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return null;
            }
        }
        
        /// <summary>
        /// Deletes only the user's container under the server container; the server container, the
        /// root sign-in values and the server token stay. For users that are not personalized
        /// nothing is deleted.
        /// </summary>
        private void ClearUserSettings(ISignedInUser signedInUser)
        {
            if (!signedInUser.IsPersonalized)  return;
            
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverKey = signedInUser.ServerInformation.FrontendUri.ToString();
            if (localSettings.Containers.ContainsKey(serverKey))
            {
                // Existing is used only after ContainsKey has confirmed the container, the same
                // pattern every restore method follows.
                var serverSettings = localSettings.CreateContainer(serverKey, ApplicationDataCreateDisposition.Existing);
                var userKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (serverSettings.Containers.ContainsKey(userKey))
                {
                    serverSettings.DeleteContainer(userKey);
                }
            }
        }
        
        /// <summary>
        /// Removes the secret and the token but keeps the user id, so RestoreCredential can still
        /// return a credential for that id with an empty password. The personal container is
        /// deleted first, while the token is still present to restore the user from.
        /// </summary>
        public void ClearSignedInUser()
        {
            var signedInUser = RestoreSignedInUser();
            if (signedInUser != null)
            {
                ClearUserSettings(signedInUser);
            }

            var savedSettings = ApplicationData.Current.LocalSettings;
            savedSettings.Values.Remove(SafeUserSecretKey);
            savedSettings.Values.Remove(UserTokenKey);
        }
        
        /// <summary>
        /// Unlike ClearSignedInUser, a generic user keeps the secret and gets a token rebuilt by
        /// CreateSignedInGenericUserValue, so the generic sign-in survives while personal data
        /// goes; any other user loses both secret and token. Nothing changes when no user can be
        /// restored.
        /// </summary>
        public void ClearSignedInPersonalUser()
        {
            var signedInUser = RestoreSignedInUser();
            if (signedInUser == null) return;
            
            ClearUserSettings(signedInUser);
            
            var savedSettings = ApplicationData.Current.LocalSettings;
            
            if (signedInUser.IsGenericUser)
            {
                savedSettings.Values[UserTokenKey] =
                    signedInUser.CreateSignedInGenericUserValue().Stringify();
            }
            else
            {
                savedSettings.Values.Remove(SafeUserSecretKey);
                savedSettings.Values.Remove(UserTokenKey);
            }
        }
        
        /// <summary>
        /// Creates the server and user containers as needed and stores the drawing settings as JSON
        /// text under DrawingSettingsKey, replacing any earlier value.
        /// </summary>
        public void SaveDrawingSettings(ISignedInUser signInUser, DrawingSettings drawingSettings)
        {
            var savedSettings = ApplicationData.Current.LocalSettings;
            var serverSettings = savedSettings.CreateContainer(signInUser.ServerInformation.FrontendUri.ToString(),
                ApplicationDataCreateDisposition.Always);

            var userSettings = serverSettings.CreateContainer(signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture),
                ApplicationDataCreateDisposition.Always);

            var values = userSettings.Values;
            values[DrawingSettingsKey] = drawingSettings.CreateDrawingSettingsValue().Stringify();
        }
        
        /// <summary>
        /// Walks the server, user and value levels, returning null at the first missing one or on
        /// any exception; the stored JSON is read with SafeGetDrawingSettings from the same
        /// containers SaveDrawingSettings writes.
        /// </summary>
        public DrawingSettings RestoreDrawingSettings(ISignedInUser signInUser)
        {
            try
            {
                var savedSettings = ApplicationData.Current.LocalSettings;
                var serverSettingsKey = signInUser.ServerInformation.FrontendUri.ToString();
                if (!savedSettings.Containers.ContainsKey(serverSettingsKey)) return null;

                var serverSettings = savedSettings.CreateContainer(serverSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                var userSettingsKey = signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (!serverSettings.Containers.ContainsKey(userSettingsKey)) return null;

                var userSettings = serverSettings.CreateContainer(userSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                if (!userSettings.Values.ContainsKey(DrawingSettingsKey)) return null;

                return JsonValue.Parse((string)userSettings.Values[DrawingSettingsKey]).SafeGetDrawingSettings();
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return null;
            }
        }
        
        /// <summary>
        /// Same storage path and serializer as SaveDrawingSettings but under AnnotationSettingsKey,
        /// so annotation and drawing settings are kept apart for the same user.
        /// </summary>
        public void SaveAnnotationSettings(ISignedInUser signInUser, DrawingSettings drawingSettings)
        {
            var savedSettings = ApplicationData.Current.LocalSettings;
            var serverSettings = savedSettings.CreateContainer(signInUser.ServerInformation.FrontendUri.ToString(),
                ApplicationDataCreateDisposition.Always);

            var userSettings = serverSettings.CreateContainer(signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture),
                ApplicationDataCreateDisposition.Always);

            var values = userSettings.Values;
            values[AnnotationSettingsKey] = drawingSettings.CreateDrawingSettingsValue().Stringify();
        }
        
        /// <summary>
        /// Mirror of RestoreDrawingSettings for AnnotationSettingsKey; null means nothing is stored
        /// or the value could not be read.
        /// </summary>
        public DrawingSettings RestoreAnnotationSettings(ISignedInUser signInUser)
        {
            try
            {
                var savedSettings = ApplicationData.Current.LocalSettings;
                var serverSettingsKey = signInUser.ServerInformation.FrontendUri.ToString();
                if (!savedSettings.Containers.ContainsKey(serverSettingsKey)) return null;

                var serverSettings = savedSettings.CreateContainer(serverSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                var userSettingsKey = signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (!serverSettings.Containers.ContainsKey(userSettingsKey)) return null;

                var userSettings = serverSettings.CreateContainer(userSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                if (!userSettings.Values.ContainsKey(AnnotationSettingsKey)) return null;

                return JsonValue.Parse((string)userSettings.Values[AnnotationSettingsKey]).SafeGetDrawingSettings();
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return null;
            }
        }

        /// <summary>
        /// Only the frontend URI's string form is stored, and GetServerInformation later rebuilds a
        /// ServerInformation from that URI alone.
        /// </summary>
        public void SaveServerInformation(ServerInformation serverInformation)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var uri = serverInformation.FrontendUri;
            localSettings.Values[ServerUriKey] = uri.ToString();
        }
        
        /// <summary>
        /// After removal, GetServerInformation falls back to system settings or the default.
        /// </summary>
        public void ResetServerInformation()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Values.ContainsKey(ServerUriKey))
            {
                localSettings.Values.Remove(ServerUriKey);
            }
        }
        
        /// <summary>
        /// Stored server changes only take effect when system settings fix no server; otherwise
        /// GetServerInformation ignores stored and default values.
        /// </summary>
        public bool CanChangeServerInformation
        {
            get { return _systemSettings.ServerInformation == null; }
        }
        
        public ServerInformation DefaultServerInformation
        {
            get { return _defaultServerInformation; }
        }
        
        /// <summary>
        /// Precedence is system settings, then the stored URI if it parses as an absolute URI, then
        /// the default. An empty or relative stored string falls through to the default without
        /// being removed.
        /// </summary>
        public ServerInformation GetServerInformation()
        {
            if (_systemSettings.ServerInformation != null)
            {
                return _systemSettings.ServerInformation;
            }

            var localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Values.ContainsKey(ServerUriKey))
            {
                var uriString = localSettings.Values[ServerUriKey] as string;
                Uri uri;
                if (!string.IsNullOrEmpty(uriString) && Uri.TryCreate(uriString, UriKind.Absolute, out uri))
                {
                    return new ServerInformation(uri);
                }
            }
            
            return _defaultServerInformation;
        }
        
        /// <summary>
        /// Returns the system quick-login settings directly; nothing here stores them.
        /// </summary>
        public Credential GetQuickLoginSettrings()
        {
            return _systemSettings.QuickLoginSettings;
        }
        
        /// <summary>
        /// True only when system settings leave the notification settings unset, in the same way as
        /// CanChangeServerInformation.
        /// </summary>
        public bool CanChangeNotificationAcceralatorSettings
        {
            get { return !_systemSettings.NotificationAcceralatorSettings.HasValue; }
        }
        
        /// <summary>
        /// Same precedence as GetServerInformation: the system value, then stored JSON that parses
        /// and yields a non-null result from SafeGetNotificationAcceralatorSettings, then Default.
        /// </summary>
        public Services.NotificationAcceralatorSettings GetNotificationAcceralatorSettings()
        {
            if (_systemSettings.NotificationAcceralatorSettings.HasValue)
            {
                return _systemSettings.NotificationAcceralatorSettings.Value;
            }

            var localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Values.ContainsKey(NotificationAcceralatorSettingsKey))
            {
                var settingsString = localSettings.Values[NotificationAcceralatorSettingsKey] as string;
                JsonValue settings;
                if (!string.IsNullOrEmpty(settingsString) && JsonValue.TryParse(settingsString, out settings))
                {
                    var result = settings.SafeGetNotificationAcceralatorSettings();
                    if (result != null) return result.Value;
                }
            }
            
            return Services.NotificationAcceralatorSettings.Default;
        }
        
        /// <summary>
        /// Stored as JSON text so GetNotificationAcceralatorSettings can parse it back with
        /// JsonValue.TryParse.
        /// </summary>
        public void SaveNotificationAcceralatorSettings(Services.NotificationAcceralatorSettings notificationAcceralatorSettings)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var jsonValue = notificationAcceralatorSettings.CreateNotificationAcceralatorSettingsValue();
            localSettings.Values[NotificationAcceralatorSettingsKey] = jsonValue.Stringify();
        }

        /// <summary>
        /// A candidate folder token is usable only if no server already has it, compared
        /// case-insensitively, and no item of that name exists inside a "Servers" folder under
        /// either the local folder or the temporary folder. Values in the token container are the
        /// strings EnsureServerTokenAsync adds, which is what the string cast relies on.
        /// </summary>
        private async Task<bool> CanUseServerTokenAsync(ApplicationDataContainer tokenContainer, string token)
        {
            if (tokenContainer.Values.Any(entry => string.Equals(token, (string)entry.Value, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            // A missing Servers folder gives null, so that folder raises no conflict.
            var tempServersDirectory = await ApplicationData.Current.LocalFolder.TryGetItemAsync(ServersPathRoot) as StorageFolder;
            if (tempServersDirectory != null)
            {
                var exists = await tempServersDirectory.TryGetItemAsync(token);
                if (exists != null)
                {
                    return false;
                }
            }

            var serversDirectory = await ApplicationData.Current.TemporaryFolder.TryGetItemAsync(ServersPathRoot) as StorageFolder;
            if (serversDirectory != null)
            {
                var exists = await serversDirectory.TryGetItemAsync(token);
                if (exists != null)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Gives each server URI string one random token the first time it is needed; later calls
        /// return at once because the entry already exists. Reset deletes this container, after
        /// which a new token is generated.
        /// </summary>
        private async Task EnsureServerTokenAsync(ServerInformation serverInformation)
        {
            var localSettings = ApplicationData.Current.LocalSettings;

            // container
            var tokenContainer = localSettings.CreateContainer(ServerTokensKey, ApplicationDataCreateDisposition.Always);
            var serverKey = serverInformation.UriString;
            if (tokenContainer.Values.ContainsKey(serverKey)) return;

            // create token
            string token;
            // Path.GetRandomFileName yields a random 8.3-style name, and the loop retries until
            // CanUseServerTokenAsync accepts one.
            while (true)
            {
                var tempToken = Path.GetRandomFileName();
                if (await CanUseServerTokenAsync(tokenContainer, tempToken))
                {
                    token = tempToken;
                    break;
                }
            }
            // Add is reached only after the ContainsKey check above found no entry for this
            // server.
            tokenContainer.Values.Add(serverKey, token);
        }
        
        /// <summary>
        /// Ensuring first guarantees that both the container and the server's entry exist, so the
        /// Existing open and the indexer find them.
        /// </summary>
        private async Task<string> GetServerTokenAsync(ServerInformation serverInformation)
        {
            await EnsureServerTokenAsync(serverInformation);

            var localSettings = ApplicationData.Current.LocalSettings;
            var tokenContainer = localSettings.CreateContainer(ServerTokensKey, ApplicationDataCreateDisposition.Existing);
            var serverKey = serverInformation.UriString;
            return (string)tokenContainer.Values[serverKey];
        }
        
        /// <summary>
        /// Matches the "Servers" prefix used in the path formats below and the folder name checked
        /// by CanUseServerTokenAsync.
        /// </summary>
        public string ServersPathRoot
        {
            get { return "Servers"; }
        }

        /// <summary>
        /// Builds a relative path from the server token; for token "ab12cd34.x9z" the result is
        /// Servers\ab12cd34.x9z.
        /// </summary>
        public async Task<string> GetServerLocalDataPathRootAsync(ServerInformation serverInformation)
        {
            var serverToken = await GetServerTokenAsync(serverInformation);
            return string.Format(CultureInfo.InvariantCulture, "Servers\\{0}", serverToken);
        }

        /// <summary>
        /// Adds the personal user id below the server path; with token "ab12cd34.x9z" and id 42 the
        /// result is Servers\ab12cd34.x9z\Users\42. The token is keyed by the server's UriString,
        /// not by the frontend URI used for settings containers.
        /// </summary>
        public async Task<string> GetUserLocalDataPathRootAsync(ISignedInUser signedInUser)
        {
            var serverToken = await GetServerTokenAsync(signedInUser.ServerInformation);
            return string.Format(CultureInfo.InvariantCulture, "Servers\\{0}\\Users\\{1}", serverToken, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Stores the recipient ids as a JSON array of numbers under the course id, replacing
        /// earlier ones; an empty sequence stores "[]".
        /// </summary>
        public void SaveSendTo(ISignedInUser signedInUser, long courseId, IEnumerable<long> sendTo)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverSettings = localSettings.CreateContainer(signedInUser.ServerInformation.FrontendUri.ToString(),
                ApplicationDataCreateDisposition.Always);
            var userSettings = serverSettings.CreateContainer(signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture),
                ApplicationDataCreateDisposition.Always);
            var sendToSettings = userSettings.CreateContainer(SendToKey, ApplicationDataCreateDisposition.Always);

            var array = new JsonArray();
            foreach (var entry in sendTo)
            {
                // JSON numbers in Windows.Data.Json are doubles, so ids are represented exactly
                // only up to 2^53.
                array.Add(JsonValue.CreateNumberValue(entry));
            }

            sendToSettings.Values[courseId.ToString(CultureInfo.InvariantCulture)] = array.Stringify();
        }

        /// <summary>
        /// Any missing level, a value that is not a JSON array, or an exception gives an empty
        /// sequence. The returned sequence converts its elements with SafeGetInt64 as it is
        /// enumerated, after this method has returned.
        /// </summary>
        public IEnumerable<long> RestoreSendTo(ISignedInUser signedInUser, long courseId)
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                var serverSettingsKey = signedInUser.ServerInformation.FrontendUri.ToString();
                if (!localSettings.Containers.ContainsKey(serverSettingsKey)) return Enumerable.Empty<long>();

                var serverSettings = localSettings.CreateContainer(serverSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                var userSettingsKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (!serverSettings.Containers.ContainsKey(userSettingsKey)) return Enumerable.Empty<long>();

                var userSettings = serverSettings.CreateContainer(userSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                if (!userSettings.Containers.ContainsKey(SendToKey)) return Enumerable.Empty<long>();

                var sendToSettings = userSettings.CreateContainer(SendToKey,
                    ApplicationDataCreateDisposition.Existing);
                var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
                if (!sendToSettings.Values.ContainsKey(courseIdString)) return Enumerable.Empty<long>();

                // value
                JsonArray array;
                if (!JsonArray.TryParse((string)sendToSettings.Values[courseIdString], out array))
                    return Enumerable.Empty<long>();
                return array.Select(entry => entry.SafeGetInt64());
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return Enumerable.Empty<long>();
            }
        }

        /// <summary>
        /// 最後に訪問したタイムスタンプを保存
        /// </summary>
        public void SaveLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId,
            DateTimeOffset timestamp)
        {
            // Stored in the invariant culture's default format, which
            // RestoreLastCheckSubmittedFilesAt parses with the same culture; fractions of a second
            // are not kept.
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverSettings = localSettings.CreateContainer(signedInUser.ServerInformation.FrontendUri.ToString(),
                ApplicationDataCreateDisposition.Always);
            var userSettings = serverSettings.CreateContainer(signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture),
                ApplicationDataCreateDisposition.Always);
            var checkSubmittedFilesSettings = userSettings.CreateContainer(LastCheckSubmittedFilesAtKey,
                ApplicationDataCreateDisposition.Always);
            
            checkSubmittedFilesSettings.Values[courseId.ToString(CultureInfo.InvariantCulture)] =
                timestamp.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 最後に訪問したタイムスタンプを復元する
        /// </summary>
        public DateTimeOffset RestoreLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId)
        {
            // When nothing is stored at any level, the current time is saved and returned, so the
            // first call for a course fixes its starting point and later calls return that same
            // moment. An unparseable stored value is replaced in the same way.
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                var serverSettingsKey = signedInUser.ServerInformation.FrontendUri.ToString();
                if (!localSettings.Containers.ContainsKey(serverSettingsKey))
                {
                    var timestamp = DateTimeOffset.Now;
                    SaveLastCheckSubmittedFilesAt(signedInUser, courseId, timestamp);
                    return timestamp;
                }

                var serverSettings = localSettings.CreateContainer(serverSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                var userSettingsKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (!serverSettings.Containers.ContainsKey(userSettingsKey))
                {
                    var timestamp = DateTimeOffset.Now;
                    SaveLastCheckSubmittedFilesAt(signedInUser, courseId, timestamp);
                    return timestamp;
                }

                var userSettings = serverSettings.CreateContainer(userSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                if (!userSettings.Containers.ContainsKey(LastCheckSubmittedFilesAtKey))
                {
                    var timestamp = DateTimeOffset.Now;
                    SaveLastCheckSubmittedFilesAt(signedInUser, courseId, timestamp);
                    return timestamp;
                }

                var checkSubmittedFilesSettings = userSettings.CreateContainer(LastCheckSubmittedFilesAtKey,
                    ApplicationDataCreateDisposition.Existing);
                var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
                if (!checkSubmittedFilesSettings.Values.ContainsKey(courseIdString))
                {
                    var timestamp = DateTimeOffset.Now;
                    SaveLastCheckSubmittedFilesAt(signedInUser, courseId, timestamp);
                    return timestamp;
                }

                DateTimeOffset lastCheckSubmittedFilesAt;
                if (!DateTimeOffset.TryParse((string)checkSubmittedFilesSettings.Values[courseIdString],
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out lastCheckSubmittedFilesAt))
                {
                    lastCheckSubmittedFilesAt = DateTimeOffset.Now;
                    SaveLastCheckSubmittedFilesAt(signedInUser, courseId, lastCheckSubmittedFilesAt);
                }
                return lastCheckSubmittedFilesAt;
            }
            catch (Exception exception)
            {
                // On an exception the current time is still returned; the attempt to save it is
                // guarded separately, so a second failure is only logged.
                DravoNia.Logging.Log.Warn(exception);
                var timestamp = DateTimeOffset.Now;
                try
                {
                    SaveLastCheckSubmittedFilesAt(signedInUser, courseId, timestamp);
                }
                catch (Exception performAgainException)
                {
                    DravoNia.Logging.Log.Warn(performAgainException);
                }
                return timestamp;
            }
        }

        /// <summary>
        /// 最後のスクリーンシェアリングのIDを保存する
        /// </summary>
        public void SaveLastScreenSharingId(ISignedInUser signedInUser, long courseId, string screenSharingId)
        {
            // Keeps one id per course, and saving again overwrites it; Always creates any missing
            // container level, so nothing is checked first.
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverSettings = localSettings.CreateContainer(signedInUser.ServerInformation.FrontendUri.ToString(),
                ApplicationDataCreateDisposition.Always);
            var userSettings = serverSettings.CreateContainer(signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture),
                ApplicationDataCreateDisposition.Always);
            var lastScreenSharingSettings = userSettings.CreateContainer(LastScreenSharingKey,
                ApplicationDataCreateDisposition.Always);

            lastScreenSharingSettings.Values[courseId.ToString(CultureInfo.InvariantCulture)] = screenSharingId;
        }

        /// <summary>
        /// 最後のスクリーンシェアリングのIDを復元する
        /// なければnull
        /// </summary>
        public string RestoreLastScreenSharingId(ISignedInUser signedInUser, long courseId)
        {
            // Returns null at the first missing level, when the course key is absent, or on an
            // exception; the cast expects the string SaveLastScreenSharingId wrote.
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                var serverSettingsKey = signedInUser.ServerInformation.FrontendUri.ToString();
                if (!localSettings.Containers.ContainsKey(serverSettingsKey)) return null;

                var serverSettings = localSettings.CreateContainer(serverSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                var userSettingsKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (!serverSettings.Containers.ContainsKey(userSettingsKey)) return null;

                var userSettings = serverSettings.CreateContainer(userSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                if (!userSettings.Containers.ContainsKey(LastScreenSharingKey)) return null;

                var lastScreenSharingSettings = userSettings.CreateContainer(LastScreenSharingKey,
                    ApplicationDataCreateDisposition.Existing);
                var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
                if (!lastScreenSharingSettings.Values.ContainsKey(courseIdString)) return null;

                return (string)lastScreenSharingSettings.Values[courseIdString];
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return null;
            }
        }

        /// <summary>
        /// 最後のスクリーンシェアリングのIDをクリアする
        /// </summary>
        public void ClearLastScreenSharingId(ISignedInUser signedInUser, long courseId)
        {
            // Does nothing when any container level is missing; the user and feature containers
            // are kept even when this removes their last value.
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverSettingsKey = signedInUser.ServerInformation.FrontendUri.ToString();
            if (!localSettings.Containers.ContainsKey(serverSettingsKey)) return;

            var serverSettings = localSettings.CreateContainer(serverSettingsKey,
                ApplicationDataCreateDisposition.Existing);
            var userSettingsKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            if (!serverSettings.Containers.ContainsKey(userSettingsKey)) return;

            var userSettings = serverSettings.CreateContainer(userSettingsKey,
                ApplicationDataCreateDisposition.Existing);
            if (!userSettings.Containers.ContainsKey(LastScreenSharingKey)) return;

            var lastScreenSharingSettings = userSettings.CreateContainer(LastScreenSharingKey,
                ApplicationDataCreateDisposition.Existing);
            var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
            lastScreenSharingSettings.Values.Remove(courseIdString);
        }

        /// <summary>
        /// すべてのスクリーンシェアリングのIDの一覧を返す
        /// キー：授業アプリID、値：スクリーンシェアリングのID
        /// </summary>
        public IEnumerable<KeyValuePair<long, string>> EnumerateLastScreenSharingId(ISignedInUser signedInUser)
        {
            // An iterator, so none of this runs until the caller enumerates, and exceptions are
            // not caught here. Keys are parsed back to longs from the invariant-culture course ids
            // that SaveLastScreenSharingId wrote.
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverSettingsKey = signedInUser.ServerInformation.FrontendUri.ToString();
            if (!localSettings.Containers.ContainsKey(serverSettingsKey)) yield break;

            var serverSettings = localSettings.CreateContainer(serverSettingsKey,
                ApplicationDataCreateDisposition.Existing);
            var userSettingsKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            if (!serverSettings.Containers.ContainsKey(userSettingsKey)) yield break;

            var userSettings = serverSettings.CreateContainer(userSettingsKey,
                ApplicationDataCreateDisposition.Existing);
            if (!userSettings.Containers.ContainsKey(LastScreenSharingKey)) yield break;

            var lastScreenSharingSettings = userSettings.CreateContainer(LastScreenSharingKey,
                ApplicationDataCreateDisposition.Existing);
            
            foreach (var entry in lastScreenSharingSettings.Values)
            {
                yield return new KeyValuePair<long, string>(long.Parse(entry.Key), (string)entry.Value);
            }
        }

        /// <summary>
        /// 再生設定を保存する
        /// </summary>
        public void SaveSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId,
            long submissionNumber, SubmissionPreviewSettings previewSettings)
        {
            // Builds the six-level path server, user, Courses, course id, Submissions and
            // submission number with Always, then stores the output of ToJson under
            // SubmissionPreviewSettingsKey.
            var localSettings = ApplicationData.Current.LocalSettings;
            var serverSettings = localSettings.CreateContainer(signedInUser.ServerInformation.FrontendUri.ToString(),
                ApplicationDataCreateDisposition.Always);
            var userSettings = serverSettings.CreateContainer(signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture),
                ApplicationDataCreateDisposition.Always);
            var coursesSettings = userSettings.CreateContainer(CoursesKey, ApplicationDataCreateDisposition.Always);
            var courseSettings = coursesSettings.CreateContainer(courseId.ToString(CultureInfo.InvariantCulture), ApplicationDataCreateDisposition.Always);
            var submissionsSettings = courseSettings.CreateContainer(SubmissionsKey, ApplicationDataCreateDisposition.Always);
            var submissionSettings = submissionsSettings.CreateContainer(submissionNumber.ToString(CultureInfo.InvariantCulture), ApplicationDataCreateDisposition.Always);
            
            submissionSettings.Values[SubmissionPreviewSettingsKey] = previewSettings.ToJson();
        }

        /// <summary>
        /// 再生設定を復元する
        /// </summary>
        public SubmissionPreviewSettings RestoreSubmissionPreviewSettings(ISignedInUser signedInUser,
            long courseId, long submissionNumber)
        {
            // Any missing level, a non-string value or an exception yields
            // SubmissionPreviewSettings.Default; only a stored string reaches FromJson, and
            // failures inside FromJson are caught as well.
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                var serverSettingsKey = signedInUser.ServerInformation.FrontendUri.ToString();
                if (!localSettings.Containers.ContainsKey(serverSettingsKey))
                    return SubmissionPreviewSettings.Default;

                var serverSettings = localSettings.CreateContainer(serverSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                var userSettingsKey = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                if (!serverSettings.Containers.ContainsKey(userSettingsKey))
                    return SubmissionPreviewSettings.Default;

                var userSettings = serverSettings.CreateContainer(userSettingsKey,
                    ApplicationDataCreateDisposition.Existing);
                if (!userSettings.Containers.ContainsKey(CoursesKey))
                    return SubmissionPreviewSettings.Default;

                var coursesSettings = userSettings.CreateContainer(CoursesKey,
                    ApplicationDataCreateDisposition.Existing);
                var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
                if (!coursesSettings.Containers.ContainsKey(courseIdString))
                    return SubmissionPreviewSettings.Default;

                var courseSettings = coursesSettings.CreateContainer(courseIdString,
                    ApplicationDataCreateDisposition.Existing);
                if (!courseSettings.Containers.ContainsKey(SubmissionsKey))
                    return SubmissionPreviewSettings.Default;

                var submissionsSettings = courseSettings.CreateContainer(SubmissionsKey,
                    ApplicationDataCreateDisposition.Existing);
                var submissionNumberString = submissionNumber.ToString(CultureInfo.InvariantCulture);
                if (!submissionsSettings.Containers.ContainsKey(submissionNumberString))
                    return SubmissionPreviewSettings.Default;

                var submissionSettings = submissionsSettings.CreateContainer(submissionNumberString,
                    ApplicationDataCreateDisposition.Existing);
                if (!submissionSettings.Values.ContainsKey(SubmissionPreviewSettingsKey))
                    return SubmissionPreviewSettings.Default;

                var previewSettingsString = submissionSettings.Values[SubmissionPreviewSettingsKey] as string;
                if (previewSettingsString == null) return SubmissionPreviewSettings.Default;

                return SubmissionPreviewSettings.FromJson(previewSettingsString);
            }
            catch (Exception exception)
            {
                DravoNia.Logging.Log.Warn(exception);
                return SubmissionPreviewSettings.Default;
            }
        }

        /// <summary>
        /// Reads true only when a boolean true is stored; a missing key or a value of any other
        /// type reads as false.
        /// </summary>
        public bool ResetMode
        {
            get
            {
                var localSettings = ApplicationData.Current.LocalSettings;

                object value;
                return
                    localSettings.Values.TryGetValue(ResetModeKey, out value) &&
                    value is bool && (bool) value;
            }
            set
            {
                var localSettings = ApplicationData.Current.LocalSettings;

                localSettings.Values[ResetModeKey] = value;
                // Setting false removes both reset keys instead of keeping false, so ResetProgress
                // reads 0 again and no reset state remains stored.
                if (!value)
                {
                    localSettings.Values.Remove(ResetModeKey);
                    localSettings.Values.Remove(ResetProgressKey);
                }
            }
        }
        
        /// <summary>
        /// Meaningful only in reset mode: the getter returns 0 and the setter does nothing unless
        /// ResetMode is true, so ResetMode must be set before progress is recorded. A stored value
        /// that is not a double reads as 0.
        /// </summary>
        public double ResetProgress
        {
            get
            {
                if (!ResetMode) return 0;

                var localSettings = ApplicationData.Current.LocalSettings;

                object value;
                return
                    localSettings.Values.TryGetValue(ResetProgressKey, out value) &&
                    value is double
                        ? (double) value
                        : 0;
            }
            set
            {
                if (!ResetMode) return;

                var localSettings = ApplicationData.Current.LocalSettings;
                
                localSettings.Values[ResetProgressKey] = value;
            }
        }

        /// <summary>
        /// Removes the sign-in root values unless a generic user is signed in, then deletes every
        /// top-level container, including all per-server user settings and the ServerKeys token
        /// map. Root values such as the server URI, the notification settings and the reset state
        /// are kept.
        /// </summary>
        public void Reset()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            // Checked before any deletion, because IsGenericSignedIn restores the user from the
            // very values removed here.
            if (!IsGenericSignedIn)
            {
                localSettings.Values.Remove(UserTokenKey);
                localSettings.Values.Remove(SafeUserSecretKey);
                localSettings.Values.Remove(UserIdKey);
            }

            // The keys are copied into a list so that containers are not deleted while the
            // Containers collection is being enumerated.
            var containerKeys = localSettings.Containers.Select(entry => entry.Key).ToList();
            foreach (var entry in containerKeys)
            {
                localSettings.DeleteContainer(entry);
            }
        }
        
        /// <summary>
        /// Restores the user from settings on every read, so the result reflects the stored state
        /// at that moment and each read costs a full restore.
        /// </summary>
        public bool IsGenericSignedIn
        {
            get
            {
                var signedInUser = RestoreSignedInUser();
                return signedInUser != null && signedInUser.IsGenericUser;
            }
        }
    }
}
