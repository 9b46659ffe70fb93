/*
 * Serializes a signed-in user session, made of a user record, a token and optional school fields,
 * into JSON, and restores it against a credential. A generic user may also carry a personal user
 * and token under impersonate_ keys, plus a protected password; only the async writer emits these,
 * because protecting the password is awaited. GetSignedInUser first rebuilds the core session with
 * SignedInUser.Create and then, for a master entry, applies impersonation with Impersonate, so
 * Create must run first. The school name and group ids are optional keys, written only when
 * non-null or non-zero and read back as null or 0.
 */
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using System;
using System.Threading.Tasks;
using Windows.Data.Json;

namespace QuataTix.Logic.Serializing
{
    public static class SignedInUserJsonExtension
    {
        /// <summary>
        /// Writes a generic user without any impersonation keys, so a session read back from this
        /// output carries only the generic user.
        /// </summary>
        public static IJsonValue CreateSignedInGenericUserValue(ISignedInUserCore signedInUser)
        {
            if (!signedInUser.IsGenericUser) { throw new InvalidUserTypeException("Not generic user."); }

            var result = new JsonObject();
            // is_master is only ever written as true; when it is absent, as in the non-generic
            // branch below, it reads back as false.
            result.Add("is_master", JsonValue.CreateBooleanValue(true));
            result.Add("user", UserJsonExtension.CreateUserValue(signedInUser.GenericUser));
            result.Add("token", SignedInTokenJsonExtension.CreateSignedInTokenValue(signedInUser.GetGenericToken()));
            if (signedInUser.SchoolName != null)
            {
                result.Add("school_name", signedInUser.SchoolName.SafeCreateStringValue());
            }
            // A group id of 0 counts as unset, so the key is left out and reads back as 0 through
            // the reader's default.
            if (signedInUser.SchoolDocumentGroupId != 0)
            {
                result.Add("school_document_group_id", JsonValue.CreateNumberValue(signedInUser.SchoolDocumentGroupId));
            }
            if (signedInUser.TeacherDocumentGroupId != 0)
            {
                result.Add("teacher_document_group_id", JsonValue.CreateNumberValue(signedInUser.TeacherDocumentGroupId));
            }
            return result;
        }

        public static async Task<IJsonValue> CreateSignedInUserValueAsync(ISignedInUserCore signedInUser)
        {
            if (signedInUser.IsGenericUser)
            {
                var result = new JsonObject();
                result.Add("is_master", JsonValue.CreateBooleanValue(true));
                result.Add("user", UserJsonExtension.CreateUserValue(signedInUser.GenericUser));
                result.Add("token", SignedInTokenJsonExtension.CreateSignedInTokenValue(signedInUser.GetGenericToken()));
                // The impersonate_ keys are written only for a personalized generic user.
                if (signedInUser.IsPersonalized)
                {
                    result.Add("impersonate_user", UserJsonExtension.CreateUserValue(signedInUser.PersonalUser));
                    result.Add("impersonate_token", SignedInTokenJsonExtension.CreateSignedInTokenValue(signedInUser.GetPersonalToken()));
                    if (signedInUser.GenericTeacherPassword != null)
                    {
                        // The password is stored only in the protected form returned by
                        // ProtectAsync; GetSignedInUser rebuilds it with
                        // SecretText.FromEncryptedText.
                        var temporaryProtectedPassword = await signedInUser.GenericTeacherPassword.ProtectAsync();
                        result.Add("master_teacher_secret", temporaryProtectedPassword.SafeCreateStringValue());
                    }
                }
                if (signedInUser.SchoolName != null)
                {
                    result.Add("school_name", signedInUser.SchoolName.SafeCreateStringValue());
                }
                if (signedInUser.SchoolDocumentGroupId != 0)
                {
                    result.Add("school_document_group_id", JsonValue.CreateNumberValue(signedInUser.SchoolDocumentGroupId));
                }
                if (signedInUser.TeacherDocumentGroupId != 0)
                {
                    result.Add("teacher_document_group_id", JsonValue.CreateNumberValue(signedInUser.TeacherDocumentGroupId));
                }
                return result;
            }
            else
            {
                // Without is_master, the reader passes this entry's personal user and token to
                // SignedInUser.Create as the main pair, with isMaster false.
                var result = new JsonObject();
                result.Add("user", UserJsonExtension.CreateUserValue(signedInUser.PersonalUser));
                result.Add("token", SignedInTokenJsonExtension.CreateSignedInTokenValue(signedInUser.GetPersonalToken()));
                if (signedInUser.SchoolName != null)
                {
                    result.Add("school_name", signedInUser.SchoolName.SafeCreateStringValue());
                }
                if (signedInUser.SchoolDocumentGroupId != 0)
                {
                    result.Add("school_document_group_id", JsonValue.CreateNumberValue(signedInUser.SchoolDocumentGroupId));
                }
                if (signedInUser.TeacherDocumentGroupId != 0)
                {
                    result.Add("teacher_document_group_id", JsonValue.CreateNumberValue(signedInUser.TeacherDocumentGroupId));
                }
                return result;
            }
        }

