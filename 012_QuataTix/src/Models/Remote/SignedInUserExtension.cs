namespace QuataTix.Models.Remote
{
    public static class SignedInUserExtension
    {
        /// <summary>
        /// Falls back to the domain of the sign-in id when no school name is set, reading it from
        /// the personal or generic user as IsGenericUser says.
        /// </summary>
        public static string GetDisplaySchoolName(this ISignedInUser user)
        {
            if (!string.IsNullOrEmpty(user.SchoolName))
            {
                return user.SchoolName;
            }
            if (!user.IsGenericUser)
            {
                return user.PersonalUser.SignInId.Domain;
            }
            else
            {
                return user.GenericUser.SignInId.Domain;
            }
        }
    }
}
