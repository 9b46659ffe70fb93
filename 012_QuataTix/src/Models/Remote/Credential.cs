namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Includes the login information.
    /// <para></para>
    /// 包含的登录信息。
    /// </summary>
    public sealed class Credential
    {
        #region --m embers - value

        /// <summary>
        /// A user id to use when authenticating.
        /// <para></para>
        /// 凭证があることを検討し、ユーザーのＩＤを使用する。
        /// </summary>
        private readonly SignInId _id;

        /// <summary>
        /// The password to use when authenticating.
        /// <para></para>
        /// 认证时指定密码。
        /// </summary>
        private readonly SecretText _password; 

        #endregion

        #region --m embers - value

        /// <summary>
        /// Create and return a password-less authentication credential.
        /// <para></para>
        /// 创建和认证凭据无密码。
        /// <para></para>
        /// パスワードなしの、認証資格情報を作成し、それを返します。
        /// </summary>
        /// <param name="id">
        /// A user id to use when authenticating.
        /// <para></para>
        /// 使用过程中的身分验证的用户的ID。
        /// <para></para>
        /// 为用户认证采用ID。
        /// </param>
        /// <returns>
        /// The password-less authentication credential to return.
        /// <para></para>
        /// 返回不用密码的身份验证凭据。
        /// <para></para>
        /// 返す、パスワードなしの、認証資格情報。
        /// </returns>
        public static Credential FromEmptyPassword(SignInId id)
        {
            // The password is SecretText.Empty, so HasPassword reports false for a credential
            // built here.
            return new Credential(id, SecretText.Empty);
        }

        /// <summary>
        /// Create and return a authentication credential by using clear password.
        /// <para></para>
        /// 创建和回身份验证凭据，通过使用密码，然后清除。
        /// <para></para>
        /// 作成し、戻り、クリアパスワードを使用することにより認証資格。
        /// </summary>
        /// <param name="id">
        /// A user id to use when authenticating.
        /// <para></para>
        /// 使用过程中的身分验证的用户的ID。
        /// <para></para>
        /// 为用户认证采用ID。
        /// </param>
        /// <param name="password">
        /// A clear password to use when authenticating.
        /// <para></para>
        /// 使用在验证清除密码。
        /// <para></para>
        /// 認証するときに使用するには、パスワードをクリアします。
        /// </param>
        /// <returns>
        /// The clear authentication credential to return.
        /// <para></para>
        /// 返回明确的身份验证凭据。
        /// <para></para>
        /// 認証の明確な資格情報を返すには。
        /// </returns>
        public static Credential FromClearPassword(SignInId id, string password)
        {
            // The plain password is wrapped by SecretText.FromClearText; nothing is checked for
            // null or empty here.
            return new Credential(id, SecretText.FromClearText(password));
        }

        /// <summary>
        /// Create and return a authentication credential by using encrypted password.
        /// <para></para>
        /// 创建和回身份验证凭证使用加密密码。
        /// <para></para>
        /// 作成し、暗号化されたパスワードを使用して返さ認証資格。
        /// </summary>
        /// <param name="id">
        /// A user id to use when authenticating.
        /// <para></para>
        /// 使用过程中的身分验证的用户的ID。
        /// <para></para>
        /// 为用户认证采用ID。
        /// </param>
        /// <param name="encryptedPassword">
        /// A encrypted password to use when authenticating.
        /// <para></para>
        /// 当验证加密的密码。
        /// <para></para>
        /// 認証する際に、暗号化されたパスワードを使用する。
        /// </param>
        /// <returns>
        /// The encrypted authentication credential to return.
        /// <para></para>
        /// 返回的加密身份验证凭据。
        /// <para></para>
        /// 返すために暗号化された認証資格情報。
        /// </returns>
        public static Credential FromEncryptedPassword(SignInId id, string encryptedPassword)
        {
            // The text is handed to SecretText.FromEncryptedText as given, so it must already be
            // in the encrypted form that method expects.
            return new Credential(id, SecretText.FromEncryptedText(encryptedPassword));
        }

        /// <summary>
        /// Create and return a authentication credential content.
        /// <para></para>
        /// 创建和回证书信誉内容。
        /// <para></para>
        /// 作成し、認証資格情報の内容を返します。
        /// </summary>
        /// <param name="id">
        /// A user id to use when authenticating.
        /// <para></para>
        /// 使用过程中的身分验证的用户的ID。
        /// <para></para>
        /// 为用户认证采用ID。
        /// </param>
        /// <param name="password">
        /// The credential password.
        /// <para></para>
        /// 证书密码。
        /// <para></para>
        /// 証明書のパスワード。
        /// </param>
        public Credential(SignInId id, SecretText password)
        {
            // Neither argument is checked, so a null id or password is stored as is and
            // HasPassword reads _password.IsEmpty on whatever was passed.
            _id = id;
            _password = password;
        }

        /// <summary>
        /// Get a user id to use when authenticating.
        /// <para></para>
        /// 获得用户ID使用过程中的身分验证的。
        /// <para></para>
        /// 認証する際に使用するには、ユーザーのＩＤを取得します。
        /// </summary>
        public SignInId Id { get { return _id; } }

        /// <summary>
        /// Indicates whether or not the password is available.
        /// <para></para>
        /// 指出密码是否可用。
        /// <para></para>
        /// パスワードが利用可能であるかどうかを示します。
        /// </summary>
        public bool HasPassword { get { return !_password.IsEmpty; } }

        /// <summary>
        /// Get a password to use when authenticating.
        /// <para></para>
        /// 获取密码使用认证的。
        /// <para></para>
        /// 認証する際に使用するには、パスワードを取得してください。
        /// </summary>
        public SecretText Password { get { return _password; } } 

        #endregion
    }
}
