/*
 * Converts a signed-in user to and from Windows.Data.Json objects. Writing has two paths. A
 * generic (master) user is written with is_master true, its own user and token, and, when
 * personalized, the impersonated user, that user's token and a protected teacher password. Any
 * other user is written with only its personal user and token. Both paths add school_name and the
 * two document group ids only when they are set. GetSignedInUser reverses this: it checks the
 * stored user against the supplied credential, builds the user, and replays impersonation only
 * when both impersonate entries read back.
 */
namespace QuataTix.Serializing
{
    using DravoNia.Foundation;
    using QuataTix.Models.Remote;
    using System;
    using System.Threading.Tasks;
    using Windows.Data.Json;
    public static class SignedInUserJsonExtension
    {
        /// <summary>
        /// Builds the generic-user JSON with no impersonation entries, so a reader restores only
        /// the master user. Throws InvalidUserTypeException when the user is not generic.
        /// </summary>
        public static IJsonValue CreateSignedInGenericUserValue(ISignedInUserCore signedInUser)
        {
            if (!signedInUser.IsGenericUser)
            {
                throw new InvalidUserTypeException("Not generic user.");
            }
            var genericSignedInUser = new JsonObject
                                      {
                                          { "is_master", JsonValue.CreateBooleanValue(true) },
                                          { "user", UserJsonExtension.CreateUserValue(signedInUser.GenericUser) },
                                          { "token", signedInUser.GetGenericToken().CreateSignedInTokenValue() },
                                      };
            // Optional entries are skipped when null or zero. The reader defaults both ids to 0,
            // so a TeacherDocumentGroupId of 0 is written as nothing and still reads back as 0.
            if (signedInUser.SchoolName != null)
            {
                genericSignedInUser.Add("school_name", signedInUser.SchoolName.SafeCreateStringValue());
            }
            if (signedInUser.SchoolDocumentGroupId != 0)
            {
                genericSignedInUser.Add("school_document_group_id", JsonValue.CreateNumberValue(signedInUser.SchoolDocumentGroupId));
            }
            if (signedInUser.TeacherDocumentGroupId != 0)
            {
                genericSignedInUser.Add("teacher_document_group_id", JsonValue.CreateNumberValue(signedInUser.TeacherDocumentGroupId));
            }
            return genericSignedInUser;
        }

        /// <summary>
        /// SignedInUserのJson化
        /// </summary>
        public static async Task<IJsonValue> CreateSignedInUserValueAsync(ISignedInUserCore signedInUser)
        {
            // Generic users carry is_master true. Personal users omit the key, and the reader
            // defaults it to false.
            if (signedInUser.IsGenericUser)
            {
                var genericSignedInUser = new JsonObject
                                          {
                                              { "is_master", JsonValue.CreateBooleanValue(true) },
                                              { "user", UserJsonExtension.CreateUserValue(signedInUser.GenericUser) },
                                              { "token", signedInUser.GetGenericToken().CreateSignedInTokenValue() },
                                          };

                // Impersonation entries use their own keys, so the master user and token under
                // user and token are kept alongside the personal ones.
                if (signedInUser.IsPersonalized)
                {
                    genericSignedInUser.Add("impersonate_user", UserJsonExtension.CreateUserValue(signedInUser.PersonalUser));
                    genericSignedInUser.Add("impersonate_token", signedInUser.GetPersonalToken().CreateSignedInTokenValue());
                    if (signedInUser.GenericTeacherPassword != null)
                    {
                        // The teacher password is stored as the text returned by ProtectAsync,
                        // which is why this method is async. GetSignedInUser passes that text to
                        // SecretText.FromEncryptedText.
                        var cipherText = await signedInUser.GenericTeacherPassword.ProtectAsync();
                        genericSignedInUser.Add("master_teacher_secret", cipherText.SafeCreateStringValue());
                    }
                }

                if (signedInUser.SchoolName != null)
                {
                    genericSignedInUser.Add("school_name", signedInUser.SchoolName.SafeCreateStringValue());
                }
                if (signedInUser.SchoolDocumentGroupId != 0)
                {
                    genericSignedInUser.Add("school_document_group_id", JsonValue.CreateNumberValue(signedInUser.SchoolDocumentGroupId));
                }
                if (signedInUser.TeacherDocumentGroupId != 0)
                {
                    genericSignedInUser.Add("teacher_document_group_id", JsonValue.CreateNumberValue(signedInUser.TeacherDocumentGroupId));
                }
                return genericSignedInUser;
            }
            else
            {
                // A non-generic user is written from PersonalUser and the personal token, under
                // the same user and token keys that the generic path uses for its own user.
                var personalSignedInUser = new JsonObject
                                           {
                                               { "user", UserJsonExtension.CreateUserValue(signedInUser.PersonalUser) },
                                               { "token", signedInUser.GetPersonalToken().CreateSignedInTokenValue() },
                                           };
                if (signedInUser.SchoolName != null)
                {
                    personalSignedInUser.Add("school_name", signedInUser.SchoolName.SafeCreateStringValue());
                }
                if (signedInUser.SchoolDocumentGroupId != 0)
                {
                    personalSignedInUser.Add("school_document_group_id", JsonValue.CreateNumberValue(signedInUser.SchoolDocumentGroupId));
                }
                if (signedInUser.TeacherDocumentGroupId != 0)
                {
                    personalSignedInUser.Add("teacher_document_group_id", JsonValue.CreateNumberValue(signedInUser.TeacherDocumentGroupId));
                }
                return personalSignedInUser;
            }
        }

