using DravoNia.Logging;
using QuataTix.Exceptions;
using System;
using System.Linq;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Represents the user from the common account.
    /// <para></para>
    /// 代表来自共用账户的用户。
    /// </summary>
    public sealed class GenericSignedInUser : ISignedInUserCore
    {
        #region --m embers - value

        /// <summary>
        /// Guards every mutable field below, so the generic token, personal token and user data are
        /// read and replaced together.
        /// </summary>
        private readonly object _lockObject; 

        #endregion

        #region --m embers - variable

        private ServerInformation _serverInformation;

        private ServerCapabilities _serverCapabilities;

        /// <summary>
        /// Represents the common account token.
        /// <para></para>
        /// 代表共用帐户令牌。
        /// </summary>
        private SignedInToken _genericToken;

        /// <summary>
        /// Represents the common account password.
        /// <para></para>
        /// 表示的公共帐户密码。
        /// </summary>
        private SecretText _genericUserPassword;

        /// <summary>
        /// Set only by Impersonate and cleared with the personal sign-in; it is read through
        /// GenericTeacherPassword.
        /// </summary>
        private SecretText _genericTeacherPassword;

        /// <summary>
        /// Represents the common account user data.
        /// <para></para>
        /// 表示公共帐户的User数据。
        /// </summary>
        private RemoteUser _genericUser;

        /// <summary>
        /// Represents the school name.
        /// <para></para>
        /// 代表学校名。
        /// </summary>
        private string _schoolName;

        /// <summary>
        /// Represents the school document group id.
        /// <para></para>
        /// 表示学校文档组ID。
        /// </summary>
        private long _schoolDocumentGroupId;

        /// <summary>
        /// Represents the teacher document group id.
        /// <para></para>
        /// 表示老师的文档组的ＩＤ。
        /// </summary>
        private long _teacherDocumentGroupId;

        /// <summary>
        /// Represents the individual account token.
        /// <para></para>
        /// 代表个人账户令牌。
        /// </summary>
        private SignedInToken _personalToken;

        private RemoteUser _personalUser;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="GenericSignedInUser"/>.
        /// </summary>
        public GenericSignedInUser(
            SignedInToken genericToken, string schoolName, RemoteUser genericUser, SecretText genericUserPassword,
            long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            // The token and user are dereferenced straight away and later by SignInCredential, so
            // both are required.
            if (genericToken == null) { throw new ArgumentNullException("genericToken"); }
            if (genericUser == null) { throw new ArgumentNullException("genericUser"); }

            _lockObject = new object();
            _serverInformation = genericToken.ServerInformation;
            // Capabilities are taken from the token once here and afterwards replaced only when a
            // later token's ApiVersion differs.
            _serverCapabilities = genericToken.GetCapabilities();

            _genericToken = genericToken;
            _genericUserPassword = genericUserPassword;
            _genericUser = genericUser;
            _schoolName = schoolName;
            _schoolDocumentGroupId = schoolDocumentGroupId;
            _teacherDocumentGroupId = teacherDocumentGroupId;
        }

        #endregion

        #region ISignedInUser implementation

        /// <summary>
        /// 获取从服务器返回的信息。
        /// </summary>
        public ServerInformation ServerInformation
        {
            get
            {
                lock (this._lockObject)
                {
                    return this._serverInformation;
                }
            }
        }

        public ServerCapabilities GetCapabilities()
        {
            lock (this._lockObject)
            {
                return this._serverCapabilities;
            }
        }

        public event EventHandler CapabilitiesChanged;

        /// <summary>
        /// 获取学校名称。
        /// <para></para>
        /// 检索学校名称。
        /// </summary>
        public string SchoolName { get { lock (this._lockObject) { return this._schoolName; } } }

        /// <summary>
        /// 获取学校文件的ID。
        /// <para></para>
        /// 取得学校のドキュメントＩＤ。
        /// </summary>
        public long SchoolDocumentGroupId { get { lock (this._lockObject) { return this._schoolDocumentGroupId; } } }

        /// <summary>
        /// 获取老师文档组的ID。
        /// <para></para>
        /// 取得教师のドキュメントグループＩＤ。
        /// </summary>
        public long TeacherDocumentGroupId { get { lock (this._lockObject) { return this._teacherDocumentGroupId; } } }

        #endregion

        #region IGenericUser implementation

        /// <summary>
        /// Indicates whether or not the signed-in user in the generic account user. (always true)
        /// <para></para>
        /// 指出是否登录的用户通用帐户的用户。
        /// </summary>
        public bool IsGenericUser { get { return true; } }

        /// <summary>
        /// Get the user from the generic account who is signed-in.
        /// <para></para>
        /// ユーザーからサインインしているの一般的なアカウント。
        /// </summary>
        public RemoteUser GenericUser { get { lock (this._lockObject) { return this._genericUser; } } }

        /// <summary>
        /// Indicates whether or not the signed-in user in the personal account user.
        /// <para></para>
        /// 指出是否在登录的用户的个人账户的用户。
        /// <para></para>
        /// サインインしているのユーザーの場合とユーザの場合、ユーザが個人アカウント Personal口座のユーザーです。
        /// </summary>
        public bool IsPersonalized { get { lock (this._lockObject) { return this._personalToken != null; } } }

        /// <summary>
        /// Get the user from the personal account who is signed-in.
        /// <para></para>
        /// ユーザーのための、個人の口座からサインインしている。
        /// </summary>
        public RemoteUser PersonalUser { get { lock (this._lockObject) { return this._personalUser; } } }

        /// <summary>
        /// Gets the login information from the common user.
        /// <para></para>
        /// 这表示登录信息。
        /// </summary>
        public Credential SignInCredential
        {
            get
            {
                lock (this._lockObject)
                {
                    // Throws SignedOutException(false) once the generic sign-in has been
                    // invalidated.
                    ValidateGenericUser();
                    return new Credential(this._genericUser.SignInId, this._genericUserPassword);
                }
            }
        }

        /// <summary>
        /// 无效登录信息。
        /// <para></para>
        /// Invalid signin information.
        /// </summary>
        public void Invalidate()
        {
            // Invalidating the generic account also drops any personal sign-in, because
            // InvalidateGenericUser clears it first.
            InvalidateGenericUser();
        }

        /// <summary>
        /// Get the signin token with the common account.
        /// <para></para>
        /// ユーザーのログイン・トークン・パブリック帐户。
        /// </summary>
        public SignedInToken GetGenericToken()
        {
            lock (this._lockObject)
            {
                this.ValidateGenericUser();
                return this._genericToken;
            }
        }

        /// <summary>
        /// Represents the common account password.
        /// <para></para>
        /// 表示的公共帐户密码。
        /// </summary>
        public SecretText GenericTeacherPassword
        {
            get
            {
                lock (this._lockObject)
                {
                    // Guarded by the personal check, so this throws SignedOutException(true)
                    // unless Impersonate has run.
                    ValidatePersonalUser();
                    return this._genericTeacherPassword;
                }
            }
        }

        /// <summary>
        /// Invalidate the sign data with the common account.
        /// <para></para>
        /// 無効公共口座のサイン・データ。
        /// </summary>
        public void InvalidateGenericUser()
        {
            lock (this._lockObject)
            {
                // The personal account also invalides to invalidate the common account user.
                InvalidatePersonalUser();

                // Nulling the token and password makes ValidateGenericUser throw from here on; the
                // cached user and school data are kept.
                this._genericToken = null;
                this._genericUserPassword = null;
            }
        }

        /// <summary>
        /// Expire the sign data with the common account.
        /// <para></para>
        /// 期限切れ、公共口座のサイン・データ。
        /// </summary>
        public void ExpireGenericToken(string authToken)
        {
            lock (this._lockObject)
            {
                ValidateGenericUser();
                // The token is replaced by its expired form, not cleared, so the generic user
                // still counts as signed in.
                this._genericToken = this._genericToken.Expire(authToken);
                Log.Info("Expired(Generic)");
            }
        }

        /// <summary>
        /// Renewal the token in the common account.
        /// <para></para>
        /// 更新在共用账户的令牌。
        /// </summary>
        public void RenewalGenericToken(string schoolName, SignedInToken genericToken, RemoteUser genericUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            bool changeCapabilities;
            lock (this._lockObject)
            {
                ValidateGenericUser();

                this._serverInformation = genericToken.ServerInformation;
                // Capabilities are rebuilt only when the API version changes, which also decides
                // whether the event is raised.
                changeCapabilities = this._serverCapabilities.ApiVersion != genericToken.ApiVersion;
                if (changeCapabilities)
                {
                    this._serverCapabilities = genericToken.GetCapabilities();
                }

                this._genericToken = genericToken;
                this._genericUser = genericUser;
                this._schoolName = schoolName;
                this._schoolDocumentGroupId = schoolDocumentGroupId;
                this._teacherDocumentGroupId = teacherDocumentGroupId;
                Log.Info("Renewal(Generic)");
            }

            if (changeCapabilities)
            {
                // Raised outside the lock so handlers that read back through the locked getters
                // cannot deadlock.
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IPersonalUser implementation

        /// <summary>
        /// 切换到个人账户获得授权。
        /// <para></para>
        /// Switch to personal account to obtain authorization.
        /// </summary>
        public void Impersonate(string schoolName, SignedInToken personalToken, RemoteUser personalUser, SecretText genericTeacherPassword, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            bool changeCapabilities;
            lock (this._lockObject)
            {
                // Impersonation needs a live generic sign-in; without one it throws before any
                // state changes.
                ValidateGenericUser();

                this._serverInformation = personalToken.ServerInformation;
                //共通ユーザーのtokenを更新する
                this._genericToken = this._genericToken.UpdateApiVersion(personalToken.ApiVersion);
                // Every update of the generic token in this class goes through UpdateApiVersion,
                // so after this it carries the personal token's ApiVersion.
                changeCapabilities = this._serverCapabilities.ApiVersion != personalToken.ApiVersion;
                if (changeCapabilities)
                {
                    this._serverCapabilities = personalToken.GetCapabilities();
                }

                this._personalToken = personalToken;
                // Stored only here; RenewalPersonalToken keeps the value already set.
                this._genericTeacherPassword = genericTeacherPassword;
                this._personalUser = personalUser;
                this._schoolName = schoolName;
                this._schoolDocumentGroupId = schoolDocumentGroupId;
                this._teacherDocumentGroupId = teacherDocumentGroupId;
            }

            if (changeCapabilities)
            {
                // Raised after the lock is released, as in RenewalGenericToken.
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 获取登录个人账户的token。
        /// <para></para>
        /// 取得トークンの個人ＩＤをログインします。
        /// </summary>
        public SignedInToken GetPersonalToken()
        {
            lock (this._lockObject)
            {
                this.ValidatePersonalUser();
                return this._personalToken;
            }
        }

        /// <summary>
        /// Clears only the personal side, so IsPersonalized turns false while the generic sign-in
        /// stays valid; _personalUser is kept.
        /// </summary>
        public void InvalidatePersonalUser()
        {
            lock (this._lockObject)
            {
                this._personalToken = null;
                this._genericTeacherPassword = null;
            }
        }

        public void ExpirePersonalToken(string authToken)
        {
            lock (this._lockObject)
            {
                ValidatePersonalUser();
                // Needs a personal token, otherwise SignedOutException(true) is thrown.
                this._personalToken = this._personalToken.Expire(authToken);
                Log.Info("Expired(Impersonation)");
            }
        }

        public void RenewalPersonalToken(string schoolName, SignedInToken personalToken, RemoteUser personalUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            bool changeCapabilities;
            lock (this._lockObject)
            {
                ValidatePersonalUser();

                this._serverInformation = personalToken.ServerInformation;
                //共通ユーザーのtokenを更新する
                this._genericToken = this._genericToken.UpdateApiVersion(personalToken.ApiVersion);
                changeCapabilities = this._serverCapabilities.ApiVersion != personalToken.ApiVersion;
                if (changeCapabilities)
                {
                    this._serverCapabilities = personalToken.GetCapabilities();
                }

                this._personalToken = personalToken;
                this._personalUser = personalUser;
                this._schoolName = schoolName;
                this._schoolDocumentGroupId = schoolDocumentGroupId;
                this._teacherDocumentGroupId = teacherDocumentGroupId;
                Log.Info("Renewal(Impersonation)");
            }

            if (changeCapabilities)
            {
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Private methods - Validation

        private void ValidateGenericUser()
        {
            lock (this._lockObject)
            {
                // A null password counts as signed out, as does a null token.
                if (this._genericToken == null || this._genericUserPassword == null)
                {
                    throw new SignedOutException(false);
                }
            }
        }

        private void ValidatePersonalUser()
        {
            lock (this._lockObject)
            {
                if (this._personalToken == null)
                {
                    // The true argument marks the personal side, which tells it apart from a
                    // generic sign-out.
                    throw new SignedOutException(true);
                }
            }
        }

        #endregion
    }
}
