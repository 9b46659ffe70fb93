/*
 * Picks a school name to show: the stored name if it is non-empty, otherwise the domain of the
 * personal or generic user's sign-in id.
 */
namespace QuataTix.Logic.Models.Remote;

public static class SignedInUserExtension
{
    public static string GetDisplaySchoolName(this ISignedInUser user)
    {
        if (!string.IsNullOrEmpty(user.SchoolName)) return user.SchoolName;
        if (!user.IsGenericUser) return user.PersonalUser.SignInId.Domain;
        return user.GenericUser.SignInId.Domain;
    }
}
