/*
 * Cleans strings so they can be used as file names, and makes names unique by adding or raising a
 * "(n)" suffix. Three regex character classes are built once, when the type is initialized, from
 * the static character arrays. CanUseFileName and EscapeInvalidFileNameChars use those patterns.
 * ToUniqueName and ToUniqueNoteName each group the existing names by their trimmed base name,
 * ignoring case, and number the new name after the highest suffix in its group. The comparer
 * treats two course channels as equal when their CourseId values match.
 */
using DravoNia.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// Only CourseId is compared, so two channels with the same course but different other values
    /// count as duplicates in sets or Distinct.
    /// </summary>
    internal sealed class RemoteCourseChannelEqualityComparer : IEqualityComparer<RemoteCourseChannel>
    {
        public static readonly RemoteCourseChannelEqualityComparer Instance =
            new RemoteCourseChannelEqualityComparer();

        private RemoteCourseChannelEqualityComparer()
        {
        }

        public bool Equals(RemoteCourseChannel x, RemoteCourseChannel y)
        {
            return x.CourseId == y.CourseId;
        }

        public int GetHashCode(RemoteCourseChannel obj)
        {
            return obj.CourseId.GetHashCode();
        }
    }

    public static class RemoteDataHelper
    {
        public const int MaxFileNameLength = 255;

        /// <summary>
        /// Line breaks and tabs become spaces, so words they separated stay apart.
        /// </summary>
        private static readonly char[] InvalidFileNameCharsToSpace = new[]
        {
            '\r', '\n', '\t',
        };

        /// <summary>
        /// Path separators and wildcard or reserved characters are dropped outright.
        /// </summary>
        private static readonly char[] InvalidFileNameCharsToRemove = new[]
        {
            '\\', '/', ':', ';', '?', '*', '<', '>', '"', '|',
        };

        /// <summary>
        /// The union of both sets is used only by CanUseFileName to reject names.
        /// </summary>
        private static readonly char[] InvalidFileNameChars = InvalidFileNameCharsToSpace
            .Concat(InvalidFileNameCharsToRemove).ToArray();

        /// <summary>
        /// Static initializers run in text order, so these pattern fields must stay below the
        /// arrays they read, or they would receive null arrays.
        /// </summary>
        private static readonly string InvalidFileNameCharSearchToSpaceSearchPattern
            = CreateInvalidFileNameCharToSpaceSearchPattern();

        private static readonly string InvalidFileNameCharSearchToRemoveSearchPattern
            = CreateInvalidFileNameCharToRemoveSearchPattern();

        private static readonly string InvalidFileNameCharSearchPattern
            = CreateInvalidFileNameCharSearchPattern();

        /// <summary>
        /// Escapes each character and wraps them in a character class; for '\\' and ':' the class
        /// text is [\\:].
        /// </summary>
        private static string CreateCharSearchPattern(IEnumerable<char> chars)
        {
            return string.Format("[{0}]",
                string.Join("", chars.Select(c => Regex.Escape(c.ToString()))));
        }

        private static string CreateInvalidFileNameCharToSpaceSearchPattern()
        {
            return CreateCharSearchPattern(InvalidFileNameCharsToSpace);
        }

        private static string CreateInvalidFileNameCharToRemoveSearchPattern()
        {
            return CreateCharSearchPattern(InvalidFileNameCharsToRemove);
        }

        private static string CreateInvalidFileNameCharSearchPattern()
        {
            return CreateCharSearchPattern(InvalidFileNameChars);
        }

        /// <summary>
        /// ファイル名として使用可能かどうか判定する
        /// </summary>
        /// <param name="candidate">設定候補のファイル名</param>
        /// <returns>使用可能なら<c>true</c>、それ以外は<c>false</c></returns>
        public static bool CanUseFileName(this string candidate)
        {
            if (string.IsNullOrEmpty(candidate))
            {
                return false;
            }

            // One occurrence of any character from either set rejects the name; length is not
            // checked here.
            return !Regex.IsMatch(candidate, InvalidFileNameCharSearchPattern,
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

        /// <summary>
        /// ファイル名に使えない文字をエスケープします
        /// </summary>
        /// <param name="candidate">変換対象の文字列</param>
        /// <returns>文字列</returns>
        public static string EscapeInvalidFileNameChars(this string candidate)
        {
            if (string.IsNullOrEmpty(candidate))
            {
                // Returns an empty string, never null, for null or empty input.
                return "";
            }

            var converted = candidate.UnityNewLine();
            // Spaces are substituted first, then removals; the two sets don't overlap, so the
            // order doesn't change the result, and "Week 1/2" becomes "Week 12" wherever
            // UnityNewLine leaves the text unchanged.
            return Regex.Replace(Regex.Replace(converted,
                InvalidFileNameCharSearchToSpaceSearchPattern, " ",
                RegexOptions.CultureInvariant | RegexOptions.Singleline),
                InvalidFileNameCharSearchToRemoveSearchPattern, "",
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

        private static bool TrySplitNameNumber(this string input, out string name,
            out int number)
        {
            // The greedy name group takes the last parenthesized number, so "Memo(2)(3)" gives
            // name "Memo(2)" and number 3.
            var match = Regex.Match(input, @"(?<name>.*)\((?<number>[0-9]+)\)$",
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
            if (!match.Success)
            {
                name = null;
                number = 0;
                return false;
            }

            name = match.Groups["name"].Value;
            // If the digits overflow int, the method returns false even though name is already
            // set.
            return int.TryParse(match.Groups["number"].Value, out number);
        }

        public static string ToUniqueName(this string name, IEnumerable<string> existNames)
        {
            var entries = existNames
                .Select(entry =>
                {
                    string entryName;
                    int entryNumber;
                    if (!TrySplitNameNumber(entry, out entryName, out entryNumber))
                    {
                        // A name without a suffix, or with an overflowing one, counts as number 1
                        // in its group.
                        return new KeyValuePair<string, int>(entry.Trim(), 1);
                    }

                    return new KeyValuePair<string, int>(entryName.Trim(), entryNumber);
                })
                .GroupBy(entry => entry.Key, StringComparer.OrdinalIgnoreCase);
            string namePart;
            int nameNumber;
            // When the input has a suffix, its base name is looked up; with existing "Memo" and
            // "memo(4)", both "Memo" and "Memo(2)" become "Memo(5)".
            if (TrySplitNameNumber(name, out namePart, out nameNumber))
            {
                var trimNamePart = namePart.Trim();
                var last = entries.FirstOrDefault(entry =>
                    string.Equals(entry.Key, trimNamePart, StringComparison.OrdinalIgnoreCase));
                if (last == null)
                {
                    // A base name not yet in use is returned unchanged.
                    return name;
                }

                var max = last.Max(entry => entry.Value);
                // namePart is not trimmed here, so "Memo (2)" keeps its space and becomes "Memo
                // (n)".
                return string.Format("{0}({1})", namePart, max + 1);
            }
            else
            {
                var trimName = name.Trim();
                var last = entries.FirstOrDefault(entry =>
                    string.Equals(entry.Key, trimName, StringComparison.OrdinalIgnoreCase));
                if (last == null)
                {
                    return name;
                }

                var max = last.Max(entry => entry.Value);
                return string.Format("{0}({1})", name, max + 1);
            }
        }

        private static void SplitCopyNameNumber(string input, string copyAffix, out string name,
            out int number)
        {
            // Every occurrence of the affix is removed, wherever it appears. An empty affix always
            // matches and removes nothing.
            var escapedCopyAffix = Regex.Escape(copyAffix);
            var copyAffixMatch
                = Regex.IsMatch(input, escapedCopyAffix, RegexOptions.CultureInvariant
                    | RegexOptions.Singleline);
            var inputCopyAffixRemoved = Regex.Replace(input, escapedCopyAffix,
                string.Empty, RegexOptions.CultureInvariant | RegexOptions.Singleline);
            // Only a trailing "(digits)" is taken as the number. If it is missing or cannot be
            // parsed as int, the group value is empty or fails TryParse, and the fallback below
            // applies.
            var match = Regex.Match(inputCopyAffixRemoved, @"\((?<number>\d+)\)$",
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
            name = Regex.Replace(inputCopyAffixRemoved, @"\((?<number>\d+)\)$",
                string.Empty, RegexOptions.CultureInvariant | RegexOptions.Singleline);
            int numberPart;
            if (int.TryParse(match.Groups["number"].Value, out numberPart))
            {
                number = numberPart;
            }
            else
            {
                // With affix "Copy of ", "Copy of Memo(3)" gives (Memo, 3), "Copy of Memo" gives
                // (Memo, 1) and "Memo" gives (Memo, 0).
                if (copyAffixMatch)
                {
                    number = 1;
                }
                else
                {
                    number = 0;
                }
            }
        }

        /// <summary>
        /// Names a copy as the affix, the base name and a "(n)" suffix, with n one above the
        /// highest number already used for that base.
        /// </summary>
        public static string ToUniqueNoteName(this string name, string copyAffix,
            IEnumerable<string> existNames)
        {
            var entries = existNames
                .Select(entry =>
                {
                    string entryName;
                    int entryNumber;
                    SplitCopyNameNumber(entry, copyAffix, out entryName, out entryNumber);
                    return new KeyValuePair<string, int>(entryName.Trim(), entryNumber);
                })
                .GroupBy(entry => entry.Key, StringComparer.OrdinalIgnoreCase);
            string namePart;
            int nameNumber;
            SplitCopyNameNumber(name, copyAffix, out namePart, out nameNumber);
            var trimNamePart = namePart.Trim();
            var last = entries.FirstOrDefault(entry =>
                string.Equals(entry.Key, trimNamePart, StringComparison.OrdinalIgnoreCase));
            if (last == null)
            {
                // If no existing name shares the base, the input is returned as given, without the
                // affix.
                return name;
            }

            var max = last.Max(entry => entry.Value) + 1;
            // The suffix is left off when n is 1. With "Memo" alone existing, the values are {0},
            // so the result is "Copy of Memo"; adding "Copy of Memo" gives {0,1} and "Copy of
            // Memo(2)".
            var numberPattern = max > 1 ? string.Format("({0})", max) : string.Empty;
            return string.Format("{0}{1}{2}", copyAffix, namePart, numberPattern);
        }
    }
}
