using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Events;
using Prism.Windows.AppModel;

namespace QuataTix.Services
{
    /// <summary>
    ///     アプリケーションのためのユーザセッションサービスを実装します。
    /// </summary>
    public sealed class UserSessionService : IUserSessionService, IImpersonateService, ISignOutService, ISignInStatusKnown, IServerDateKnown, IUserSessionBootstrapper, IResourceResolverProvider, IServerCapabilitiesService, ISignInService, ITrialSchoolEntryService, IAsyncDisposable
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IWindowActivityMonitor _windowActivityMonitor;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INotificationAcceralator _notificationAcceralator;
        private readonly ISignedInUserRepository _signedInUserRepository;
        private readonly IRemoteClientService _remoteClientService;
        private readonly ILocalDatabaseService _localDatabaseService;
        private readonly IUserSessionActivityRepository _userSessionActivityRepository;

        private ISignedInUserCore _signedInUser;

        private UserSession _userSession;

        #region Constructor/finalizer

        /// <summary>
        ///     新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="resourceLoader">
        ///     ユーザへの情報表示で使用するリソースを読み込むための<see cref="IResourceLoader" />。
        /// </param>
        /// <param name="eventAggregator">
        ///     アプリケーション全域でイベントチャンネルを提供する<see cref="IEventAggregator" />。
        /// </param>
        /// <param name="exceptionHandlingService">
        ///     UI で発生した例外を処理する<see cref="IExceptionHandlingService" />。
        /// </param>
        /// <param name="windowActivityMonitor">
        ///     ビューのアクティブ状態の変化を監視する機能を提供する<see cref="IWindowActivityMonitor" />。
        /// </param>
        /// <param name="networkStatusMonitor">
        ///     ネットワークの状態の変化を監視する機能を提供する<see cref="INetworkStatusMonitor" />。
        /// </param>
        /// <param name="notificationAcceralator">
        ///     通知のスロットリングを支援する<see cref="INotificationAcceralator" />。
        /// </param>
        /// <param name="signedInUserRepository">
        /// サインインユーザ情報の管理機能を提供するリポジトリ。<see cref="ISignedInUserRepository" />。
        /// </param>
        /// <param name="remoteClientService">
        /// リモートサーバとやりとりする機能を提供する<see cref="IRemoteClientService" />。
        /// </param>
        /// <param name="localDatabaseService">
        /// ローカルストレージ内のデータベースにアクセスする機能を提供する<see cref="ILocalDatabaseService" />。
        /// </param>
        /// <param name="userSessionActivityRepository">
        ///     ユーザセッションアクティビティへのアクセスを提供する<see cref="IUserSessionActivityRepository"/>。
        /// </param>
        public UserSessionService(
            IResourceLoader resourceLoader,
            IEventAggregator eventAggregator,
            IExceptionHandlingService exceptionHandlingService,
            IWindowActivityMonitor windowActivityMonitor,
            INetworkStatusMonitor networkStatusMonitor,
            INotificationAcceralator notificationAcceralator,
            ISignedInUserRepository signedInUserRepository,
            IRemoteClientService remoteClientService,
            ILocalDatabaseService localDatabaseService,
            IUserSessionActivityRepository userSessionActivityRepository)
        {
            _resourceLoader = resourceLoader;
            _eventAggregator = eventAggregator;
            _exceptionHandlingService = exceptionHandlingService;
            _windowActivityMonitor = windowActivityMonitor;
            _networkStatusMonitor = networkStatusMonitor;
            _notificationAcceralator = notificationAcceralator;
            _signedInUserRepository = signedInUserRepository;
            _remoteClientService = remoteClientService;
            _localDatabaseService = localDatabaseService;
            _userSessionActivityRepository = userSessionActivityRepository;
        }

        #endregion

        #region IUserSessionBootstrapper members