        public static ISignedInUserCore GetSignedInUser(
            this IJsonValue value,
            Credential credential)
        {
            var valueObject = value.SafeGetObject(null);
            if (valueObject == null) { throw new ArgumentException(); }

            bool isMaster = valueObject.SafeGetNamedBoolean("is_master", false);
            var genericUser = valueObject.GetNamedUser("user");
            // The stored user must match the credential's sign-in id, otherwise the entry is
            // rejected with UnauthorizedAccessException before the token is read.
            if (genericUser.SignInId != credential.Id) { throw new UnauthorizedAccessException(); }
            // A missing user or token object throws ArgumentException from the strict readers,
            // unlike the impersonate_ keys below, which use the safe readers.
            var genericToken = valueObject.GetNamedSignedInToken("token");
            var schoolName = valueObject.SafeGetNamedString("school_name", null);
            var schoolDocumentGroupId = valueObject.SafeGetNamedInt64("school_document_group_id", 0);
            var teacherDocumentGroupId = valueObject.SafeGetNamedInt64("teacher_document_group_id", 0);
            var result = SignedInUser.Create(
                signedInToken: genericToken,
                schoolName: schoolName,
                user: genericUser,
                password: credential.Password,
                isMaster: isMaster,
                schoolDocumentGroupId: schoolDocumentGroupId,
                teacherDocumentGroupId: teacherDocumentGroupId);
            // Impersonation is restored only when both the impersonate user and the impersonate
            // token parse; if either is missing or malformed, the session keeps only the generic
            // user.
            if (isMaster)
            {
                var impersonateUser = valueObject.SafeGetNamedUser("impersonate_user");
                var impersonateToken = valueObject.SafeGetNamedSignedInToken("impersonate_token");
                if (impersonateUser != null && impersonateToken != null)
                {
                    // A missing master_teacher_secret still leads to impersonation, with a null
                    // protected password; the same school name and group ids go to both Create and
                    // Impersonate.
                    var protectedPasswordAsString = valueObject.SafeGetNamedString("master_teacher_secret", null);
                    if (protectedPasswordAsString != null)
                    {
                        var protectedPassword = SecretText.FromEncryptedText(protectedPasswordAsString);
                        result.Impersonate(
                            schoolName: schoolName,
                            signedInToken: impersonateToken,
                            user: impersonateUser,
                            temporaryProtectedPassword: protectedPassword,
                            schoolDocumentGroupId: schoolDocumentGroupId,
                            teacherDocumentGroupId: teacherDocumentGroupId);
                    }
                    else
                    {
                        result.Impersonate(
                            schoolName: schoolName,
                            signedInToken: impersonateToken,
                            user: impersonateUser,
                            temporaryProtectedPassword: null,
                            schoolDocumentGroupId: schoolDocumentGroupId,
                            teacherDocumentGroupId: teacherDocumentGroupId);
                    }
                }
            }
            return result;
        }
    }
}
