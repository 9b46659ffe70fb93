/*
 * Shortens a user group name to its class part. It tries a Japanese grade/class pattern first,
 * then English grade patterns, and returns the name unchanged when neither matches. Regex.Match
 * throws on a null name, so callers must pass a non-null string.
 */
using System.Text.RegularExpressions;
using Prism.Windows.AppModel;

namespace QuataTix.Formatting
{
    public static class UserGroupFormatter
    {
        public static string Format(IResourceLoader resourceLoader, string userGroupName)
        {
            {
                // For "3年2組 A" the grade token is skipped, class is "2" and sub is "A". A
                // non-empty sub is passed with a leading space as the second format argument.
                var match = Regex.Match(userGroupName, @"^\s*\S+\s*(ねん|年)\s*(?<class>\S+)\s*(くみ|組)\s*(?<sub>.*)\s*$", RegexOptions.ExplicitCapture | RegexOptions.Singleline);
                if (match.Success)
                {
                    var uclass = match.Groups["class"].Value;
                    var usub = match.Groups["sub"].Value;
                    var format = resourceLoader.GetString("Code_ClassFormat");
                    if (usub.Length > 0)
                    {
                        return string.Format(format, uclass, " " + usub);
                    }
                    else
                    {
                        return string.Format(format, uclass, string.Empty);
                    }
                }
            }

            {
                // Accepts forms like "3rd grade - 2", "Grade 3 2" or "3-2"; with ExplicitCapture
                // only the named class group captures.
                var match = Regex.Match(userGroupName, @"^\s*((((\d*1st|\d*2nd|\d*3rd|\d+th)\s+(grade|Grade|GRADE))|((grade|Grade|GRADE)\s+\d+))((\s*-)|(\s+))|(((\d*1st|\d*2nd|\d*3rd|\d+th)|\d+)\s*-))\s*(?<class>.+)$", RegexOptions.ExplicitCapture | RegexOptions.Singleline);
                if (match.Success)
                {
                    var uclass = match.Groups["class"].Value;
                    int intValue;
                    // A numeric class such as "2" goes through Code_ClassFormat, while a
                    // non-numeric one such as "A" from "Grade 3 A" is returned bare.
                    if (int.TryParse(uclass, out intValue))
                    {
                        var format = resourceLoader.GetString("Code_ClassFormat");
                        return string.Format(format, uclass, string.Empty);
                    }
                    else
                    {
                        return match.Groups["class"].Value;
                    }
                }
            }

            return userGroupName;
        }
    }
}
