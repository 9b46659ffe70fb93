/*
 * Persists and restores application settings in the Windows LocalSettings store. Top-level values
 * hold the sign-in id, the protected password, the serialized signed-in user, the server URI, the
 * language index, the camera flag and the quick sendback and notification JSON. Per-user data
 * lives in nested containers keyed first by the server front-end URI string, then by the personal
 * user id, with further subcontainers per feature and per course. A separate container maps each
 * server URI string to a random token that names the server's local data folder. Values fixed in
 * ISystemSettings take precedence over stored ones, and each Restore method logs exceptions and
 * returns a fallback instead of throwing.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Serializing;
using QuataTix.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Data.Json;
using Windows.Foundation.Collections;
using Windows.Storage;

namespace QuataTix.Repositories
{
    /// <summary>
    /// 永続設定リポジトリ。
    /// </summary>
    public sealed class ApplicationLocalSettingsRepository : IUserSettingsRepository, ISendToSettingsRepository, IDrawingSettingsRepository, IAnnotationSettingsRepository, IQuickLoginSettingsRepository, ISubmissionSettingsRepository, IQuickSendbackSettingsRepository, ILanguageSettingsRepository, IImageRecorderSettingsRepository, ICameraServiceSettingsRepository, IServerInformationProvider, ISignedInUserRepository, IServerInformationRepository, INotificationSettingsRepository, IUserSessionActivityRepository, ILocalDataPathRootProvider, ISubmissionActivityRepository, IScreenSharingActivityRepository, IApplicationLocalSettingsManager
    {

        #region 初期化パラメーターの格納

        /// <summary>
        /// Last fallback for GetServerInformation, used when system settings give no server and no
        /// valid absolute URI is stored.
        /// </summary>
        private readonly ServerInformation _defaultServerInformation;
        /// <summary>
        /// Fixed settings that override stored ones. When a property here is non-null or HasValue,
        /// the matching CanChange property returns false and the stored value is ignored on read.
        /// </summary>
        private readonly ISystemSettings _systemSettings;

        #endregion

        #region 設定キー

        /// <summary>
        /// Holds SignInId.ToString() text, read back with SignInId.TryParse. ClearSignedInUser
        /// leaves this value in place; only Reset removes it, and only when the signed-in user is
        /// not generic.
        /// </summary>
        private const string UserIdKey = "UserId";
        /// <summary>
        /// Holds the string produced by Password.ProtectAsync. RestoreCredential hands it to
        /// Credential.FromEncryptedPassword, so only the protected form is ever stored.
        /// </summary>
        private const string SafeUserSecretKey = "UserSecret2";
        /// <summary>
        /// Holds the JSON text built by SignedInUserJsonExtension. RestoreSignedInUser needs both
        /// this value and a credential with a password.
        /// </summary>
        private const string UserTokenKey = "UserToken";
        private const string DrawingSettingsKey = "DrawingSettings";
        private const string AnnotationSettingsKey = "AnnotationSettings";
        /// <summary>
        /// Names a container rather than a value. Inside it, each key is a
        /// ServerInformation.UriString and each value is that server's folder token.
        /// </summary>
        private const string ServerTokensKey = "ServerKeys";
        /// <summary>
        /// This and the next four keys name subcontainers inside a per-user container. Keys inside
        /// them are course ids formatted with the invariant culture, for example course 7 becomes
        /// "7".
        /// </summary>
        private const string SendToKey = "SendTo";
        private const string LastCheckSubmittedFilesAtKey = "LastCheckSubmittedFilesAt";
        private const string LastScreenSharingKey = "LastScreenSharing";
        private const string CoursesKey = "Courses";
        private const string SubmissionsKey = "Submissions";
        private const string SubmissionPreviewSettingsKey = "SubmissionPreviewSettings";

        #endregion

        #region コンストラクター

        /// <summary>
        /// Takes the default server and the system settings, and reads the language index once so
        /// that later changes can be detected.
        /// </summary>
        public ApplicationLocalSettingsRepository(ServerInformation defaultServerInformation, ISystemSettings systemSettings)
        {
            _defaultServerInformation = defaultServerInformation;
            _systemSettings = systemSettings;
            // Captured only here. Later calls to SaveLanguageOptionIndex do not update this
            // property, so IsLanguageChangePending stays true until a new instance is constructed.
            LanguageOptionIndexAtStartup = GetLanguageOptionIndexSettings();
        }

        #endregion

        #region 設定データ移行

        /// <summary>
        /// Removes an obsolete secret value, then drops the stored signed-in user when it no longer
        /// fits the current configuration. The user is dropped when its server differs from the
        /// current one. It is also dropped when quick login settings exist and the user is not
        /// generic, or when its id or password differs from the quick login credential. Any
        /// exception is logged and swallowed, so the remaining checks are skipped and startup
        /// continues.
        /// </summary>
        public async Task MigrateAsync()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                // バージョン 0.10.x で廃止になったサインイン時クレデンシャルを削除する.
                localSettings.Values.Remove("UserSecret");
                // バージョン 1.0.0 でサインイン時クレデンシャルをパスワードハッシュのみ保存における
                // 不整合（パスワードによるサインインが無効）をクイックログイン設定で修復する.
                var signedInUser = RestoreSignedInUser();
                // A null result also covers a stored id without a password or without a user
                // token, so nothing is reconciled in those cases.
                if (signedInUser != null)
                {
                    var serverInformation = GetServerInformation();
                    // The URIs are compared ignoring case, so two strings that differ only in
                    // letter case count as the same server and the user is kept.
                    if (serverInformation != null && !string.Equals(signedInUser.ServerInformation.UriString, serverInformation.UriString, StringComparison.OrdinalIgnoreCase))
                    {
                        ClearSignedInUser();
                    }
                    else
                    {
                        // When no quick login credential is configured, a user on the current
                        // server is kept unchanged.
                        var quickLoginSettings = _systemSettings.QuickLoginSettings;
                        if (quickLoginSettings != null)
                        {
                            // When quick login is configured, only a generic user can remain
                            // signed in. Any other user is cleared.
                            if (!signedInUser.IsGenericUser)
                            {
                                ClearSignedInUser();
                            }
                            else
                            {
                                var signInCredential = signedInUser.SignInCredential;
                                // The stored id must equal the quick login id before the passwords
                                // are compared at all.
                                if (quickLoginSettings.Id != signInCredential.Id)
                                {
                                    ClearSignedInUser();
                                }
                                else
                                {
                                    // Both passwords are resolved through GetAsync and compared
                                    // ordinally, so any difference, including letter case, clears
                                    // the stored user.
                                    var x = await signInCredential.Password.GetAsync();
                                    var y = await quickLoginSettings.Password.GetAsync();
                                    if (!string.Equals(x, y, StringComparison.Ordinal))
                                    {
                                        ClearSignedInUser();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at error level. Values already removed before the failure stay removed.
                Log.Error(ex);
            }
        }

        #endregion

        #region ログインユーザー

        /// <summary>
        /// Writes the id, the protected password and the user JSON in that order, then makes sure a
        /// folder token exists for the user's server. If a later step throws, the values written
        /// before it remain stored.
        /// </summary>
        public async Task SaveSignedInUserAsync(ISignedInUserCore signedInUser)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var signInCredential = signedInUser.SignInCredential;
            localSettings.Values[UserIdKey] = signInCredential.Id.ToString();
            var values = localSettings.Values;
            // The password is stored only after ProtectAsync, never in plain form.
            var signInSecret = await signInCredential.Password.ProtectAsync();
            values[SafeUserSecretKey] = signInSecret;
            values = localSettings.Values;
            var signedInUserValue = await SignedInUserJsonExtension.CreateSignedInUserValueAsync(signedInUser);
            values[UserTokenKey] = signedInUserValue.Stringify();
            // Creates the server token now, so the data path methods find an existing mapping for
            // this server.
            await EnsureServerTokenAsync(signedInUser.ServerInformation);
        }

        /// <summary>
        /// Rebuilds the credential from the top-level values. It returns null when the id is
        /// missing, not a string or not parseable. It returns an id-only credential when the secret
        /// is missing or not a string, and an encrypted-password credential otherwise. Exceptions
        /// are logged and also give null.
        /// </summary>
        public Credential RestoreCredential()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                object userIdValue;
                if (!localSettings.Values.TryGetValue(UserIdKey, out userIdValue))
                {
                    return null;
                }
                string userIdStringValue = userIdValue as string;
                if (userIdStringValue == null)
                {
                    return null;
                }
                SignInId signInId;
                if (!SignInId.TryParse(userIdStringValue, out signInId))
                {
                    return null;
                }
                object signInSecretValue;
                if (!localSettings.Values.TryGetValue(SafeUserSecretKey, out signInSecretValue))
                {
                    // This branch is reached after ClearSignedInUser, which removes the secret but
                    // keeps the id.
                    return Credential.FromEmptyPassword(signInId);
                }
                string signInSecret = signInSecretValue as string;
                if (signInSecret == null)
                {
                    return Credential.FromEmptyPassword(signInId);
                }
                return Credential.FromEncryptedPassword(signInId, signInSecret);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return null;
        }

        /// <summary>
        /// Parses the stored user JSON together with the restored credential. MigrateAsync, both
        /// Clear methods and IsGenericSignedIn all depend on it. Malformed JSON makes
        /// JsonValue.Parse throw, which is logged and gives null.
        /// </summary>
        public ISignedInUserCore RestoreSignedInUser()
        {
            try
            {
                var signInCredential = RestoreCredential();
                if (signInCredential == null)
                {
                    return null;
                }
                // A credential without a password yields no user, even when the user token is
                // still stored.
                if (!signInCredential.HasPassword)
                {
                    return null;
                }
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                object signedInUserStringValue;
                if (!localSettings.Values.TryGetValue(UserTokenKey, out signedInUserStringValue))
                {
                    return null;
                }
                string signedInUserJsonString = signedInUserStringValue as string;
                if (signedInUserJsonString == null)
                {
                    return null;
                }
                var signedInUserJsonValue = JsonValue.Parse(signedInUserJsonString);
                var signedInUser = signedInUserJsonValue.GetSignedInUser(signInCredential);
                return signedInUser;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return null;
        }

        /// <summary>
        /// Deletes the whole per-user container. That container holds the drawing, annotation,
        /// send-to, timestamp, screen sharing and submission preview data. Users that are not
        /// personalized are skipped, so PersonalUser is read only for personalized users.
        /// </summary>
        private void ClearUserSettings(ISignedInUser signedInUser)
        {
            if (!signedInUser.IsPersonalized)
            {
                return;
            }
            var values = ApplicationData.Current.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainers = values.Containers;
            // Existence is checked before opening with the Existing disposition, so
            // CreateContainer is called only for a container known to be present.
            if (serversContainers.ContainsKey(serversContainerName))
            {
                // Only the user's subcontainer is deleted. The server container stays, even if it
                // is now empty.
                var serversContainer = values.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (usersContainers.ContainsKey(usersContainerName))
                {
                    serversContainer.DeleteContainer(usersContainerName);
                }
            }
        }

        /// <summary>
        /// The user must be restored before the secret and token are removed, because
        /// RestoreSignedInUser needs both to locate the per-user container. The id value is kept.
        /// </summary>
        public void ClearSignedInUser()
        {
            var signInUser = RestoreSignedInUser();
            if (signInUser != null)
            {
                ClearUserSettings(signInUser);
            }
            var values = ApplicationData.Current.LocalSettings;
            values.Values.Remove(SafeUserSecretKey);
            values.Values.Remove(UserTokenKey);
        }

        /// <summary>
        /// Removes a personal user's stored data. A generic user stays signed in with a rewritten
        /// token. Any other user loses its secret and token, which matches the effect of
        /// ClearSignedInUser. Nothing happens when no user can be restored.
        /// </summary>
        public void ClearSignedInPersonalUser()
        {
            var signInUser = RestoreSignedInUser();
            if (signInUser == null)
            {
                return;
            }
            ClearUserSettings(signInUser);
            var values = ApplicationData.Current.LocalSettings;
            if (signInUser.IsGenericUser)
            {
                // The secret and id are untouched here, so RestoreSignedInUser still returns a
                // generic user after this call.
                values.Values[UserTokenKey] = SignedInUserJsonExtension.CreateSignedInGenericUserValue(signInUser).Stringify();
            }
            else
            {
                values.Values.Remove(SafeUserSecretKey);
                values.Values.Remove(UserTokenKey);
            }
        }

        #endregion

        #region 描画設定

        /// <summary>
        /// Creates the server and user containers on demand with the Always disposition and
        /// overwrites the drawing JSON. A user with id 42 gets a subcontainer named "42" under the
        /// container named after the front-end URI.
        /// </summary>
        public void SaveDrawingSettings(ISignedInUser signInUser, DrawingSettings drawingSettings)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signInUser.ServerInformation.FrontendUri.ToString();
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Always);
            var usersContainerName = signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Always);
            usersContainer.Values[DrawingSettingsKey] = drawingSettings.CreateDrawingSettingsValue().Stringify();
        }

        /// <summary>
        /// Walks the same container path as SaveDrawingSettings and returns null at the first
        /// missing level or missing key. A stored value that is not a string makes the cast throw,
        /// which is logged and also gives null.
        /// </summary>
        public DrawingSettings RestoreDrawingSettings(ISignedInUser signInUser)
        {
            try
            {
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                var serversContainerName = signInUser.ServerInformation.FrontendUri.ToString();
                var serversContainers = localSettings.Containers;
                if (!serversContainers.ContainsKey(serversContainerName))
                {
                    return null;
                }
                var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (!usersContainers.ContainsKey(usersContainerName))
                {
                    return null;
                }
                var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
                if (!usersContainer.Values.ContainsKey(DrawingSettingsKey))
                {
                    return null;
                }
                return JsonValue.Parse((string)usersContainer.Values[DrawingSettingsKey]).SafeGetDrawingSettings();
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return null;
        }

        #endregion

        #region 注釈設定

        /// <summary>
        /// Uses the same DrawingSettings type and serializer as SaveDrawingSettings, but under its
        /// own key, so drawing and annotation settings change independently.
        /// </summary>
        public void SaveAnnotationSettings(ISignedInUser signInUser, DrawingSettings drawingSettings)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signInUser.ServerInformation.FrontendUri.ToString();
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Always);
            var usersContainerName = signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Always);
            usersContainer.Values[AnnotationSettingsKey] = drawingSettings.CreateDrawingSettingsValue().Stringify();
        }

        /// <summary>
        /// Mirrors RestoreDrawingSettings for the annotation key, with the same null results for a
        /// missing level, a missing key or an exception.
        /// </summary>
        public DrawingSettings RestoreAnnotationSettings(ISignedInUser signInUser)
        {
            try
            {
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                var serversContainerName = signInUser.ServerInformation.FrontendUri.ToString();
                var serversContainers = localSettings.Containers;
                if (!serversContainers.ContainsKey(serversContainerName))
                {
                    return null;
                }
                var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (!usersContainers.ContainsKey(usersContainerName))
                {
                    return null;
                }
                var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
                if (!usersContainer.Values.ContainsKey(AnnotationSettingsKey))
                {
                    return null;
                }
                return JsonValue.Parse((string)usersContainer.Values[AnnotationSettingsKey]).SafeGetDrawingSettings();
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return null;
        }

        #endregion

        #region サーバートークン

        /// <summary>
        /// A token is usable only when three checks pass. No other server may already map to it,
        /// and no file or folder with that name may exist under Servers in either the local or the
        /// temporary folder.
        /// </summary>
        private async Task<bool> CanUseServerTokenAsync(ApplicationDataContainer tokenContainer, string token)
        {
            // Compares ignoring case, so a token that differs from an existing one only in letter
            // case is rejected. The cast assumes every value in the token container is a string.
            if (tokenContainer.Values.Any(entry => string.Equals(token, (string)entry.Value, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            var localFolder = ApplicationData.Current.LocalFolder;
            // A missing Servers folder simply means there can be no conflict in that location.
            var localServersFolderItem = await localFolder.TryGetItemAsync(ServersPathRoot);
            var localServersFolder = localServersFolderItem as StorageFolder;
            if (localServersFolder != null)
            {  // ローカルフォルダーインスタンスが存在する場合
                // ローカルファイルでトークンが使用されているか確認
                var tokenItem = await localServersFolder.TryGetItemAsync(token);
                if (tokenItem != null)  // 使用中の場合
                {
                    return false;
                }
            }
            var temporaryFolder = ApplicationData.Current.TemporaryFolder;
            var temporaryServersFolderItem = await temporaryFolder.TryGetItemAsync(ServersPathRoot);
            var temporaryServersFolder = temporaryServersFolderItem as StorageFolder;
            if (temporaryServersFolder != null)
            {  // テンポラリフォルダーインスタンスが存在する場合
                // テンポラリファイルでトークンが使用されているか確認
                var tokenItem = await temporaryServersFolder.TryGetItemAsync(token);
                if (tokenItem != null)  // 使用中の場合
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing when the server URI already has a token. Otherwise it draws random file
        /// names until CanUseServerTokenAsync accepts one, then stores it. The mapping is keyed by
        /// UriString, while per-user containers are keyed by FrontendUri.ToString().
        /// </summary>
        private async Task EnsureServerTokenAsync(ServerInformation serverInformation)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var tokenContainer = localSettings.CreateContainer(ServerTokensKey, ApplicationDataCreateDisposition.Always);
            var serverUri = serverInformation.UriString;
            if (!tokenContainer.Values.ContainsKey(serverUri))
            {
                string token;
                do
                {
                    // Path.GetRandomFileName returns a random name of the form "abcdefgh.xyz",
                    // which can be used directly as a folder name.
                    token = Path.GetRandomFileName();
                } while ((await CanUseServerTokenAsync(tokenContainer, token)) == false);
                // Add is safe here because ContainsKey returned false above within this same call.
                tokenContainer.Values.Add(serverUri, token);
            }
        }

        /// <summary>
        /// Ensures the mapping first, so opening the container with the Existing disposition and
        /// reading the key both find an entry.
        /// </summary>
        private async Task<string> GetServerTokenAsync(ServerInformation serverInformation)
        {
            await EnsureServerTokenAsync(serverInformation);
            var localSettings = ApplicationData.Current.LocalSettings;
            var tokenContainer = localSettings.CreateContainer(ServerTokensKey, ApplicationDataCreateDisposition.Existing);
            var serverUri = serverInformation.UriString;
            return (string)tokenContainer.Values[serverUri];
        }

        #endregion

        #region ローカルデータのパス

        /// <summary>
        /// A relative folder name. It is the prefix of both data path methods and the folder
        /// checked in CanUseServerTokenAsync.
        /// </summary>
        public string ServersPathRoot
        {
            get { return "Servers"; }
        }

        /// <summary>
        /// Builds a relative path from the token. The token "abcdefgh.xyz" gives
        /// "Servers\abcdefgh.xyz". The token is created on the first call for a server.
        /// </summary>
        public async Task<string> GetServerLocalDataPathRootAsync(ServerInformation serverInformation)
        {
            var token = await GetServerTokenAsync(serverInformation);
            return string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", ServersPathRoot, token);
        }

        /// <summary>
        /// Extends the server path with the personal user id. A user with id 42 on the same server
        /// gets "Servers\abcdefgh.xyz\Users\42".
        /// </summary>
        public async Task<string> GetUserLocalDataPathRootAsync(ISignedInUser signedInUser)
        {
            var token = await GetServerTokenAsync(signedInUser.ServerInformation);
            return string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\Users\\{2}", ServersPathRoot, token, signedInUser.PersonalUser.Id);
        }

        #endregion

        #region 出題先リスト

        /// <summary>
        /// Replaces the stored list for one course with a JSON array of numbers. For example,
        /// courseId 7 with ids 3 and 5 stores "[3,5]" under the key "7".
        /// </summary>
        public void SaveSendTo(ISignedInUser signedInUser, long courseId, IEnumerable<long> sendTo)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Always);
            var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Always);
            var sendToContainer = usersContainer.CreateContainer(SendToKey, ApplicationDataCreateDisposition.Always);
            var sendToArrayValue = new JsonArray();
            foreach (var sendToEntry in sendTo)
            {
                sendToArrayValue.Add(JsonValue.CreateNumberValue(sendToEntry));
            }
            sendToContainer.Values[courseId.ToString(CultureInfo.InvariantCulture)] = sendToArrayValue.Stringify();
        }

        /// <summary>
        /// Returns an empty sequence when any container level, the course key or valid JSON is
        /// missing. The result is evaluated lazily, and each entry is converted with SafeGetInt64
        /// as the caller enumerates.
        /// </summary>
        public IEnumerable<long> RestoreSendTo(ISignedInUser signedInUser, long courseId)
        {
            try
            {
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
                var serversContainers = localSettings.Containers;
                if (!serversContainers.ContainsKey(serversContainerName))
                {
                    return Enumerable.Empty<long>();
                }
                var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (!usersContainers.ContainsKey(usersContainerName))
                {
                    return Enumerable.Empty<long>();
                }
                var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
                var sendToContainers = usersContainer.Containers;
                if (!sendToContainers.ContainsKey(SendToKey))
                {
                    return Enumerable.Empty<long>();
                }
                var sendToContainer = usersContainer.CreateContainer(SendToKey, ApplicationDataCreateDisposition.Existing);
                var sendToVallById = sendToContainer.Values;
                var courseIdKey = courseId.ToString(CultureInfo.InvariantCulture);
                if (!sendToVallById.ContainsKey(courseIdKey))
                {
                    return Enumerable.Empty<long>();
                }
                JsonArray sendToArrayValue;
                // Unparseable text gives an empty list rather than an exception. A non-string
                // value makes the cast throw, which is caught below.
                if (!JsonArray.TryParse((string)sendToVallById[courseIdKey], out sendToArrayValue))
                {
                    return Enumerable.Empty<long>();
                }
                return sendToArrayValue.Select(entry => entry.SafeGetInt64());
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return Enumerable.Empty<long>();
        }

        #endregion

        #region 最終ファイル提出確認日時

        /// <summary>
        /// Stores the timestamp per course as invariant-culture text, which
        /// RestoreLastCheckSubmittedFilesAt parses with the same culture. The general text form
        /// keeps whole seconds and the offset.
        /// </summary>
        public void SaveLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId, DateTimeOffset timestamp)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Always);
            var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Always);
            var lastCheckSubmittedFilesAtContainer = usersContainer.CreateContainer(LastCheckSubmittedFilesAtKey, ApplicationDataCreateDisposition.Always);
            lastCheckSubmittedFilesAtContainer.Values[courseId.ToString(CultureInfo.InvariantCulture)] = timestamp.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Always returns a time. When no valid value is stored for the course, the current time is
        /// saved and returned, so the first call becomes the baseline for later checks. Exceptions
        /// follow the same path.
        /// </summary>
        public DateTimeOffset RestoreLastCheckSubmittedFilesAt(ISignedInUser signedInUser, long courseId)
        {
            try
            {
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
                var serversContainers = localSettings.Containers;
                if (!serversContainers.ContainsKey(serversContainerName))
                {
                    // For example, a first call for course 7 at time T stores and returns T. Later
                    // calls return T until SaveLastCheckSubmittedFilesAt writes a new value.
                    var now = DateTimeOffset.Now;
                    this.SaveLastCheckSubmittedFilesAt(signedInUser, courseId, now);
                    return now;
                }
                var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (!usersContainers.ContainsKey(usersContainerName))
                {
                    var now = DateTimeOffset.Now;
                    this.SaveLastCheckSubmittedFilesAt(signedInUser, courseId, now);
                    return now;
                }
                var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
                var lastCheckSubmittedFilesAtContainers = usersContainer.Containers;
                if (!lastCheckSubmittedFilesAtContainers.ContainsKey(LastCheckSubmittedFilesAtKey))
                {
                    var now = DateTimeOffset.Now;
                    this.SaveLastCheckSubmittedFilesAt(signedInUser, courseId, now);
                    return now;
                }
                var lastCheckSubmittedFilesAtContainer = usersContainer.CreateContainer(LastCheckSubmittedFilesAtKey, ApplicationDataCreateDisposition.Existing);
                var courseIdKey = courseId.ToString(CultureInfo.InvariantCulture);
                var lastCheckSubmittedFilesAtValueByCourseId = lastCheckSubmittedFilesAtContainer.Values;
                if (!lastCheckSubmittedFilesAtValueByCourseId.ContainsKey(courseIdKey))
                {
                    var now = DateTimeOffset.Now;
                    this.SaveLastCheckSubmittedFilesAt(signedInUser, courseId, now);
                    return now;
                }
                DateTimeOffset lastCheckSubmittedFilesAtValue;
                // Parsing uses the invariant culture to match the format written by
                // SaveLastCheckSubmittedFilesAt. Text that fails to parse is replaced by the
                // current time.
                if (!DateTimeOffset.TryParse((string)lastCheckSubmittedFilesAtValueByCourseId[courseIdKey], CultureInfo.InvariantCulture, DateTimeStyles.None, out lastCheckSubmittedFilesAtValue))
                {
                    var now = DateTimeOffset.Now;
                    this.SaveLastCheckSubmittedFilesAt(signedInUser, courseId, now);
                    return now;
                }
                return lastCheckSubmittedFilesAtValue;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                var now = DateTimeOffset.Now;
                // The save is wrapped in its own try because it may fail for the same reason as
                // the read. The second error is logged and the current time is still returned.
                try
                {
                    this.SaveLastCheckSubmittedFilesAt(signedInUser, courseId, now);
                }
                catch (Exception ex2)
                {
                    Log.Warn(ex2);
                }
                return now;
            }
        }

        #endregion

        #region 最終画面共有ID

        /// <summary>
        /// Overwrites the stored screen sharing id for one course under the LastScreenSharing
        /// subcontainer, creating any missing containers.
        /// </summary>
        public void SaveLastScreenSharingId(ISignedInUser signedInUser, long courseId, string screenSharingId)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Always);
            var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Always);
            var screenSharingIdContainer = usersContainer.CreateContainer(LastScreenSharingKey, ApplicationDataCreateDisposition.Always);
            screenSharingIdContainer.Values[courseId.ToString(CultureInfo.InvariantCulture)] = screenSharingId;
        }

        /// <summary>
        /// Returns null when any level or the course key is missing. A non-string value makes the
        /// cast throw, which is logged and gives null.
        /// </summary>
        public string RestoreLastScreenSharingId(ISignedInUser signedInUser, long courseId)
        {
            try
            {
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
                var serversContainers = localSettings.Containers;
                if (!serversContainers.ContainsKey(serversContainerName))
                {
                    return null;
                }
                var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (!usersContainers.ContainsKey(usersContainerName))
                {
                    return null;
                }
                var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
                var screenSharingIdContainers = usersContainer.Containers;
                if (!screenSharingIdContainers.ContainsKey(LastScreenSharingKey))
                {
                    return null;
                }
                var screenSharingIdContainer = usersContainer.CreateContainer(LastScreenSharingKey, ApplicationDataCreateDisposition.Existing);
                var courseIdKey = courseId.ToString(CultureInfo.InvariantCulture);
                var screenSharingIdValueByCourseId = screenSharingIdContainer.Values;
                if (!screenSharingIdValueByCourseId.ContainsKey(courseIdKey))
                {
                    return null;
                }
                return (string)screenSharingIdValueByCourseId[courseIdKey];
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return null;
        }

        /// <summary>
        /// Does nothing when any container level is missing. It has no try block, so storage
        /// exceptions reach the caller, while removing an absent course key is harmless.
        /// </summary>
        public void ClearLastScreenSharingId(ISignedInUser signedInUser, long courseId)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainers = localSettings.Containers;
            if (!serversContainers.ContainsKey(serversContainerName))
            {
                // 存在しない
                return;
            }
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
            var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainers = serversContainer.Containers;
            if (!usersContainers.ContainsKey(usersContainerName))
            {
                // 存在しない
                return;
            }
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
            var screenSharingIdContainers = usersContainer.Containers;
            if (!screenSharingIdContainers.ContainsKey(LastScreenSharingKey))
            {
                // 存在しない
                return;
            }
            var screenSharingIdContainer = usersContainer.CreateContainer(LastScreenSharingKey, ApplicationDataCreateDisposition.Existing);
            var courseIdKey = courseId.ToString(CultureInfo.InvariantCulture);
            var screenSharingIdValueByCourseId = screenSharingIdContainer.Values;
            screenSharingIdValueByCourseId.Remove(courseIdKey);
        }

        /// <summary>
        /// Yields one pair per stored course, turning the key back into a course id. As an
        /// iterator, its body runs only when the caller enumerates, and it yields nothing when a
        /// container level is missing. A key that is not a number makes long.Parse throw during
        /// enumeration.
        /// </summary>
        public IEnumerable<KeyValuePair<long, string>> EnumerateLastScreenSharingId(ISignedInUser signedInUser)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainers = localSettings.Containers;
            if (!serversContainers.ContainsKey(serversContainerName))
            {
                // 存在しない
                yield break;
            }
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
            var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainers = serversContainer.Containers;
            if (!usersContainers.ContainsKey(usersContainerName))
            {
                // 存在しない
                yield break;
            }
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
            var screenSharingIdContainers = usersContainer.Containers;
            if (!screenSharingIdContainers.ContainsKey(LastScreenSharingKey))
            {
                // 存在しない
                yield break;
            }
            var screenSharingIdContainer = usersContainer.CreateContainer(LastScreenSharingKey, ApplicationDataCreateDisposition.Existing);
            var screenSharingIdValueByCourseId = screenSharingIdContainer.Values;
            foreach (var screenSharingIdValue in screenSharingIdValueByCourseId)
            {
                yield return new KeyValuePair<long, string>(long.Parse(screenSharingIdValue.Key), (string)screenSharingIdValue.Value);
            }
        }

        #endregion

        #region 提出プレビュー設定

        /// <summary>
        /// Stores preview settings six levels deep: server, user, "Courses", course id,
        /// "Submissions", submission number. Course 7, submission 3 is stored under
        /// ".../Courses/7/Submissions/3".
        /// </summary>
        public void SaveSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId, long submissionNumber, SubmissionPreviewSettings previewSettings)
        {
            var appData = ApplicationData.Current;
            var localSettings = appData.LocalSettings;
            var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
            var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Always);
            var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
            var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Always);
            var coursesContainer = usersContainer.CreateContainer(CoursesKey, ApplicationDataCreateDisposition.Always);
            var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
            var courseContainer = coursesContainer.CreateContainer(courseIdString, ApplicationDataCreateDisposition.Always);
            var submissionsContainer = courseContainer.CreateContainer(SubmissionsKey, ApplicationDataCreateDisposition.Always);
            var submissionNumberString = submissionNumber.ToString(CultureInfo.InvariantCulture);
            var submissionContainer = submissionsContainer.CreateContainer(submissionNumberString, ApplicationDataCreateDisposition.Always);
            submissionContainer.Values[SubmissionPreviewSettingsKey] = previewSettings.ToJson();
        }

        /// <summary>
        /// Walks the same six levels as the save method and returns
        /// SubmissionPreviewSettings.Default at the first missing level, for a missing or
        /// non-string value, or on any exception. Otherwise it returns the FromJson result.
        /// </summary>
        public SubmissionPreviewSettings RestoreSubmissionPreviewSettings(ISignedInUser signedInUser, long courseId, long submissionNumber)
        {
            try
            {
                var appData = ApplicationData.Current;
                var localSettings = appData.LocalSettings;
                var serversContainerName = signedInUser.ServerInformation.FrontendUri.ToString();
                var serversContainers = localSettings.Containers;
                if (!serversContainers.ContainsKey(serversContainerName))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var serversContainer = localSettings.CreateContainer(serversContainerName, ApplicationDataCreateDisposition.Existing);
                var usersContainerName = signedInUser.PersonalUser.Id.ToString(CultureInfo.InvariantCulture);
                var usersContainers = serversContainer.Containers;
                if (!usersContainers.ContainsKey(usersContainerName))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var usersContainer = serversContainer.CreateContainer(usersContainerName, ApplicationDataCreateDisposition.Existing);
                var coursesContainers = usersContainer.Containers;
                if (!coursesContainers.ContainsKey(CoursesKey))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var coursesContainer = usersContainer.CreateContainer(CoursesKey, ApplicationDataCreateDisposition.Existing);
                var courseIdString = courseId.ToString(CultureInfo.InvariantCulture);
                var courseContainers = coursesContainer.Containers;
                if (!courseContainers.ContainsKey(courseIdString))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var courseContainer = coursesContainer.CreateContainer(courseIdString, ApplicationDataCreateDisposition.Existing);
                var submissionsContainers = courseContainer.Containers;
                if (!submissionsContainers.ContainsKey(SubmissionsKey))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var submissionsContainer = courseContainer.CreateContainer(SubmissionsKey, ApplicationDataCreateDisposition.Existing);
                var submissionNumberString = submissionNumber.ToString(CultureInfo.InvariantCulture);
                var submissionContainers = submissionsContainer.Containers;
                if (!submissionContainers.ContainsKey(submissionNumberString))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var submissionContainer = submissionsContainer.CreateContainer(submissionNumberString, ApplicationDataCreateDisposition.Existing);
                var previewSettingsValues = submissionContainer.Values;
                if (!previewSettingsValues.ContainsKey(SubmissionPreviewSettingsKey))
                {
                    return SubmissionPreviewSettings.Default;
                }
                var previewSettingsString = previewSettingsValues[SubmissionPreviewSettingsKey] as string;
                if (previewSettingsString == null)
                {
                    return SubmissionPreviewSettings.Default;
                }
                return SubmissionPreviewSettings.FromJson(previewSettingsString);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return SubmissionPreviewSettings.Default;
        }

        #endregion

        #region リセットモード

        private const string ResetModeKey = "ResetMode";

        /// <summary>
        /// Reads false when the value is missing or not a bool. Setting false removes both this
        /// value and the stored progress, so a finished reset leaves neither behind.
        /// </summary>
        public bool ResetMode
        {
            get
            {
                object value;
                if (!ApplicationData.Current.LocalSettings.Values.TryGetValue(ResetModeKey, out value))
                {
                    return false;
                }
                return value is bool && (bool)value;
            }
            set
            {
                var settings = ApplicationData.Current.LocalSettings;
                settings.Values[ResetModeKey] = value;
                if (!value)
                {
                    settings.Values.Remove(ResetModeKey);
                    settings.Values.Remove(ResetProgressKey);
                }
            }
        }

        #endregion


        #region リセット進度

        private const string ResetProgressKey = "ResetProgress";

        /// <summary>
        /// Reads and writes only while ResetMode is true. Set ResetMode to true before writing
        /// progress, because writes made while it is false are silently dropped and reads return 0.
        /// </summary>
        public double ResetProgress
        {
            get
            {
                if (!ResetMode)
                {
                    return 0;
                }
                var settings = ApplicationData.Current.LocalSettings;
                var values = settings.Values;
                object value;
                if (!values.TryGetValue(ResetProgressKey, out value))
                {
                    return 0;
                }
                // A stored value of any other type reads as 0.
                return value is double ? (double)value : 0;
            }
            set
            {
                if (!ResetMode)
                {
                    return;
                }
                var settings = ApplicationData.Current.LocalSettings;
                var values = settings.Values;
                values[ResetProgressKey] = value;
            }
        }

        #endregion

        #region サーバー情報

        /// <summary>
        /// Holds the front-end URI text written by SaveServerInformation.
        /// </summary>
        private const string ServerUriKey = "ServerUri";

        /// <summary>
        /// Persists only FrontendUri. GetServerInformation later rebuilds a ServerInformation from
        /// that URI alone.
        /// </summary>
        public void SaveServerInformation(ServerInformation serverInformation)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var values = localSettings.Values;
            var serverUri = serverInformation.FrontendUri;
            values[ServerUriKey] = serverUri.ToString();
        }

        /// <summary>
        /// Removes the stored URI. After this, GetServerInformation returns the system server or
        /// the default server.
        /// </summary>
        public void ResetServerInformation()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var values = localSettings.Values;
            if (values.ContainsKey(ServerUriKey))
            {
                values.Remove(ServerUriKey);
            }
        }

        /// <summary>
        /// False when system settings fix the server. In that case GetServerInformation ignores any
        /// stored URI.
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
        /// Precedence runs from system settings, to a stored absolute URI, to the default server.
        /// Stored text that is empty, relative or malformed fails Uri.TryCreate with
        /// UriKind.Absolute and falls through to the default.
        /// </summary>
        public ServerInformation GetServerInformation()
        {
            if (_systemSettings.ServerInformation != null)
            {
                return _systemSettings.ServerInformation;
            }
            var localSettings = ApplicationData.Current.LocalSettings;
            var settingValuesByName = localSettings.Values;
            if (settingValuesByName.ContainsKey(ServerUriKey))
            {
                var settingValueByName = settingValuesByName[ServerUriKey] as string;
                Uri serverUri;
                if (!string.IsNullOrEmpty(settingValueByName) && Uri.TryCreate(settingValueByName, UriKind.Absolute, out serverUri))
                {
                    return new ServerInformation(serverUri);
                }
            }
            return _defaultServerInformation;
        }

        #endregion

        #region クイックログイン設定

        /// <summary>
        /// Reads directly from system settings, with nothing stored locally. This is the same
        /// credential MigrateAsync compares against.
        /// </summary>
        public Credential GetQuickLoginSettrings()
        {
            return _systemSettings.QuickLoginSettings;
        }

        #endregion

        #region 通知促進サービス設定

        private const string NotificationAcceralatorSettingsKey = "NotificationAcceralatorSettings";

        /// <summary>
        /// False when system settings supply the notification settings. Saved values are then
        /// ignored on read.
        /// </summary>
        public bool CanChangeNotificationAcceralatorSettings
        {
            get { return !_systemSettings.NotificationAcceralatorSettings.HasValue; }
        }

        /// <summary>
        /// Precedence runs from system settings, to the stored JSON when it parses and
        /// SafeGetNotificationAcceralatorSettings returns a value, to
        /// NotificationAcceralatorSettings.Default. TryParse means bad JSON falls back instead of
        /// throwing.
        /// </summary>
        public NotificationAcceralatorSettings GetNotificationAcceralatorSettings()
        {
            if (_systemSettings.NotificationAcceralatorSettings.HasValue)
            {
                return _systemSettings.NotificationAcceralatorSettings.Value;
            }
            var localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Values.ContainsKey(NotificationAcceralatorSettingsKey))
            {
                var settingsJson = localSettings.Values[NotificationAcceralatorSettingsKey] as string;
                JsonValue settingsValue;
                if (!string.IsNullOrEmpty(settingsJson) && JsonValue.TryParse(settingsJson, out settingsValue))
                {
                    var settings = settingsValue.SafeGetNotificationAcceralatorSettings();
                    if (settings.HasValue)
                    {
                        return settings.Value;
                    }
                }
            }
            return NotificationAcceralatorSettings.Default;
        }

        /// <summary>
        /// Stores the serialized settings. They take effect only while system settings leave this
        /// value unset.
        /// </summary>
        public void SaveNotificationAcceralatorSettings(NotificationAcceralatorSettings notificationAcceralatorSettings)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var settingsValue = notificationAcceralatorSettings.CreateNotificationAcceralatorSettingsValue();
            localSettings.Values[NotificationAcceralatorSettingsKey] = settingsValue.Stringify();
        }

        #endregion

        #region 初期言語設定インデックス
        
        /// <summary>
        /// Set once by the constructor from the stored index, or from 0 when no index is stored.
        /// </summary>
        public int LanguageOptionIndexAtStartup { get; }

        /// <summary>
        /// For example, starting with 0 and then saving 2 makes this true. Clearing the index
        /// brings the read back to 0 and makes it false again.
        /// </summary>
        public bool IsLanguageChangePending
        {
            get { return LanguageOptionIndexAtStartup != GetLanguageOptionIndexSettings(); }
        }

        #endregion

        #region 言語設定インデックス

        private const string SelectedLanguageOptionKey = "SelectedLanguageOptionIndex";

        /// <summary>
        /// Returns 0 when no index is stored. A stored value that is not a boxed int fails the
        /// unboxing cast, which is logged and also gives 0.
        /// </summary>
        public int GetLanguageOptionIndexSettings()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                if (!localSettings.Values.ContainsKey(SelectedLanguageOptionKey))
                {
                    return 0;
                }
                var value = (int)localSettings.Values[SelectedLanguageOptionKey];
                return value;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return 0;
        }

        public void ClearLanguageOptionIndexSettings()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values.Remove(SelectedLanguageOptionKey);
        }

        public void SaveLanguageOptionIndex(int languageOptionIndex)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            // Stored as a boxed int, which is the type GetLanguageOptionIndexSettings unboxes.
            localSettings.Values[SelectedLanguageOptionKey] = languageOptionIndex;
        }

        #endregion

        #region イメージレコーダーデバイス選択

        private const string SelectedImageRecorderDeviceKey = "SelectedImageRecorderDeviceId";

        public void SaveImageRecorderDeviceId(string deviceId)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            var values = localSettings.Values;
            values[SelectedImageRecorderDeviceKey] = deviceId;
        }

        /// <summary>
        /// Returns an empty string both when no id is stored and when the read fails, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public string GetSelectedImageRecorderDeviceId()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                if (!localSettings.Values.ContainsKey(SelectedImageRecorderDeviceKey))
                {
                    return string.Empty;
                }
                var imageRecorderDeviceId = (string)localSettings.Values[SelectedImageRecorderDeviceKey];
                return imageRecorderDeviceId;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return string.Empty;
        }

        public void ClearImageRecorderDeviceId()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values.Remove(SelectedImageRecorderDeviceKey);
        }

        #endregion

        #region 貸与タブレット内蔵カメラ設定

        private const string InternalCameraEnabledKey = "InternalCameraEnabled";

        public bool CanChangeInternalCameraEnabled
        {
            // False when system settings decide whether the internal camera is used.
            get { return !_systemSettings.UseInternalCamera.HasValue; }
        }

        /// <summary>
        /// A system setting wins and is also copied into local settings. Otherwise the stored bool
        /// is returned. When nothing is stored, true is written and returned. An exception also
        /// gives true, but in that case nothing is written.
        /// </summary>
        public bool GetInternalCameraEnabledSetting()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                if (_systemSettings.UseInternalCamera.HasValue)
                {
                    var value = _systemSettings.UseInternalCamera.Value;
                    localSettings.Values[InternalCameraEnabledKey] = value;
                    return value;
                }
                if (localSettings.Values.ContainsKey(InternalCameraEnabledKey))
                {
                    return (bool)localSettings.Values[InternalCameraEnabledKey];
                }
                // Persisting the default means later reads find an explicit value instead of
                // taking this branch again.
                localSettings.Values[InternalCameraEnabledKey] = true;
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return true;
        }

        public void SaveInternalCameraEnabledSetting(bool isEnabled)
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values[InternalCameraEnabledKey] = isEnabled;
        }

        #endregion

        #region クイック差戻し設定

        private const string QuickSendbackSettingsKey = "QuickSendbackSettings";
        private const string VersionKey = "Version";
        private const string EnabledKey = "Enabled";

        private static JsonObject CreateQuickSendbackSettingsJson(bool isEnabled)
        {
            var packageVersion = Package.Current.Id.Version;
            var versionString = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}({3} s)", packageVersion.Major, packageVersion.Minor, packageVersion.Build, packageVersion.Revision);
            var settingValue = new JsonObject();
            settingValue.Add(VersionKey, JsonValue.CreateStringValue(versionString));
            settingValue.Add(EnabledKey, JsonValue.CreateBooleanValue(isEnabled));
            return settingValue;
        }

        /// <summary>
        /// When nothing is stored, writes an enabled setting and returns true. Otherwise it reads
        /// the Enabled flag from the stored JSON through the Safe helpers. An exception gives
        /// false, unlike the camera setting, which falls back to true.
        /// </summary>
        public bool IsQuickSendbackEnabled()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                if (!localSettings.Values.ContainsKey(QuickSendbackSettingsKey))
                {
                    var quickSendbackSettings = CreateQuickSendbackSettingsJson(true);
                    localSettings.Values[QuickSendbackSettingsKey] = quickSendbackSettings.Stringify();
                    return true;
                }
                return JsonValue.Parse((string)localSettings.Values[QuickSendbackSettingsKey]).SafeGetObject().SafeGetNamedBoolean(EnabledKey);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            return false;
        }

        public void ClearQuickSendbackSettings()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values.Remove(QuickSendbackSettingsKey);
        }

        /// <summary>
        /// Rewrites the whole object, so Version always reflects the package version at the time of
        /// the last save.
        /// </summary>
        public void SaveQuickSendbackSettings(bool enabled)
        {
            var quickSendbackSettings = CreateQuickSendbackSettingsJson(enabled);
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values[QuickSendbackSettingsKey] = quickSendbackSettings.Stringify();
        }

        #endregion

        #region リセット

        /// <summary>
        /// Removes the token, secret and id unless a generic user is signed in, then deletes every
        /// top-level container. That clears all per-server user data and the server token map, so
        /// the next path request draws a fresh token. Plain top-level values such as the language,
        /// server URI and reset flags are kept.
        /// </summary>
        public void Reset()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            // Must run before anything is removed, because IsGenericSignedIn needs the token and
            // secret to restore the user.
            if (!IsGenericSignedIn)
            {   // ジェネリックユーザーのサインイン状態は保持する.
                localSettings.Values.Remove(UserTokenKey);
                localSettings.Values.Remove(SafeUserSecretKey);
                localSettings.Values.Remove(UserIdKey);
            }
            // Container names are copied with ToList first, so deleting containers does not modify
            // the collection being enumerated.
            foreach (var entry in localSettings.Containers.Select(entry => entry.Key).ToList())
            {
                localSettings.DeleteContainer(entry);
            }
        }

        /// <summary>
        /// Restores and parses the stored user on every access. It is false when no user can be
        /// restored.
        /// </summary>
        public bool IsGenericSignedIn
        {
            get
            {
                var signedInUser = RestoreSignedInUser();
                return signedInUser != null && signedInUser.IsGenericUser;
            }
        }

        #endregion
    }
}
