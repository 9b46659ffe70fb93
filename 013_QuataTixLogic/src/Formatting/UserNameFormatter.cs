using QuataTix.Logic.Models.Remote;
using System;
using System.Globalization;

namespace QuataTix.Logic.Formatting
{
  /// <summary>
  /// Provides functionality to format a string which indicates a user name.
  /// </summary>
  public static class UserNameFormatter
  {
    /// <summary>
    /// Determines whether the last name is to be written before the first name.
    /// </summary>
    /// <param name="lang">
    /// The language of the user. If not specified, the current UI language is used.
    /// </param>
    /// <returns>
    /// true if the last name comes first; otherwise, false.
    /// </returns>
    private static bool IsReverseOrder(string lang)
    {
      // With no language on the user, the current UI culture decides the name order.
      if (string.IsNullOrEmpty(lang))
      {
        return string.Equals(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ja", StringComparison.OrdinalIgnoreCase);
      }
      // Only "ja", in any case, puts the last name first.
      return string.Equals(lang, "ja", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Formats a string which indicates a user name.
    /// </summary>
    /// <param name="user">
    /// The user whose name is to be formatted.
    /// </param>
    /// <returns>
    /// A formatted user name.
    /// </returns>
    public static string Format(RemoteUser user)
    {
      // A null user formats to an empty string, so callers can bind directly.
      if (user == null)
      {
        return string.Empty;
      }

      // With no name parts at all, the local part of the sign-in ID is shown instead.
      if (string.IsNullOrEmpty(user.FirstName) && string.IsNullOrEmpty(user.LastName))
      {
        return user.SignInId.LocalPart;
      }
      if (string.IsNullOrEmpty(user.FirstName))
      {
        return user.LastName;
      }
      if (string.IsNullOrEmpty(user.LastName))
      {
        return user.FirstName;
      }

      // Both parts are present here, so they are always joined with a single space. Only the order
      // varies.
      if (IsReverseOrder(user.Lang))
      {
        return string.Format(CultureInfo.CurrentUICulture, "{0} {1}", user.LastName, user.FirstName);
      }
      return string.Format(CultureInfo.CurrentUICulture, "{0} {1}", user.FirstName, user.LastName);
    }
  }
}
