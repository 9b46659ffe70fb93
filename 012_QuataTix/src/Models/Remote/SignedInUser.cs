/*
 * Picks the user implementation from isGeneric and passes the other arguments on unchanged to
 * either constructor.
 */
namespace QuataTix.Models.Remote
{
    public static class SignedInUser
    {
        public static ISignedInUserCore Create(SignedInToken token, string schoolName, RemoteUser user, SecretText secret, bool isGeneric, long schoolDocumentGroupId, long teacherDocumentGroupId)
        {
            if (isGeneric)
            {
                return new GenericSignedInUser(token, schoolName, user, secret, schoolDocumentGroupId, teacherDocumentGroupId);
            }

            return new PersonalSignedInUser(token, schoolName, user, secret, schoolDocumentGroupId, teacherDocumentGroupId);
        }
    }
}
