/*
 * Normalizes line endings so CRLF and lone CR both become LF.
 */
using System.Text.RegularExpressions;

namespace DravoNia.Foundation
{
    public static class EnvironmentHelper
    {
        public static string UnityNewLine(this string text)
        {
            // Null and empty strings are returned unchanged.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // CRLF is replaced first so each pair becomes a single LF rather than two.
            return Regex.Replace(
                Regex.Replace(text, Regex.Escape("\r\n"), "\n", RegexOptions.CultureInvariant | RegexOptions.Singleline),
                Regex.Escape("\r"), "\n", RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }
    }
}
