using QuataTix.Models.Local.Entities;
using System;
using QuataTix.Services.Remote;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Submissions;
using QuataTix.Models.Documents;
using QuataTix.Models.Cards.Imaging;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Represents authenticated user as read-only mode.
    /// </summary>
    public interface ISignedInUser
    {
        /// <summary>
        /// Target server information.
        /// </summary>
        ServerInformation ServerInformation { get; }

        /// <summary>
        /// Gets capabilities.
        /// </summary>
        /// <returns>Effective capabilities.</returns>
        ServerCapabilities GetCapabilities();

        /// <summary>
        /// Notifies capabilities updated.
        /// </summary>
        event EventHandler CapabilitiesChanged;

        /// <summary>
        /// School name.
        /// </summary>
        string SchoolName { get; }

        /// <summary>
        /// Document group for school.
        /// </summary>
        long SchoolDocumentGroupId { get; }

        /// <summary>
        /// Document group for teacher.
        /// </summary>
        long TeacherDocumentGroupId { get; }

        /// <summary>
        /// Teacher mode, on sign-in as student and also true after ImpersonateAsync succeeded. False on WeakAuthenticateAsync succeeded or signed out.
        /// </summary>
        bool IsGenericUser { get; }

        /// <summary>
        /// Sign-in information for IsImpersonated = true.
        /// </summary>
        RemoteUser GenericUser { get; }

        /// <summary>
        /// Teacher or something not generic role. False on sign-in as student and after ImpersonateAsync succeeded.
        /// </summary>
        bool IsPersonalized { get; }

        /// <summary>
        /// Sign-in information for IsGenericUser = false.
        ///  * If personalized with targeted server, it's signed in as default student.
        /// </summary>
        RemoteUser PersonalUser { get; }
    }

    /// <summary>
    /// Represents an authenticated user.
    /// </summary>
    /// <remarks>
    /// <para>The certificate expires in less than three days. If your session will be long, you should prepare for timeout by call <see cref="Invalidate"/> method after returning to foreground.</para>
    /// </remarks>
    public interface ISignedInUserCore : ISignedInUser
    {
        /// <summary>
        /// Credential.
        /// </summary>
        Models.Remote.Credential SignInCredential { get; }

        /// <summary>
        /// Discards certificates.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Gets generic user SignedInToken.
        /// </summary>
        /// <returns>SignedInToken.</returns>
        SignedInToken GetGenericToken();

        /// <summary>
        /// Teacher mode.
        /// </summary>
        SecretText GenericTeacherPassword { get; }

        /// <summary>
        /// Discards certificates for GenericUser.
        /// </summary>
        void InvalidateGenericUser();

        /// <summary>
        /// Expire token with AuthToken.
        /// </summary>
        /// <param name="authToken">Expired token.</param>
        void ExpireGenericToken(string authToken);

        /// <summary>
        /// Tries replace SignedInToken.
        /// </summary>
        /// <param name="schoolName">Cooperated school name.</param>
        /// <param name="genericToken">New token.</param>
        /// <param name="genericUser">New generic user.</param>
        /// <param name="schoolDocumentGroupId">School document group id.</param>
        /// <param name="teacherDocumentGroupId">Teacher document group id.</param>
        void RenewalGenericToken(string schoolName, SignedInToken genericToken, Models.Remote.RemoteUser genericUser, long schoolDocumentGroupId, long teacherDocumentGroupId);

        /// <summary>
        /// Handles imposinate operation.
        /// </summary>
        /// <param name="schoolName">Cooperated school name.</param>
        /// <param name="personalToken">Personalized SignedInToken.</param>
        /// <param name="personalUser">Personalized user.</param>
        /// <param name="genericTeacherPassword">Teacher password for switching impersonation later.</param>
        /// <param name="schoolDocumentGroupId">School document group id.</param>
        /// <param name="teacherDocumentGroupId">Teacher document group id.</param>
        void Impersonate(string schoolName, SignedInToken personalToken, RemoteUser personalUser, SecretText genericTeacherPassword, long schoolDocumentGroupId, long teacherDocumentGroupId);

        /// <summary>
        /// Gets personalized user SignedInToken.
        /// </summary>
        /// <returns>SignedInToken.</returns>
        SignedInToken GetPersonalToken();

        /// <summary>
        /// Discards certificates for PersonalUser.
        /// </summary>
        void InvalidatePersonalUser();

        /// <summary>
        /// Expire token with AuthToken.
        /// </summary>
        /// <param name="authToken">Expired token.</param>
        void ExpirePersonalToken(string authToken);

        /// <summary>
        /// Tries replace SignedInToken.
        /// </summary>
        /// <param name="schoolName">Cooperated school name.</param>
        /// <param name="personalToken">New token.</param>
        /// <param name="personalUser">New personalized user.</param>
        /// <param name="schoolDocumentGroupId">School document group id.</param>
        /// <param name="teacherDocumentGroupId">Teacher document group id.</param>
        void RenewalPersonalToken(string schoolName, SignedInToken personalToken, RemoteUser personalUser, long schoolDocumentGroupId, long teacherDocumentGroupId);
    }
}
