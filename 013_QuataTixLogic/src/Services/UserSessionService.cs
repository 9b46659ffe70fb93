/*
 * Keeps track of the signed-in user and a per-user session that is built only when first needed.
 * It also wraps the remote client for sign-in, impersonation, sign-out and a few queries that need
 * no session. The user is restored lazily from the repository by RetrieveSignedInUser, so most
 * public members call that first to pick up a user saved earlier. GetUserSession builds the
 * UserSession from that user and keeps it until sign-out, the end of impersonation, a user refresh
 * or disposal. Each time the signed-in user is set, replaced or cleared, the capabilities handler
 * moves to the new object and ServerCapabilitiesChanged is raised on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services
{
    /// <summary>
    /// All the implemented interfaces work on the same two mutable fields, so a change made through
    /// one interface, such as sign-out, is seen by all the others.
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

        /// <summary>
        /// Null when nobody is signed in or when the saved user has not been restored yet;
        /// RetrieveSignedInUser fills it on demand.
        /// </summary>
        private ISignedInUserCore _signedInUser;
        /// <summary>
        /// Built by GetUserSession from the current _signedInUser, and disposed and set back to
        /// null whenever that user signs out, is replaced, or impersonation finishes.
        /// </summary>
        private UserSession _userSession;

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
            IUserSessionActivityRepository userSessionActivityRepository
            )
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

        public Credential ResetCredential()
        {
            // Only reads the saved credential from the repository; the signed-in user and the
            // session are left as they are.
            return _signedInUserRepository.RestoreCredential();
        }

        public async Task<ISignedInUser> SignInAsync(Credential credential, CancellationToken cancellationToken)
        {
            try
            {
                // Tears down any existing session and user first, so the new user never inherits
                // the old session or the old capabilities subscription. If the remote sign-in then
                // fails, _signedInUser stays null.
                await SignOutAsync().ConfigureAwait(continueOnCapturedContext: false);
                _signedInUser = await _remoteClientService.SignInAsync(credential, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Subscribes before raising, so that later capability changes reach listeners; the
                // direct call reports the new user's capabilities at once.
                _signedInUser.CapabilitiesChanged += OnServerCapabilitiesChanged;
                OnServerCapabilitiesChanged(this, EventArgs.Empty);
                return _signedInUser;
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
                {
                    throw new SignInException(_resourceLoader.GetString("Code_ServerOrAddressNotResolved"), ex);
                }
                // A failed connection, or any HResult from HTTP_E_STATUS_SERVER_ERROR through
                // HTTP_E_STATUS_VERSION_NOT_SUP inclusive, gets the server-error message.
                if (ex.HResult == HResults.WININET_E_CANNOT_CONNECT || (HResults.HTTP_E_STATUS_SERVER_ERROR <= ex.HResult && ex.HResult <= HResults.HTTP_E_STATUS_VERSION_NOT_SUP))
                {
                    throw new SignInException(_resourceLoader.GetString("Code_ServerError"), ex);
                }
                if (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                {
                    throw new SignInException(_resourceLoader.GetString("Code_SignInDenied"), ex);
                }
                // Any HResult not matched above falls through to the general sign-in-failed
                // message.
                throw new SignInException(_resourceLoader.GetString("Code_SignInFailed"), ex);
            }
        }

        public async Task GenericSignInAsync(Credential credential, CancellationToken cancellationToken)
        {
            ISignedInUser signedInUser = await SignInAsync(credential, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // A non-generic account is signed out again before the throw, so a failed call leaves
            // nobody signed in.
            if (!signedInUser.IsGenericUser)
            {
                await SignOutAsync().ConfigureAwait(continueOnCapturedContext: false);
                throw new SignInException(_resourceLoader.GetString("Code_NotGeneralUserAccount"));
            }
        }

        public async Task ImpersonateAsync(long userId, SecretText teacherPassword, CancellationToken cancellationToken)
        {
            // Restores the saved user first, so impersonation works even when this instance has
            // not loaded the user yet.
            RetrieveSignedInUser();

            if (_signedInUser == null)
                throw new SignedOutException(false);

            if (!_signedInUser.IsGenericUser)
                throw new InvalidUserTypeException("Not generic user.");

            try
            {
                await _remoteClientService.ImpersonateAsync(_signedInUser, userId, teacherPassword, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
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
                {
                    throw new SignInException(_resourceLoader.GetString("Code_ServerOrAddressNotResolved"), ex);
                }
                // Unlike SignInAsync, WININET_E_CANNOT_CONNECT is not tested here, so it ends in
                // the general sign-in-failed message.
                if (HResults.HTTP_E_STATUS_SERVER_ERROR <= ex.HResult && ex.HResult <= HResults.HTTP_E_STATUS_VERSION_NOT_SUP)
                {
                    throw new SignInException(_resourceLoader.GetString("Code_ServerError"), ex);
                }
                if (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                {
                    throw new SignInException(_resourceLoader.GetString("Code_SignInDenied"), ex);
                }
                throw new SignInException(_resourceLoader.GetString("Code_SignInFailed"), ex);
            }
        }

        public async Task SuspendSynchronizerAsync()
        {
            // These session forwarders do nothing when no session exists and, unlike
            // GetUserSession, never create one.
            if (_userSession != null)
            {
                await _userSession.SuspendSynchronizerAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public void ResumeSynchronizer()
        {
            if (_userSession != null)
            {
                _userSession.ResumeSynchronizer();
            }
        }

        public async Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> noteUploadProgress)
        {
            // Returns false when there is no session, without uploading anything.
            return (_userSession != null)
                ? await _userSession.UploadAllDirtyNotesAsync(cancellationToken, noteUploadProgress).ConfigureAwait(continueOnCapturedContext: false)
                : false;
        }

        public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
        {
            // Returns a new empty list when there is no session.
            return (_userSession != null)
                ? await _userSession.ListVersionConflictNotesAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false)
                : (new List<LocalNote>());
        }

        public async Task SignOutAsync()
        {
            // Restores first, so a saved user that this instance never loaded is still signed out
            // remotely.
            RetrieveSignedInUser();

            if (_userSession != null)
            {
                try
                {
                    // If disposing throws, the warning is logged and _userSession is still dropped,
                    // and sign-out of the user still goes ahead.
                    await _userSession.DisposeAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
                _userSession = null;
            }

            if (_signedInUser != null)
            {
                try
                {
                    // Generic and ordinary accounts use different remote sign-out calls; neither
                    // call can be cancelled.
                    if (_signedInUser.IsGenericUser)
                    {
                        await _remoteClientService.GenericSignOutAsync(_signedInUser, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    else
                    {
                        await _remoteClientService.SignOutAsync(_signedInUser, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
                finally
                {
                    // Runs in finally, so local state is cleared even when the remote call fails.
                    // The raised event then sees ServerCapabilities report Unknown because the
                    // user is null.
                    _signedInUser.CapabilitiesChanged -= OnServerCapabilitiesChanged;
                    _signedInUser = null;
                    OnServerCapabilitiesChanged(this, EventArgs.Empty);
                }
            }
        }

        public async Task<List<RemoteGrade>> ListGradeUserGoupAsync(CancellationToken cancellationToken)
        {
            // Each generic-user query restores the saved user first and hands it to the remote
            // client as it is.
            RetrieveSignedInUser();

            return await _remoteClientService.GenericUserListGradeUserGroupsAsync(_signedInUser, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<List<UserTag>> ListUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            return await _remoteClientService.GenericUserListUsersInGroupAsync(_signedInUser, userGroupId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<List<UserTag>> ListTeachersAsync(CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            return await _remoteClientService.GenericUserListTeachersAsync(_signedInUser, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task ValidateTeacherPasswordAsync(string teacherPassword, CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();

            await _remoteClientService.GenericUserValidateTeacherPasswordAsync(_signedInUser, teacherPassword, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task FinishImpersonationAsync()
        {
            RetrieveSignedInUser();

            // Disposes the session, which was built for the impersonated identity, so the next
            // GetUserSession call builds a fresh one.
            if (_userSession != null)
            {
                try
                {
                    await _userSession.DisposeAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
                _userSession = null;
            }

            // The remote sign-out runs only for a generic user who is personalized. _signedInUser
            // is not cleared, so IsSignedIn stays true afterwards.
            if (_signedInUser != null && _signedInUser.IsGenericUser && _signedInUser.IsPersonalized)
            {
                try
                {
                    await _remoteClientService.SignOutAsync(_signedInUser, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
            }
        }

        public bool IsSignedIn
        {
            get
            {
                // Reading this property can restore the saved user and so raise
                // ServerCapabilitiesChanged as a side effect.
                RetrieveSignedInUser();
                return (_signedInUser != null);
            }
        }

        public ISignedInUser SignedInUser
        {
            get
            {
                RetrieveSignedInUser();
                return _signedInUser;
            }
        }

        public ServerCapabilities ServerCapabilities
        {
            get
            {
                // Does not call RetrieveSignedInUser, so it reports Unknown until some other
                // member has restored the saved user.
                return (_signedInUser != null)
                    ? _signedInUser.GetCapabilities()
                    : ServerCapabilities.Unknown;
            }
        }

        public async Task RefreshSignedInUserIfPossibleAsync(CancellationToken cancellationToken)
        {
            RetrieveSignedInUser();
            // Returns without doing anything when there is no user to refresh.
            if (_signedInUser == null)
                return;

            try
            {
                ISignedInUserCore newSignedInUser = await _remoteClientService.RefreshSignedInUserIfPossibleAsync(_signedInUser, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // A null result means the remote client did not refresh; the current user is kept.
                if (newSignedInUser != null)
                {
                    // Moves the capabilities subscription from the old user object to the new one
                    // before the old one is dropped.
                    _signedInUser.CapabilitiesChanged -= OnServerCapabilitiesChanged;
                    _signedInUser = newSignedInUser;
                    _signedInUser.CapabilitiesChanged += OnServerCapabilitiesChanged;

                    // The existing session was built from the old user object, so it is disposed
                    // here and rebuilt from the new one on the next GetUserSession call.
                    if (_userSession != null)
                    {
                        await _userSession.DisposeAsync().ConfigureAwait(continueOnCapturedContext: false);
                        _userSession = null;
                    }

                    OnServerCapabilitiesChanged(this, EventArgs.Empty);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public async Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken)
        {
            return await _remoteClientService.QueryServerDateAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private void RetrieveSignedInUser()
        {
            // Only the repository is asked, and only while the field is null; a null result means
            // nobody is signed in and no event is raised.
            if (_signedInUser == null)
            {
                _signedInUser = _signedInUserRepository.RestoreSignedInUser();
                if (_signedInUser != null)
                {
                    _signedInUser.CapabilitiesChanged += OnServerCapabilitiesChanged;
                    OnServerCapabilitiesChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ServerCapabilitiesChanged;
        
        private void OnServerCapabilitiesChanged(object sender, EventArgs e)
        {
            // Raised through the UI dispatcher with this service as sender, whatever object raised
            // it. The null check runs inside the delegate, so the handlers present at dispatch
            // time are the ones called.
            UIThreadDispatcher.Dispatch(() =>
            {
                if (ServerCapabilitiesChanged != null)
                {
                    ServerCapabilitiesChanged(this, EventArgs.Empty);
                }
            });
        }

        public IUserSession GetUserSession()
        {
            if (_userSession == null)
            {
                // A session needs a user, so the saved user is restored first. When there still is
                // none, SignedOutException is thrown and no session is created.
                RetrieveSignedInUser();

                if (_signedInUser == null)
                {
                    throw new SignedOutException(false);
                }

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
            // Later calls return the same instance until one of the teardown paths sets the field
            // back to null.
            return _userSession;
        }

        public async Task DisposeAsync()
        {
            // Disposes only the session; the signed-in user and its capabilities subscription stay
            // in place.
            if (_userSession != null)
            {
                await _userSession.DisposeAsync().ConfigureAwait(continueOnCapturedContext: false);
                _userSession = null;
            }
        }

        public IResourceResolver GetResourceResolver()
        {
            // The resolver is the user session itself, so this call creates the session when
            // needed and throws SignedOutException when nobody is signed in.
            return GetUserSession();
        }

        public async Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken)
        {
            // This query and the trial-school calls below go straight to the remote client and do
            // not need a signed-in user.
            return await _remoteClientService.QueryServerCapabilitiesAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<bool> IsAvailableSchoolIdAsync(string code, CancellationToken cancellationToken)
        {
            return await _remoteClientService.IsAvailableSchoolIdAsync(code, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
        {
            await _remoteClientService.CreateTrialSchoolAsync(entry, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

    }

}
