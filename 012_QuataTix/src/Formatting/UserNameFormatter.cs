/*
 * Builds a display name from a remote user, choosing the first/last name order by language and
 * falling back to the sign-in ID when both names are missing.
 */
using System;
using System.Globalization;
using QuataTix.Models.Remote;

namespace QuataTix.Formatting
{
    public static class UserNameFormatter
    {
        /// <summary>
        /// Uses the user's own language when present, otherwise the current UI culture; only
        /// Japanese, compared case-insensitively, reverses the order.
        /// </summary>
        private static bool IsReverseOrder(string lang)
        {
            if (string.IsNullOrEmpty(lang))
            {
                return string.Equals(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ja", StringComparison.OrdinalIgnoreCase);
            }

            return string.Equals(lang, "ja", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ユーザー情報のフォーマットを行います
        /// </summary>
        /// <param name="user">ユーザー</param>
        /// <returns>名前文字列</returns>
        public static string Format(RemoteUser user)
        {
            if (user == null)
            {
                return string.Empty;
            }

            // With both names empty, the local part of the sign-in ID is used; with exactly one
            // empty, the other name is returned alone.
            if (string.IsNullOrEmpty(user.FirstName) && string.IsNullOrEmpty(user.LastName))
            {
                return user.SignInId.LocalPart;
            }
            else if (string.IsNullOrEmpty(user.FirstName))
            {
                return user.LastName;
            }
            else if (string.IsNullOrEmpty(user.LastName))
            {
                return user.FirstName;
            }
            else
            {
                // Both branches use "{1} {0}" with swapped arguments. With First "F" and Last "L",
                // Japanese yields "L F" and any other language yields "F L".
                if (IsReverseOrder(user.Lang))
                {
                    return string.Format(CultureInfo.CurrentUICulture, "{1} {0}", user.FirstName, user.LastName);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentUICulture, "{1} {0}", user.LastName, user.FirstName);
                }
            }
        }
    }
}
