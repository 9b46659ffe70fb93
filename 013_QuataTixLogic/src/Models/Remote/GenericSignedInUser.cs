/*
 * Holds the session state of a shared generic account, plus an optional impersonated personal
 * session layered on top of it, and guards every field with one lock object. Construction requires
 * a generic token and user. Impersonate then adds a personal token, and the Renewal and Expire
 * methods replace tokens in place; each first checks that the matching session still exists and
 * throws SignedOutException otherwise. Server information is taken from whichever token was last
 * supplied. Capabilities are refreshed and CapabilitiesChanged fires only when the API version
 * differs, after the lock is released. Invalidating the generic session also drops the personal
 * one.
 */
using System;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// 汎用ユーザーでのセッション情報。
    /// </summary>
    public sealed class GenericSignedInUser : ISignedInUserCore, ISignedInUser
    {
        /// <summary>
        /// Single monitor for all mutable fields. C# locks are reentrant, so the private Validate
        /// methods and InvalidatePersonalUser can take it again while a caller already holds it.
        /// </summary>
        private readonly object _lockObject;
        private ServerInformation _serverInformation;
        /// <summary>
        /// Replaced only when a new token reports a different ApiVersion than these capabilities.
        /// Otherwise the capabilities from the constructor or from the last version change are
        /// kept.
        /// </summary>
        private ServerCapabilities _serverCapabilities;

        // 汎用ページユーザーとしてのセッション情報。
        // ページの準備が出来ているとき、または授業としての操作を行うときに参考にする。
        private SignedInToken _genericToken;
        // サインインの為に必要なパスワード。
        private SecretText _genericUserPassword;
        /// <summary>
        /// Set only by Impersonate and cleared by InvalidatePersonalUser; the constructor leaves it
        /// null.
        /// </summary>
        private SecretText _genericTeacherPassword;
        // 汎用ユーザー、もしくは生徒が所属する授業において、授業の先生やアバターの画像を検索するために参照するユーザー。
        private RemoteUser _genericUser;

        // 学校のあだ名。
        private string _schoolName;

        // 学校のドキュメンツリスト。
        private long _schoolDocumentGroupId;
        // 先生用のドキュメントグループ。
        // 他の端末からこの授業に入ったときに、先生用のページ（授業■ ページ）を準備する。
        private long _teacherDocumentGroupId;

        // なりすましユーザーでのセッション情報。
        // サーバー操作を行うとき（API直）に参考にする。
        private SignedInToken _personalToken;
        /// <summary>
        /// Set by Impersonate and RenewalPersonalToken but never cleared, so it can outlive the
        /// personal token.
        /// </summary>
        private RemoteUser _personalUser;

        /// <summary>
        /// 汎用ユーザーとしてサインインしているユーザー情報を生成する。
        /// </summary>
        public GenericSignedInUser(SignedInToken genericToken, string schoolName, RemoteUser genericUser, SecretText genericUserPassword, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            // Only the token and user are checked; schoolName and both group ids are stored as
            // given. A null password is accepted here, but every later ValidateGenericUser call
            // then throws.
            if (genericToken == null) throw new ArgumentNullException(nameof(genericToken));
            // genericUserPasswordはユーザーにより入力されるので検証しない。
            if (genericUser == null) throw new ArgumentNullException(nameof(genericUser));

            _lockObject = new object();
            _serverInformation = genericToken.ServerInformation;
            _serverCapabilities = genericToken.GetCapabilities();
            _genericToken = genericToken;
            _genericUserPassword = genericUserPassword;
            _genericUser = genericUser;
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
        /// Raised by RenewalGenericToken, Impersonate and RenewalPersonalToken only when the
        /// incoming token's ApiVersion differs from the stored capabilities. It is always raised
        /// after the lock has been released.
        /// </summary>
        public event EventHandler CapabilitiesChanged;

        /// <summary>
        /// サインインユーザー（現在の生徒や機器）が現在所属する学校の名前を取得する。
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
        /// <c>true</c> を返す。
        /// </summary>
        public bool IsGenericUser => true;

        /// <summary>
        /// 汎用ユーザーの情報を取得する。
        /// </summary>
        public RemoteUser GenericUser
        {
            get
            {
                lock (_lockObject)
                {
                    return _genericUser;
                }
            }
        }

        /// <summary>
        /// True once Impersonate has stored a personal token. It stays true until
        /// InvalidatePersonalUser clears that token, which Invalidate and InvalidateGenericUser
        /// also reach.
        /// </summary>
        public bool IsPersonalized
        {
            get
            {
                lock (_lockObject)
                {
                    return _personalToken != null;
                }
            }
        }

        /// <summary>
        /// Not validated. After invalidation it still returns the last impersonated user, or null
        /// if Impersonate was never called.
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
        /// 汎用ユーザーのサインイン情報を取得する。
        /// </summary>
        public Credential SignInCredential
        {
            get
            {
                lock (_lockObject)
                {
                    // Throws SignedOutException when the generic token or password has been
                    // cleared, so a credential is never built from a missing password. The sign-in
                    // id comes from the current generic user, which RenewalGenericToken may have
                    // replaced.
                    this.ValidateGenericUser();
                    return new Credential(_genericUser.SignInId, _genericUserPassword);
                }
            }
        }

        /// <summary>
        /// 汎用ユーザーとしてのセッション情報を破棄する。
        /// また、なりすましているなら、破棄する。
        /// </summary>
        public void Invalidate()
        {
            // Delegates to InvalidateGenericUser, which clears both the generic session and any
            // personal session.
            this.InvalidateGenericUser();
        }

        /// <summary>
        /// 現在のセッション情報を取得する。
        /// </summary>
        public SignedInToken GetGenericToken()
        {
            lock (_lockObject)
            {
                this.ValidateGenericUser();
                return _genericToken;
            }
        }

        /// <summary>
        /// GenericTeacherPasswordを取得する
        ///     汎用先生ユーザーのパスワードを取得する、或いは<see cref="SignedOutException"/> がスローされる。
        /// </summary>
        public SecretText GenericTeacherPassword
        {
            get
            {
                lock (_lockObject)
                {
                    // Checks the personal session rather than the generic one, because only
                    // Impersonate sets this password. Before impersonation, or after
                    // InvalidatePersonalUser, it throws SignedOutException(true).
                    this.ValidatePersonalUser();
                    return _genericTeacherPassword;
                }
            }
        }
        

        /// <summary>
        /// GenericTokenを無効にする。
        /// </summary>
        public void InvalidateGenericUser()
        {
            lock (_lockObject)
            {
                // Invalidateするのはこれだけでよい。（他のフィールド値はContextSelectorなどから参照する）
                this.InvalidatePersonalUser();
                // After this, every ValidateGenericUser call throws. That blocks GetGenericToken,
                // SignInCredential, ExpireGenericToken, RenewalGenericToken and Impersonate, and
                // no method of this object sets the generic token again.
                _genericToken = null;
                _genericUserPassword = null;
            }
        }

        /// <summary>
        /// AuthTokenを受け取り、指定したTokenに有効期限切れのフラグを追加する。
        /// </summary>
        public void ExpireGenericToken(string authToken)
        {
            lock (_lockObject)
            {
                this.ValidateGenericUser();
                // The token is replaced by whatever Expire returns for the given auth token. If
                // the session is already gone, SignedOutException is thrown first and nothing
                // changes.
                _genericToken = _genericToken.Expire(authToken);
                Log.Info("Expired(Generic)");
            }
        }

        /// <summary>
        /// Requires a live generic session. It replaces the generic token, user, school name and
        /// group ids, but leaves the password and any personal session untouched.
        /// </summary>
        public void RenewalGenericToken(string schoolName, SignedInToken genericToken, RemoteUser genericUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            var capabilitiesChanged = false;
            lock (_lockObject)
            {
                this.ValidateGenericUser();
                _serverInformation = genericToken.ServerInformation;
                // Example: stored capabilities at ApiVersion 3 and a new token at 3 keep the old
                // capabilities and raise nothing. A token at 4 replaces them and raises
                // CapabilitiesChanged after the lock. ServerInformation is replaced in both cases.
                capabilitiesChanged = _serverCapabilities.ApiVersion != genericToken.ApiVersion;
                if (capabilitiesChanged)
                {
                    _serverCapabilities = genericToken.GetCapabilities();
                }
                _genericToken = genericToken;
                _genericUser = genericUser;
                _schoolName = schoolName;
                _schoolDocumentGroupId = schoolDocumentGroupId;
                _teacherDocumentGroupId = teacherDocumentGroupId;
                Log.Info("Renewal(Generic)");
            }
            // The flag was captured inside the lock so the event can be raised after the lock is
            // released, keeping subscriber code out of the locked section.
            if (capabilitiesChanged)
            {
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 渡したTeacherUserでなりすましているユーザー情報として設定する。
        /// </summary>
        public void Impersonate(string schoolName, SignedInToken personalToken, RemoteUser personalUser, SecretText genericTeacherPassword, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            // Layers a personal session onto the generic one and requires the generic session to
            // be valid. Unlike the renewal methods, it writes no log entry.
            var capabilitiesChanged = false;
            lock (_lockObject)
            {
                this.ValidateGenericUser();
                _serverInformation = personalToken.ServerInformation;
                // The generic token is replaced by the result of UpdateApiVersion with the
                // personal token's ApiVersion. This happens before the capabilities comparison
                // below.
                _genericToken = _genericToken.UpdateApiVersion(personalToken.ApiVersion);
                capabilitiesChanged = _serverCapabilities.ApiVersion != personalToken.ApiVersion;
                if (capabilitiesChanged)
                {
                    _serverCapabilities = personalToken.GetCapabilities();
                }
                // Calling Impersonate again while already impersonating overwrites the previous
                // personal token, teacher password and user without any check.
                _personalToken = personalToken;
                _genericTeacherPassword = genericTeacherPassword;
                _personalUser = personalUser;
                _schoolName = schoolName;
                _schoolDocumentGroupId = schoolDocumentGroupId;
                _teacherDocumentGroupId = teacherDocumentGroupId;
            }
            if (capabilitiesChanged)
            {
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// サインインユーザー（現在の生徒や機器）のセッション情報を取得する。
        /// このセッション情報を使用してAPIにアクセスする。
        /// </summary>
        public SignedInToken GetPersonalToken()
        {
            lock (_lockObject)
            {
                // Throws SignedOutException(true) when there is no personal session, even while
                // the generic session is still valid.
                ValidatePersonalUser();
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
                // Leaves _personalUser and the school fields as they are. IsPersonalized turns
                // false because it tests only _personalToken.
                _personalToken = null;
                _genericTeacherPassword = null;
            }
        }

        /// <summary>
        /// サインインユーザーのセッション情報が、AuthTokenと一致しているか検証して、再ログインが必要であるというマークを付与する。
        /// </summary>
        public void ExpirePersonalToken(string authToken)
        {
            lock (_lockObject)
            {
                this.ValidatePersonalUser();
                _personalToken = _personalToken.Expire(authToken);
                Log.Info("Expired(Impersonation)");
            }
        }

        /// <summary>
        /// Unlike Impersonate, it requires an existing personal token rather than a valid generic
        /// session, and it keeps the current teacher password. Like Impersonate, it also passes the
        /// new ApiVersion to the generic token.
        /// </summary>
        public void RenewalPersonalToken(string schoolName, SignedInToken personalToken, RemoteUser personalUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            var capabilitiesChanged = false;
            lock (_lockObject)
            {
                this.ValidatePersonalUser();
                _serverInformation = personalToken.ServerInformation;
                _genericToken = _genericToken.UpdateApiVersion(personalToken.ApiVersion);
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
                Log.Info("Renewal(Impersonation)");
            }
            if (capabilitiesChanged)
            {
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        private void ValidateGenericUser()
        {
            lock (_lockObject)
            {
                // （アプリ的に）持っていてはいけないものがnullだったらダメ、という判定。
                if (_genericToken == null || _genericUserPassword == null)
                {
                    // Both the generic token and the password must be present. This check passes
                    // false, while the personal check throws SignedOutException(true).
                    throw new SignedOutException(false);
                }
            }
        }

        private void ValidatePersonalUser()
        {
            lock (_lockObject)
            {
                // （アプリ的に）持っていてはいけないものがnullだったらダメ、という判定。
                if (_personalToken == null)
                {
                    // Only the token is checked. The teacher password may still be null, so
                    // GenericTeacherPassword returns null when Impersonate was given none.
                    throw new SignedOutException(true);
                }
            }
        }
    }
}