        /// <summary>
        /// Rebuilds a signed-in user from JSON written by the methods above, taking the password
        /// from the credential rather than from the JSON. Throws ArgumentException when the value
        /// is not an object, and UnauthorizedAccessException when the stored user's SignInId
        /// differs from credential.Id.
        /// </summary>
        public static ISignedInUserCore GetSignedInUser(this IJsonValue value, Credential credential)
        {
            JsonObject json = value.SafeGetObject();
            if (json == null)
            {
                throw new ArgumentException();
            }
            var isGeneric = json.SafeGetNamedBoolean("is_master", false);
            var user = json.GetNamedUser("user");
            // This check runs before the token is read, so a payload for another account builds
            // nothing.
            if (user.SignInId != credential.Id)
            {
                throw new UnauthorizedAccessException();
            }
            SignedInToken token = json.GetNamedSignedInToken("token");
            var schoolName = json.SafeGetNamedString("school_name");
            var schoolDocumentGroupId = json.SafeGetNamedInt64("school_document_group_id", 0);
            var teacherDocumentGroupId = json.SafeGetNamedInt64("teacher_document_group_id", 0);

            // The user is created from the top-level user and token first. Impersonation is
            // applied on top of it afterwards.
            var signedInUser = SignedInUser.Create(token, schoolName, user, credential.Password, isGeneric, schoolDocumentGroupId, teacherDocumentGroupId);

            if (isGeneric)
            {
                var personalUser = json.SafeGetNamedUser("impersonate_user");
                var personalToken = json.SafeGetNamedSignedInToken("impersonate_token");

                // SafeGetNamedUser returns null for a missing or unreadable entry, so an
                // incomplete impersonation pair leaves a plain master user.
                if (personalUser != null && personalToken != null)
                {
                    var textValue = json.SafeGetNamedString("master_teacher_secret");
                    // When the secret is missing, impersonation still happens, with a null teacher
                    // secret.
                    if (textValue != null)
                    {
                        SecretText teacherSecret = SecretText.FromEncryptedText(textValue);
                        signedInUser.Impersonate(schoolName, personalToken, personalUser, teacherSecret, schoolDocumentGroupId, teacherDocumentGroupId);
                    }
                    else
                    {
                        signedInUser.Impersonate(schoolName, personalToken, personalUser, null, schoolDocumentGroupId, teacherDocumentGroupId);
                    }
                }
            }
            return signedInUser;
        }
    }
}
