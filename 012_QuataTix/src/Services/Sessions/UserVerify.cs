/*
 * Returns true only for a non-null user whose Id equals the signed-in personal user's Id;
 * otherwise false.
 */
using QuataTix.Models.Remote;

namespace QuataTix.Services.Sessions
{
    public static class UserVerify
    {
        public static bool IsCurrentUser(this ISignedInToken signedInToken, RemoteUser user)
        {
            if (user != null && signedInToken.SignedInUser.PersonalUser.Id == user.Id)
                return true;
            return false;
        }
    }
}
