/*
 * Factory that picks GenericSignedInUser when isGeneric is true and PersonalSignedInUser
 * otherwise, passing every other argument through unchanged.
 */
namespace QuataTix.Logic.Models.Remote;

public static class SignedInUser
{
    public static ISignedInUserCore Create(SignedInToken token, string schoolName, RemoteUser user, SecretText secret, bool isGeneric, long schoolDocumentGroupId, long teacherDocumentGroupId)
    {
        if (isGeneric) return new GenericSignedInUser(token, schoolName, user, secret, schoolDocumentGroupId, teacherDocumentGroupId);

        return new PersonalSignedInUser(token, schoolName, user, secret, schoolDocumentGroupId, teacherDocumentGroupId);
    }
}
