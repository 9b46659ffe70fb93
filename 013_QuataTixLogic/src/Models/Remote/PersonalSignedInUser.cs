/*
 * Holds the session of an individually signed-in personal account: one token, its secret and the
 * user, guarded by a single lock. Every generic-user member throws InvalidUserTypeException, so
 * callers using the shared interface need to check IsGenericUser first. Reading the credential or
 * token, and expiring or renewing it, require both token and secret to be present and throw
 * SignedOutException otherwise. Renewal swaps in the new token and school data and refreshes
 * capabilities only on an API version change. It then raises CapabilitiesChanged after leaving the
 * lock.
 */
using System;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// 個人ユーザーでのセッション情報。
    /// </summary>
    public sealed class PersonalSignedInUser : ISignedInUserCore, ISignedInUser
    {
        /// <summary>
        /// Reentrant monitor for all mutable fields; EnsureSignedIn takes it again while callers
        /// already hold it.
        /// </summary>
        private readonly object _lockObject;
        private ServerInformation _serverInformation;
        private ServerCapabilities _serverCapabilities;

        // 個人ユーザーとしてのセッション情報。
        // ページを開くときなど、ログイン操作を行わなくてよいときに参考にする。
        private SignedInToken _personalToken;
        /// <summary>
        /// Cleared together with the token by InvalidatePersonalUser. A null secret passed to the
        /// constructor makes every EnsureSignedIn call fail.
        /// </summary>
        private SecretText _personalSecret;
        /// <summary>
        /// Never cleared, so PersonalUser still returns it after invalidation.
        /// </summary>
        private RemoteUser _personalUser;
        private long _schoolDocumentGroupId;
        private string _schoolName;
        private long _teacherDocumentGroupId;

        /// <summary>
        /// 個人ユーザーとしてサインインしているユーザー情報を生成する。
        /// </summary>
        public PersonalSignedInUser(SignedInToken personalToken,
            string schoolName,
            RemoteUser personalUser, SecretText personalSecret, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            // Only the token and user are checked; the secret, school name and ids are stored as
            // given.
            if (personalToken == null) throw new ArgumentNullException(nameof(personalToken));
            if (personalUser == null) throw new ArgumentNullException(nameof(personalUser));

            _lockObject = new object();
            _serverInformation = personalToken.ServerInformation;
            _serverCapabilities = personalToken.GetCapabilities();
            _personalToken = personalToken;
            _personalSecret = personalSecret;
            _personalUser = personalUser;
            _schoolName = schoolName;
            _schoolDocumentGroupId = schoolDocumentGroupId;
            _teacherDocumentGroupId = teacherDocumentGroupId;
        }

        public ServerInformation ServerInformation
        {
            get
            {
                lock (_lockObject)
                {
                    return _serverInformation;
                }
            }
        }

        public ServerCapabilities GetCapabilities()
        {
            lock (_lockObject)
            {
                return _serverCapabilities;
            }
        }

        /// <summary>
        /// Raised only by RenewalPersonalToken, and only when the new token's ApiVersion differs
        /// from the stored capabilities. It is raised after the lock is released.
        /// </summary>
        public event EventHandler CapabilitiesChanged;

        /// <summary>
        /// サインインユーザー（個人機器）が現在所属する学校の名前を取得する。
        /// </summary>
        public string SchoolName
        {
            get
            {
                lock (_lockObject)
                {
                    return _schoolName;
                }
            }
        }

        /// <summary>
        /// 現在所属する学校が所有する「汎用ドキュメンツリスト」のドキュメンツリストIDを取得する。
        /// </summary>
        public long SchoolDocumentGroupId
        {
            get
            {
                lock (_lockObject)
                {
                    return _schoolDocumentGroupId;
                }
            }
        }

        /// <summary>
        /// 現在所属する学校が所有する「先生用ドキュメンツリスト」のドキュメンツリスト Id を取得する。
        /// </summary>
        public long TeacherDocumentGroupId
        {
            get
            {
                lock (_lockObject)
                {
                    return _teacherDocumentGroupId;
                }
            }
        }

        /// <summary>
        /// <c>false</c> を返す。
        /// </summary>
        public bool IsGenericUser => false;

        /// <summary>
        /// 汎用ユーザーではないので、常に <see cref="InvalidUserTypeException"/> をスローする。
        /// </summary>
        public RemoteUser GenericUser => throw new InvalidUserTypeException("Not generic user.");

        /// <summary>
        /// <c>true</c> を返す。
        /// </summary>
        public bool IsPersonalized => true;

        /// <summary>
        /// 個人機器に保存されているサインイン情報を取得する。
        /// </summary>
        public RemoteUser PersonalUser
        {
            get
            {
                lock (_lockObject)
                {
                    return _personalUser;
                }
            }
        }

        /// <summary>
        /// 個人機器に保存されているサインイン情報を取得する。
        /// </summary>
        public Credential SignInCredential
        {
            get
            {
                lock (_lockObject)
                {
                    // Throws SignedOutException(false) if the token or secret has been cleared, so
                    // no credential is built from a missing secret.
                    this.EnsureSignedIn();
                    return new Credential(_personalUser.SignInId, _personalSecret);
                }
            }
        }

        /// <summary>
        /// 個人ユーザーとしてのセッション情報を破棄する手段を提供する。
        /// </summary>
        public void Invalidate()
        {
            // Afterwards SignInCredential, GetPersonalToken, ExpirePersonalToken and
            // RenewalPersonalToken all throw SignedOutException. IsPersonalized, PersonalUser and
            // the school fields keep their values.
            this.InvalidatePersonalUser();
        }

        /// <summary>
        /// 汎用ユーザーのみ使用可能。
        /// </summary>
        public SignedInToken GetGenericToken()
        {
            // Throws whatever the session state is; no lock is taken and no sign-in check runs.
            throw new InvalidUserTypeException("Not generic user.");
        }

        /// <summary>
        /// 汎用ユーザーのみ使用可能。
        /// </summary>
        public SecretText GenericTeacherPassword
        {
            get
            {
                throw new InvalidUserTypeException("Not generic user.");
            }
        }

        /// <summary>
        /// Throws instead of clearing anything; the personal session is cleared through Invalidate
        /// or InvalidatePersonalUser.
        /// </summary>
        public void InvalidateGenericUser()
        {
            throw new InvalidUserTypeException("Not generic user.");
        }

        public void ExpireGenericToken(string authToken)
        {
            throw new InvalidUserTypeException("Not generic user.");
        }

        public void RenewalGenericToken(string schoolName, SignedInToken genericToken, RemoteUser genericUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            throw new InvalidUserTypeException("Not generic user.");
        }

        /// <summary>
        /// Impersonation layers onto a generic session, so a personal user rejects it outright.
        /// </summary>
        public void Impersonate(string schoolName, SignedInToken personalToken, RemoteUser personalUser, SecretText genericTeacherPassword, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            throw new InvalidUserTypeException("Not generic user.");
        }


        /// <summary>
        /// サインインユーザー（現在の生徒や機器）のセッション情報を取得する。
        /// このセッション情報を使用してAPIにアクセスする。
        /// </summary>
        public SignedInToken GetPersonalToken()
        {
            lock (_lockObject)
            {
                EnsureSignedIn();
                return _personalToken;
            }
        }

        /// <summary>
        /// 保存されているPersonalUserに関する情報を破棄する。
        /// </summary>
        public void InvalidatePersonalUser()
        {
            lock (_lockObject)
            {
                _personalToken = null;
                _personalSecret = null;
            }
        }

        /// <summary>
        /// サインインユーザー（個人機器）のセッション情報が、AuthTokenと一致しているか検証して、再ログインが必要であるというマークを付与する。
        /// </summary>
        public void ExpirePersonalToken(string authToken)
        {
            lock (_lockObject)
            {
                this.EnsureSignedIn();
                // Replaces the token with whatever Expire returns for the given auth token, after
                // confirming that the token and secret are still present.
                _personalToken = _personalToken.Expire(authToken);
                Log.Info("Expired(Personal)");
            }
        }

        /// <summary>
        /// Cannot restore a session after Invalidate, because EnsureSignedIn throws before anything
        /// is stored. The secret is kept; only the token, user, school name and ids change.
        /// </summary>
        public void RenewalPersonalToken(string schoolName, SignedInToken personalToken, RemoteUser personalUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            var capabilitiesChanged = false;
            lock (_lockObject)
            {
                this.EnsureSignedIn();
                _serverInformation = personalToken.ServerInformation;
                // Example: stored capabilities at ApiVersion 2 and a renewed token at 2 keep the
                // capabilities and raise no event. A token at 3 replaces them and raises
                // CapabilitiesChanged once the lock is released.
                capabilitiesChanged = _serverCapabilities.ApiVersion != personalToken.ApiVersion;
                if (capabilitiesChanged)
                {
                    _serverCapabilities = personalToken.GetCapabilities();
                }
                _personalToken = personalToken;
                _personalUser = personalUser;
                _schoolName = schoolName;
                _schoolDocumentGroupId = schoolDocumentGroupId;
                _teacherDocumentGroupId = teacherDocumentGroupId;
                Log.Info("Renewal(Personal)");
            }
            if (capabilitiesChanged)
            {
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void EnsureSignedIn()
        {
            lock (_lockObject)
            {
                // （アプリ的に）持っていてはいけないものがnullだったらダメ、という判定。
                if (_personalToken == null || _personalSecret == null)
                {
                    // Passes false, the same flag GenericSignedInUser uses for its generic-session
                    // check.
                    throw new SignedOutException(false);
                }
            }
        }
    }
}
