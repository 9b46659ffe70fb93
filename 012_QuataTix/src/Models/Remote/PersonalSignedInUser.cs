using DravoNia.Logging;
using QuataTix.Exceptions;
using System;
using System.Linq;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Represents the user from the personal account.
    /// <para></para>
    /// 代表来自个人账户的用户。
    /// </summary>
    public sealed class PersonalSignedInUser : ISignedInUserCore
    {
        #region --m embers - value

        /// <summary>
        /// Guards the token, secret and user data so they are read and replaced together.
        /// </summary>
        private readonly object _lockObject; 

        #endregion

        #region --m embers - variable

        private ServerInformation _serverInformation;

        private ServerCapabilities _serverCapabilities;

        /// <summary>
        /// Represents the personal account token.
        /// <para></para>
        /// 代表个人账户的令牌。
        /// </summary>
        private SignedInToken _personalToken;

        private SecretText _personalSecret;

        /// <summary>
        /// Represents the personal account user data.
        /// <para></para>
        /// 这代表个人帐户的数据，用户的数据。
        /// </summary>
        private RemoteUser _personalUser;

        /// <summary>
        /// Represents the school document group id.
        /// <para></para>
        /// 表示学校文档组ID。
        /// </summary>
        private long _schoolDocumentGroupId;

        /// <summary>
        /// Represents the school name.
        /// <para></para>
        /// 代表学校名。
        /// </summary>
        private string _schoolName;

        /// <summary>
        /// Represents the teacher document group id.
        /// <para></para>
        /// 表示老师的文档组的ＩＤ。
        /// </summary>
        private long _teacherDocumentGroupId;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="PersonalSignedInUser"/>.
        /// </summary>
        public PersonalSignedInUser(
            SignedInToken personalToken, string schoolName, RemoteUser personalUser, SecretText personalSecret,
            long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            // Both arguments are dereferenced straight away and later, so both are required.
            if (personalToken == null) { throw new ArgumentNullException("personalToken"); }
            if (personalUser == null) { throw new ArgumentNullException("personalUser"); }

            _lockObject = new object();
            _serverInformation = personalToken.ServerInformation;
            // Capabilities are replaced later only when a renewed token's ApiVersion differs.
            _serverCapabilities = personalToken.GetCapabilities();

            _personalToken = personalToken;
            _personalSecret = personalSecret;
            _personalUser = personalUser;
            _schoolName = schoolName;
            _schoolDocumentGroupId = schoolDocumentGroupId;
            _teacherDocumentGroupId = teacherDocumentGroupId;
        }

        #endregion

        #region ISignedInUserCore implementation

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
        /// Indicates whether or not the signed-in user in the generic account user. (always false)
        /// </summary>
        public bool IsGenericUser { get { return false; } }

        /// <summary>
        /// Get the user from the generic account who is signed-in.
        /// <para></para>
        /// ユーザーからサインインしているの一般的なアカウント。
        /// </summary>
        public RemoteUser GenericUser { get { throw new InvalidUserTypeException("Not generic user."); } }

        /// <summary>
        /// Indicates whether or not the signed-in user in the personal account user.
        /// <para></para>
        /// 指出是否在登录的用户的个人账户的用户。
        /// <para></para>
        /// サインインしているのユーザーの場合とユーザの場合、ユーザが個人アカウント Personal口座のユーザーです。
        /// </summary>
        public bool IsPersonalized { get { return true; } }

        /// <summary>
        /// Get the user from the personal account who is signed-in.
        /// <para></para>
        /// ユーザーのための、個人の口座からサインインしている。
        /// </summary>
        public RemoteUser PersonalUser { get { lock (this._lockObject) { return this._personalUser; } } }

        /// <summary>
        /// Gets the login information from the personal user.
        /// <para></para>
        /// 这表示登录信息。
        /// </summary>
        public Credential SignInCredential
        {
            get
            {
                lock (this._lockObject)
                {
                    // Throws SignedOutException(false) once the personal sign-in has been
                    // invalidated.
                    EnsureSignedIn();
                    return new Credential(this._personalUser.SignInId, this._personalSecret);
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
            // For a personal user this is the whole sign-out, since no generic account exists.
            InvalidatePersonalUser();
        }

        /// <summary>
        /// Get the signin token with the common account.
        /// <para></para>
        /// ユーザーのログイン・トークン・パブリック帐户。
        /// </summary>
        public SignedInToken GetGenericToken()
        {
            // Callers must check IsGenericUser first; every generic member here throws.
            throw new InvalidUserTypeException("Not generic user.");
        }

        /// <summary>
        /// Represents the common account password.(no use)
        /// </summary>
        public SecretText GenericTeacherPassword
        {
            get { throw new InvalidUserTypeException("Not generic user."); }
        }

        /// <summary>
        /// Invalidate the sign data with the common account.
        /// <para></para>
        /// 無効公共口座のサイン・データ。
        /// </summary>
        public void InvalidateGenericUser()
        {
            throw new InvalidUserTypeException("Not generic user.");
        }

        /// <summary>
        /// Expire the sign data with the common account.
        /// <para></para>
        /// 期限切れ、公共口座のサイン・データ。
        /// </summary>
        public void ExpireGenericToken(string authToken)
        {
            throw new InvalidUserTypeException("Not generic user.");
        }

        /// <summary>
        /// Renewal the token in the common account.
        /// <para></para>
        /// 更新在共用账户的令牌。
        /// </summary>
        public void RenewalGenericToken(string schoolName, SignedInToken genericToken, RemoteUser genericUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            throw new InvalidUserTypeException("Not generic user.");
        }

        #endregion

        #region IPersonalUser implementation

        /// <summary>
        /// Switch to personal account to obtain authorization.
        /// <para></para>
        /// 切换到个人账户获得授权。
        /// </summary>
        public void Impersonate(string schoolName, SignedInToken personalToken, RemoteUser personalUser, SecretText genericTeacherPassword, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            throw new InvalidUserTypeException("Not generic user.");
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
                EnsureSignedIn();
                return this._personalToken;
            }
        }

        public void InvalidatePersonalUser()
        {
            lock (this._lockObject)
            {
                this._personalToken = null;
                // Both are cleared, so EnsureSignedIn throws from here on; the cached user and
                // school data are kept.
                this._personalSecret = null;
            }
        }

        public void ExpirePersonalToken(string authToken)
        {
            lock (this._lockObject)
            {
                EnsureSignedIn();
                // The token is replaced by its expired form and stays non-null, so the user still
                // counts as signed in.
                this._personalToken = this._personalToken.Expire(authToken);
                Log.Info("Expired(Personal)");
            }
        }

        public void RenewalPersonalToken(string schoolName, SignedInToken personalToken, RemoteUser personalUser, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            bool changeCapabilities;
            lock (this._lockObject)
            {
                EnsureSignedIn();

                this._serverInformation = personalToken.ServerInformation;
                // Capabilities are rebuilt only when the API version differs, which also decides
                // whether the event is raised.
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
                Log.Info("Renewal(Personal)");
            }

            if (changeCapabilities)
            {
                // Raised outside the lock so handlers that use the locked getters cannot deadlock.
                this.CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Private methods

        private void EnsureSignedIn()
        {
            lock (this._lockObject)
            {
                // Unlike GenericSignedInUser, a personal sign-out reports false, and a missing
                // secret counts as signed out.
                if (this._personalToken == null || this._personalSecret == null)
                {
                    throw new SignedOutException(false);
                }
            }
        }

        #endregion
    }
}
