using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System.Text.RegularExpressions;

namespace QuataTix.Logic.Formatting
{
  /// <summary>
  /// Provides functionality to format a string which indicates a user group name.
  /// </summary>
  public static class UserGroupFormatter
  {
    /// <summary>
    /// Formats a string which indicates a user group name.
    /// </summary>
    /// <param name="resourceLoader">
    /// The resource loader.
    /// </param>
    /// <param name="userGroupName">
    /// The user group name which to be formatted.
    /// </param>
    /// <returns>
    /// A formatted user group name.
    /// </returns>
    public static string Format(IResourceLoader resourceLoader, string userGroupName)
    {
      // Matches Japanese names like "3年2組 A": class is "2" and sub is "A". The leading grade token
      // is matched but discarded.
      var japaneseRx = Regex.Match(
        userGroupName,
        @"^\s*\S+\s*(ねん|年)\s*(?<class>\S+)\s*(くみ|組)\s*(?<sub>.*)\s*$",
        RegexOptions.Singleline | RegexOptions.ExplicitCapture);
      if (japaneseRx.Success)
      {
        var className = japaneseRx.Groups["class"].Value;
        var subClassName = japaneseRx.Groups["sub"].Value;
        var classFormat = resourceLoader.GetString("Code_ClassFormat");
        // The sub-class is passed with a leading space so that the format's second slot collapses
        // to nothing when it is absent.
        if (subClassName.Length > 0)
        {
          return string.Format(classFormat, className, " " + subClassName);
        }
        return string.Format(classFormat, className, string.Empty);
      }

      // Matches English names like "3rd grade 2", "Grade 3 - Blue" or "3-2". Everything after the
      // grade and separator becomes the class.
      var englishRx = Regex.Match(
        userGroupName,
        @"^\s*((((\d*1st|\d*2nd|\d*3rd|\d+th)\s+(grade|Grade|GRADE))|((grade|Grade|GRADE)\s+\d+))((\s*-)|(\s+))|(((\d*1st|\d*2nd|\d*3rd|\d+th)|\d+)\s*-))\s*(?<class>.+)$",
        RegexOptions.Singleline | RegexOptions.ExplicitCapture);
      if (englishRx.Success)
      {
        var className = englishRx.Groups["class"].Value;
        int numberClassName;
        // Only a purely numeric class is put through Code_ClassFormat. For example, "Grade 3 -
        // Blue" returns "Blue" as is.
        if (int.TryParse(className, out numberClassName))
        {
          var classFormat = resourceLoader.GetString("Code_ClassFormat");
          return string.Format(classFormat, className, string.Empty);
        }
        return englishRx.Groups["class"].Value;
      }

      // Names matching neither pattern are shown unchanged.
      return userGroupName;
    }
  }
}