        /// <summary>セッションを再開するためのユーザ資格情報を返します。</summary>
        /// <returns>常にユーザ資格情報を返します。</returns>
        /// <exception cref="StorageException">資格情報ストレージにアクセスできません。</exception>
        /// <exception cref="CryptographyException">資格情報を正しくデコードできません。</exception>
        /// <exception cref="ArgumentException">資格情報が正しいシリアライズフォーマットではありません。</exception>
        public Credential ResetCredential()
        {
            return _signedInUserRepository.RestoreCredential();
        }

        /// <summary>サインインを実行し、ユーザセッションの準備をします。</summary>
        /// <param name="credential">サインインに使用する資格情報。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <returns>成功すれば、<see cref="RemoteUser"/> を返すタスク。</returns>
        /// <exception cref="SignInException">
        /// サインインに失敗しました。
        /// または
        /// 資格情報の認証に失敗しました。
        /// または
        ///     Web API リクエストは <see cref="UnsupportedApiVersionException"/>
        ///     で失敗しました。
        /// または
        ///     Web API リクエストは <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        /// <exception cref="StorageException">
        ///     資格情報ストレージにアクセスできません。
        ///     または
        ///     ユーザセッションデータベースファイルを削除できません。
        ///     または
        ///     ユーザセッションデータベースファイルを作成できません。
        /// </exception>
        /// <exception cref="DatabaseInitializationException">ユーザセッションデータベースを初期化できません。</exception>
        public async Task<ISignedInUser> SignInAsync(Credential credential, CancellationToken cancellationToken)
        {
            // Sign out first so any earlier session is disposed and its server sign-out is
            // attempted before a new user is set. Failures in that step are logged there and do
            // not stop the new sign-in.
            await SignOutAsync();

            try
            {
                _signedInUser = await _remoteClientService.SignInAsync(credential, cancellationToken);

                // Subscribe before raising the event once by hand, so listeners see the new
                // server's capabilities right away and also hear about later changes.
                _signedInUser.CapabilitiesChanged += OnServerCapabilitiesChanged;
                OnServerCapabilitiesChanged(this, EventArgs.Empty);

                return _signedInUser;
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through unchanged, so callers can tell it apart from a
                // failed sign-in.
                throw;
            }
            catch (SignInException)
            {
                // A SignInException from the remote service already carries a user-facing message,
                // so it is not wrapped again.
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure is mapped by HResult to a localized SignInException, and the
                // original exception is kept as the inner exception. Name resolution is checked
                // first so that it gets its own message.
                if (ex.HResult == HResults.WININET_E_NAME_NOT_RESOLVED)
                    throw new SignInException(_resourceLoader.GetString("Code_ServerOrAddressNotResolved"), ex);

                // The && pair binds tighter than ||, so this means cannot-connect, or any HResult
                // in the inclusive range from server-error to version-not-supported. Both get the
                // server error message.
                if (ex.HResult == HResults.WININET_E_CANNOT_CONNECT || ex.HResult >= HResults.HTTP_E_STATUS_SERVER_ERROR && ex.HResult <= HResults.HTTP_E_STATUS_VERSION_NOT_SUP)
                    throw new SignInException(_resourceLoader.GetString("Code_ServerError"), ex);

                if (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                    throw new SignInException(_resourceLoader.GetString("Code_SignInDenied"), ex);

                // Any HResult not matched above falls back to the generic sign-in failure message.
                throw new SignInException(_resourceLoader.GetString("Code_SignInFailed"), ex);
            }
        }

        /// <summary>サインインを実行し、ジェネリックユーザセッションの準備をします。</summary>
        /// <param name="credential">サインインに使用する資格情報。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <returns>非同期の処理状況を表す <see cref="Task"/>。</returns>
        /// <exception cref="SignInException">
        /// 資格情報はジェネリックユーザに関するものではありません。
        /// または
        /// サインインに失敗しました。
        /// または
        /// 資格情報の認証に失敗しました。
        /// または
        ///     Web API リクエストは <see cref="UnsupportedApiVersionException"/>
        ///     で失敗しました。
        /// または
        ///     Web API リクエストは <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        /// <exception cref="OperationCanceledException">サインインはキャンセルされました。</exception>
        /// <exception cref="StorageException">
        ///     資格情報ストレージにアクセスできません。
        ///     または
        ///     ユーザセッションデータベースファイルを削除できません。
        ///     または
        ///     ユーザセッションデータベースファイルを作成できません。
        /// </exception>
        public async Task GenericSignInAsync(Credential credential, CancellationToken cancellationToken)
        {
            var signedInUser = await SignInAsync(credential, cancellationToken);
            // SignInAsync has already stored the user, so a non-generic account is signed out
            // again before throwing. Otherwise it would stay signed in.
            if (!signedInUser.IsGenericUser)
            {
                await SignOutAsync();
                throw new SignInException(_resourceLoader.GetString("Code_NotGeneralUserAccount"));
            }
        }

        /// <summary>指定したユーザへのなりすましを実行します。</summary>
        /// <param name="userId">なりすまし対象のユーザ ID。</param>
        /// <param name="teacherPassword">先生パスワード。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <exception cref="SignedOutException">
        /// サインインしていません。
        /// </exception>
        /// <exception cref="InvalidUserTypeException">
        /// サインインしているサーバユーザはジェネリックユーザではありません。
        /// </exception>
        /// <exception cref="SignInException">
        /// なりすましは認証に失敗しました。
        /// または
        /// Web API リクエストは <see cref="UnsupportedApiVersionException"/>
        /// で失敗しました。
        /// または
        /// Web API リクエストは <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        /// <exception cref="OperationCanceledException">なりすましはキャンセルされました。</exception>
        public async Task ImpersonateAsync(long userId, SecretText teacherPassword, CancellationToken cancellationToken)
        {
            // Load the stored user in case the in-memory field is still empty, for example after
            // an app restart.
            RetrieveSignedInUser();
            if (_signedInUser == null)
                throw new SignedOutException(false);

            // Only the shared generic account may act as another user.
            if (!_signedInUser.IsGenericUser)
                throw new InvalidUserTypeException("Not generic user.");

            try
            {
                await _remoteClientService.ImpersonateAsync(_signedInUser, userId, teacherPassword, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (SignInException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex.HResult == HResults.WININET_E_NAME_NOT_RESOLVED)
                    throw new SignInException(_resourceLoader.GetString("Code_ServerOrAddressNotResolved"), ex);

                // Unlike SignInAsync, cannot-connect is not in this check, so it gets the generic
                // failure message below.
                if (ex.HResult >= HResults.HTTP_E_STATUS_SERVER_ERROR && ex.HResult <= HResults.HTTP_E_STATUS_VERSION_NOT_SUP)
                    throw new SignInException(_resourceLoader.GetString("Code_ServerError"), ex);

                if (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                    throw new SignInException(_resourceLoader.GetString("Code_SignInDenied"), ex);

                throw new SignInException(_resourceLoader.GetString("Code_SignInFailed"), ex);
            }
        }

        /// <summary>リモートストレージとの同期処理を一時中断します。</summary>
        /// <returns>非同期処理の状況を表す <see cref="Task" />。</returns>
        /// <exception cref="StorageException">ローカルストレージにアクセスできません。</exception>
        public async Task SuspendSynchronizerAsync()
        {
            // With no active session there is no synchronizer to suspend, so this does nothing.
            if (_userSession != null)
                await _userSession.SuspendSynchronizerAsync();
        }

        /// <summary>リモートストレージとの同期処理を再開します。</summary>
        public void ResumeSynchronizer()
        {
            // With no active session there is nothing to resume.
            if (_userSession == null)
                return;

            _userSession.ResumeSynchronizer();
        }

        /// <summary>
        /// ダーティフラグが設定された全てのノートをアップロードします。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken" />。</param>
        /// <param name="noteUploadProgress">ノートバインダのアップロード進捗を通知する <see cref="IProgress{T}"/>。</param>
        /// <returns>
        /// 全てのノートのアップロードに成功すれば <see langword="true" />、アップロードに失敗したノートがあれば <see langword="false" /> を返すタスク。
        /// </returns>
        /// <exception cref="StorageException">ローカルストレージにアクセスできません。</exception>
        /// <exception cref="NotSignedInException">まだサインインしていません。</exception>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        /// <exception cref="InvalidUserTypeException">操作を許可されていないユーザタイプでした。</exception>
        /// <exception cref="DatabaseInitializationException">ローカルストレージ上のデータベースファイルが開けません。</exception>
        /// <exception cref="SignInException">
        /// 先生パスワードが違います。
        /// </exception>
        /// <exception cref="SignOutException">
        /// サーバユーザ情報が削除されました。
        /// または
        /// ストレージのパスワードが変更されました。
        /// </exception>
        /// <exception cref="UnsupportedApiVersionException">
        /// Web API 要求は <see cref="UnsupportedApiVersionException"/> で失敗しました。
        /// </exception>
        /// <exception cref="RemoteApiException">
        /// Web API 要求は <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        public async Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> noteUploadProgress)
        {
            // With no session, nothing could be uploaded, so this reports false rather than
            // throwing.
            if (_userSession == null)
                return false;

            return await _userSession.UploadAllDirtyNotesAsync(cancellationToken, noteUploadProgress);
        }

        /// <summary>
        /// ローカルのノートと同じ内容をサーバで更新した結果バージョン競合を起こしているノートを全て返します。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken" />。</param>
        /// <returns>ローカルのノートと同じ内容をサーバで更新した結果バージョン競合を起こしているノート。<see cref="LocalNote"/> のリスト。</returns>
        /// <exception cref="StorageException">ローカルストレージへアクセスできません。</exception>
        public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
        {
            // With no session, this returns an empty list, never null.
            if (_userSession == null)
                return new List<LocalNote>();

            return await _userSession.ListVersionConflictNotesAsync(cancellationToken);
        }

        /// <summary>サインアウトを実行します。</summary>
        /// <returns>非同期の処理状況を表す <see cref="Task"/>。</returns>
        /// <exception cref="StorageException">資格情報ストレージにアクセスできません。</exception>
        public async Task SignOutAsync()
        {
            // Load the stored user first, so sign-out also works when the in-memory field was
            // never filled in this run.
            RetrieveSignedInUser();

            if (_userSession != null)
            {
                try
                {
                    await _userSession.DisposeAsync();
                }
                catch (Exception ex)
                {
                    // ディスポーズに失敗しても、ユーザセッションを変数から放り出します。
                    // ノートをモニタリングする処理や Web API との同期処理は終了しませんが、
                    // 実際にディスポーズされるまでの間だけなので、影響はそれほど大きくはないはずです。
                    Log.Warn(ex);
                }
                _userSession = null;
            }

            if (_signedInUser != null)
            {
                try
                {
                    // Generic accounts and personal accounts use separate sign-out calls.
                    // CancellationToken.None keeps the sign-out from being cut short by a caller's
                    // cancellation.
                    if (_signedInUser.IsGenericUser)
                        await _remoteClientService.GenericSignOutAsync(_signedInUser, CancellationToken.None);
                    else
                        await _remoteClientService.SignOutAsync(_signedInUser, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    // ネットワークエラーなどで通信できなかった場合でもサインアウトできるように、
                    // まずは上記で 認証資格情報削除要求メソッドで例外が出ないようにして、
                    // とりあえずローカルストレージの認証資格情報ファイルを削除して、
                    // ユーザセッションは結局サインアウトしたように振る舞います。
                    // （ユーザ目線ではサインアウトできなかったように見えてしまいますが。。。）
                    Log.Warn(ex);
                }

                // Unsubscribe before dropping the reference, so the old user object no longer
                // raises this service's event.
                _signedInUser.CapabilitiesChanged -= OnServerCapabilitiesChanged;
                _signedInUser = null;
                // Raise the event after clearing the user, so listeners read
                // ServerCapabilities.Unknown.
                OnServerCapabilitiesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     指定したグレードに所属するすべてのユーザーグループの一覧を取得します。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken" /> で、キャンセルを通知します。</param>
        /// <returns>ユーザグループの非同期操作。</returns>
        /// <exception cref="NotSignedInException">
        /// サインインユーザ情報が登録されていません。
        /// </exception>
        /// <exception cref="InvalidUserTypeException">
        /// サインインしているサーバユーザはジェネリックユーザではありません。
        /// </exception>
        /// <exception cref="OperationCanceledException">呼び出しはキャンセルされました。</exception>
        public async Task<List<RemoteGrade>> ListGradeUserGoupAsync(CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            // The user loaded from storage is passed as is, even when it is null.
            return await _remoteClientService.GenericUserListGradeUserGroupsAsync(_signedInUser, cancellationToken);
        }

        /// <summary>
        ///     指定したユーザーグループ内のすべてのユーザーの一覧を取得します。
        /// </summary>
        /// <param name="userGroupId">ユーザーグループID。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken" /> で、キャンセルを通知します。</param>
        /// <returns>ユーザの非同期操作。</returns>
        /// <exception cref="NotSignedInException">
        /// サインインユーザ情報が登録されていません。
        /// </exception>
        /// <exception cref="InvalidUserTypeException">
        /// サインインしているサーバユーザはジェネリックユーザではありません。
        /// </exception>
        /// <exception cref="OperationCanceledException">
        /// キャンセルがリクエストされました。
        /// </exception>
        public async Task<List<UserTag>> ListUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            return await _remoteClientService.GenericUserListUsersInGroupAsync(_signedInUser, userGroupId, cancellationToken);
        }

        /// <summary>
        ///     先生の一覧を取得します。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken" /> で、キャンセルを通知します。</param>
        /// <returns>先生ユーザの一覧。</returns>
        /// <exception cref="NotSignedInException">
        /// サインインユーザ情報が登録されていません。
        /// </exception>
        /// <exception cref="InvalidUserTypeException">
        /// サインインしているサーバユーザはジェネリックユーザではありません。
        /// </exception>
        /// <exception cref="OperationCanceledException">
        /// キャンセルがリクエストされました。
        /// </exception>
        public async Task<List<UserTag>> ListTeachersAsync(CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            return await _remoteClientService.GenericUserListTeachersAsync(_signedInUser, cancellationToken);
        }

        /// <summary>
        /// 現在ジェネリックユーザでサインインしているサーバに対して、先生パスワードを検証します。
        /// </summary>
        /// <param name="teacherPassword">先生パスワード。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken" />。</param>
        /// <returns>非同期の処理状況を表す <see cref="Task"/>。</returns>
        /// <exception cref="InvalidUserTypeException">
        /// サインインしているサーバユーザはジェネリックユーザではありません。
        /// </exception>
        /// <exception cref="SignInException">
        /// 先生パスワードが違います。
        /// または
        /// Web API リクエストは <see cref="UnsupportedApiVersionException"/>
        /// で失敗しました。
        /// または
        /// Web API リクエストは <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        public async Task ValidateTeacherPasswordAsync(string teacherPassword, CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            await _remoteClientService.GenericUserValidateTeacherPasswordAsync(_signedInUser, teacherPassword, cancellationToken);
        }

        /// <summary>
        /// なりすましを解除します。
        /// </summary>
        /// <returns>非同期処理の状況を表す <see cref="Task" />。</returns>
        /// <exception cref="StorageException">ローカルストレージにアクセスできません。</exception>
        public async Task FinishImpersonationAsync()
        {
            // Load the stored user so the personalized check below sees it even after a restart.
            RetrieveSignedInUser();

            if (_userSession != null)
            {
                try
                {
                    await _userSession.DisposeAsync();
                }
                catch (Exception ex)
                {
                    // ディスポーズに失敗しても、ユーザセッションを変数から放り出します。
                    // ノートをモニタリングする処理や Web API との同期処理は終了しませんが、
                    // 実際にディスポーズされるまでの間だけなので、影響はそれほど大きくはないはずです。
                    Log.Warn(ex);
                }
                _userSession = null;
            }

            // Only a generic account that is personalized gets the remote sign-out. A plain
            // generic account stays signed in, and the field is left as it is in both cases.
            if (_signedInUser != null && _signedInUser.IsGenericUser && _signedInUser.IsPersonalized)
            {
                try
                {
                    // 先生が ID とパスワードを入力して生徒をなりすましでログインしたとき、
                    // ローカルストレージに先生の情報が残ってしまっているので、
                    // それを消して、匿名でログインが求められる状況につなげる。
                    await _remoteClientService.SignOutAsync(_signedInUser, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
            }
        }

        /// <summary>
        /// サインインしているかどうかを返します。
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                // Reading this property may load the user from storage and raise
                // ServerCapabilitiesChanged as a side effect.
                RetrieveSignedInUser();
                return _signedInUser != null;
            }
        }

        /// <summary>
        /// サインインしているユーザを返します。サインインしていなければ <see langword="null"/>。
        /// </summary>
        public ISignedInUser SignedInUser
        {
            get
            {
                RetrieveSignedInUser();
                return _signedInUser;
            }
        }

        /// <summary>
        /// サインインしているサーバの能力を返します。
        /// </summary>
        public ServerCapabilities ServerCapabilities
        {
            get
            {
                // This does not load from storage, so it reports Unknown until something else has
                // filled the field, even if a stored user exists.
                if (_signedInUser == null)
                    return ServerCapabilities.Unknown;

                return _signedInUser.GetCapabilities();
            }
        }

        /// <summary>
        /// サーバの能力が必要であれば、<see cref="SignedInUser"/> の情報を新しくします。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <returns>非同期処理を表す <see cref="Task"/>。</returns>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        public async Task RefreshSignedInUserIfPossibleAsync(CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();
            if (_signedInUser == null)
                return;

            try
            {
                // A null result means no newer user information is available, and the current user
                // and session are kept.
                var newSignedInUser = await _remoteClientService.RefreshSignedInUserIfPossibleAsync(_signedInUser, cancellationToken);
                if (newSignedInUser != null)
                {
                    // Move the event subscription from the old user object to the new one, so only
                    // the current user raises capability changes.
                    _signedInUser.CapabilitiesChanged -= OnServerCapabilitiesChanged;
                    _signedInUser = newSignedInUser;
                    _signedInUser.CapabilitiesChanged += OnServerCapabilitiesChanged;

                    if (_userSession != null)
                    {
                        // The session was built around the old user object. Disposing it makes the
                        // next GetUserSession build one with the new user.
                        await _userSession.DisposeAsync();
                        _userSession = null;
                    }

                    OnServerCapabilitiesChanged(this, EventArgs.Empty);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates. Every other failure is only logged, because this
                // refresh is optional.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        /// <summary>
        /// サーバの現在日時を問い合わせ、結果を返します。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken" />。</param>
        /// <returns>サーバの日時。情報を得られなかった場合は <see langword="null"/>。</returns>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        public async Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken)
        {
            // Per the contract, this returns null when the server date cannot be obtained.
            return await _remoteClientService.QueryServerDateAsync(cancellationToken);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Loads the user from storage only while the field is null, so the handler is attached at
        /// most once for each user loaded. A null result leaves the service signed out.
        /// </summary>
        private void RetrieveSignedInUser()
        {
            if (_signedInUser == null)
            {
                _signedInUser = _signedInUserRepository.RestoreSignedInUser();
                if (_signedInUser != null)
                {
                    _signedInUser.CapabilitiesChanged += OnServerCapabilitiesChanged;
                    // Raise the event once so listeners pick up the capabilities of the restored
                    // user.
                    OnServerCapabilitiesChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        /// <summary>
        /// サーバの能力が変化されたら発生します。
        /// </summary>
        public event EventHandler ServerCapabilitiesChanged;

        /// <summary>
        /// The event is posted to the UI thread without being awaited. Handlers therefore run after
        /// the current caller has moved on, never inline.
        /// </summary>
        private void OnServerCapabilitiesChanged(object sender, EventArgs e)
        {
            // INotifyPropertyChanged に関してバインディングが動作しなくなるので
            // UIThreadDispatcher.PostAsync を使うが、
            // .NET 4.5 での Workaround である AwaitableToObservableAdapter が
            // 使われないほうが動作が良い（クラッシュしない）ので、 Post を使う
            UIThreadDispatcher.Post(() =>
            {
                ServerCapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        #region IResourceResolverProvider members

        /// <summary>
        ///     <see cref="IResourceResolver" /> を返します。
        /// </summary>
        /// <returns><see cref="IResourceResolver" />。</returns>
        /// <exception cref="SignedOutException">
        ///     サインイン状態ではありません。
        /// </exception>
        public IResourceResolver GetResourceResolver()
        {
            // This builds the session on first use and throws SignedOutException when no user is
            // signed in.
            return GetUserSession();
        }

        /// <summary>
        ///     <see cref="IUserSession" /> を返します。
        /// </summary>
        /// <returns><see cref="IUserSession" />。</returns>
        /// <exception cref="SignedOutException">
        ///     サインイン状態ではありません。
        /// </exception>
        public IUserSession GetUserSession()
        {
            // The session is created lazily and reused until it is disposed and set back to null.
            if (_userSession == null)
            {
                RetrieveSignedInUser();
                // Load the stored user before deciding whether the app is signed out.
                if (_signedInUser == null)
                    throw new SignedOutException(false);

                _userSession = new UserSession(
                    _resourceLoader,
                    _eventAggregator,
                    _exceptionHandlingService,
                    _windowActivityMonitor,
                    _networkStatusMonitor,
                    _notificationAcceralator,
                    _remoteClientService,
                    _localDatabaseService,
                    _userSessionActivityRepository,
                    _signedInUser);
            }
            return _userSession;
        }

        /// <summary>
        ///     リソースを破棄します。
        /// </summary>
        /// <returns>非同期のオペレーションの状況を表す <see cref="Task" />。</returns>
        public async Task DisposeAsync()
        {
            // Only the session is disposed. The signed-in user and its event subscription stay in
            // place.
            if (_userSession != null)
            {
                await _userSession.DisposeAsync();
                _userSession = null;
            }
        }

        #endregion

        #region IServerCapabilitiesService members

        /// <summary>
        /// 認証なしでサーバに接続して能力を問い合わせます。
        /// </summary>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <returns>問い合わせに成功した場合はサーバの情報。失敗した場合は <see langword="null"/>。</returns>
        public async Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken)
        {
            // Per the contract, this returns null when the query fails. It needs no signed-in
            // user.
            return await _remoteClientService.QueryServerCapabilitiesAsync(cancellationToken);
        }
        #endregion

        #region ISignInService members

        /// <summary>指定した学校 ID が使用可能であるかを判定します。</summary>
        /// <param name="code">判定対象の学校 ID。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <returns>成功したら <see langword="true" />。そうでなければ <see langword="false" />。</returns>
        /// <exception cref="SignInException">
        /// Web API リクエストは <see cref="UnsupportedApiVersionException"/>
        /// で失敗しました。
        /// または
        /// Web API リクエストは <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        public async Task<bool> IsAvailableSchoolIdAsync(string code, CancellationToken cancellationToken)
        {
            // This needs no signed-in user and is passed straight to the remote service.
            return await _remoteClientService.IsAvailableSchoolIdAsync(code, cancellationToken);
        }
        #endregion

        #region ITrialSchoolEntryService members

        /// <summary>トライアルスクールを新規登録します。</summary>
        /// <param name="entry">トライアルスクールの情報。</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/>。</param>
        /// <exception cref="SignInException">
        /// Web API リクエストは <see cref="UnsupportedApiVersionException"/>
        /// で失敗しました。 
        /// または Web API リクエストは <see cref="RemoteApiException"/> で失敗しました。
        /// </exception>
        /// <exception cref="OperationCanceledException">オペレーションはキャンセルされました。</exception>
        public async Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
        {
            // This needs no signed-in user and is passed straight to the remote service.
            await _remoteClientService.CreateTrialSchoolAsync(entry, cancellationToken);
        }
        #endregion
    }
}
