/*
 * Extension method on ISignedInToken that reports whether a given remote user has the same Id as
 * the token's signed-in personal user.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザー確認用。
    /// </summary>
    public static class UserVerify
    {
        /// <summary>
        /// 指定のユーザー情報が現在ユーザーと同一であるかいなか。
        /// </summary>
        public static bool IsCurrentUser(this ISignedInToken signedInToken, RemoteUser user)
        {
            var result = false;
            // A null user short-circuits to false before any Id comparison.
            if (user != null && signedInToken.SignedInUser.PersonalUser.Id == user.Id)
            {
                result = true;
            }
            return result;
        }
    }
}
