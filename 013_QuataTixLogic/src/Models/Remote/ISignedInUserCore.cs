using System.Diagnostics.CodeAnalysis;

namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a core feature of sing-in'ed user.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
  public interface ISignedInUserCore : ISignedInUser
  {
    /// <summary>
    /// Gets the Credential used to sign on the server.
    /// </summary>
    Credential SignInCredential { get; }

    /// <summary>
    /// Invalidates the sign-in crendential and authentication tokens.
    /// </summary>
    void Invalidate();

    /// <summary>
    /// Retrieves a generic authentication token for the school.
    /// </summary>
    /// <returns>
    /// The generic token of the school.
    /// </returns>
    SignedInToken GetGenericToken();

    /// <summary>
    /// Gets the password for generic teacher authentication.
    /// </summary>
    SecretText GenericTeacherPassword { get; }

    /// <summary>
    /// Invalidates the generic user and the generic to be associated.
    /// </summary>
    void InvalidateGenericUser();

    /// <summary>
    /// Invalidates the token value of the generic token.
    /// </summary>
    /// <param name="authToken">The token indicates the expired authentication token.</param>
    void ExpireGenericToken(string authToken);

    /// <summary>
    /// Updates the generic information.
    /// </summary>
    /// <param name="schoolName">The school name.</param>
    /// <param name="genericToken">The authentication token.</param>
    /// <param name="genericUser">The user information of this instance.</param>
    /// <param name="schoolDocumentGroupId">The Id of the school document domain.</param>
    /// <param name="teacherDocumentGroupId">Tne Id of the teacher document domain.</param>
    void RenewalGenericToken(string schoolName, SignedInToken genericToken, RemoteUser genericUser, long schoolDocumentGroupId, long teacherDocumentGroupId);

    /// <summary>
    /// Impersonate an user from the sign-in information.
    /// </summary>
    /// <param name="schoolName">The Id of the target user.</param>
    /// <param name="personalToken">The token of the sign-in.</param>
    /// <param name="personalUser">The user infomation about the user to impersonate.</param>
    /// <param name="genericTeacherPassword">The password of the "genericteacher".</param>
    /// <param name="schoolDocumentGroupId">The Id of the school document domain.</param>
    /// <param name="teacherDocumentGroupId">Tne Id of the teacher document domain.</param>
    /// <exception cref="Microsoft.Practices.Prism.StoreApps.Exceptions.NoNetworkAvailableException"/>
    /// <exception cref="QuataTix.Logic.Exceptions.NotSupportedServerVersionApiException"/>
    /// <exception cref="Microsoft.Practices.Prism.StoreApps.Exceptions.HttpRequestExceptionWrapper"/>
    void Impersonate(string schoolName, SignedInToken personalToken, RemoteUser personalUser, SecretText genericTeacherPassword, long schoolDocumentGroupId, long teacherDocumentGroupId);

    /// <summary>
    /// Retrieves a generic authentication token for the specified user.
    /// </summary>
    /// <returns>
    /// The token of the personalized user.
    /// </returns>
    SignedInToken GetPersonalToken();

    /// <summary>
    /// Invalidates the personalized user and the token to be associated.
    /// </summary>
    void InvalidatePersonalUser();

    /// <summary>
    /// Invalidates the token value of the personalized token.
    /// </summary>
    /// <param name="authToken">The token indicates the expired authentication token.</param>
    void ExpirePersonalToken(string authToken);

    /// <summary>
    /// Updates the user information.
    /// </summary>
    /// <param name="schoolName">The school name.</param>
    /// <param name="personalToken">The authentication token.</param>
    /// <param name="personalUser">The user information of this instance.</param>
    /// <param name="schoolDocumentGroupId">The Id of the school document domain.</param>
    /// <param name="teacherDocumentGroupId">The Id of the teacher document domain.</param>
    void RenewalPersonalToken(string schoolName, SignedInToken personalToken, RemoteUser personalUser, long schoolDocumentGroupId, long teacherDocumentGroupId);
  }
}
