/*
 * Cleans and deduplicates file names. CanUseFileName and EscapeInvalidFileNameChars both use regex
 * character classes built once from the static char arrays. Line breaks and tabs become spaces,
 * and a set of separator and wildcard characters is removed. ToUniqueName reads a trailing "(n)"
 * from the given name and from the existing names through TrySplitNameNumber. It then appends the
 * next number above the highest one used for that base name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DravoNia.Foundation;

namespace QuataTix.Logic.Services.Remote
{
    public static class RemoteDataHelper
    {
        #region Public Methods

        public static bool CanUseFileName(this string candidate)
        {
            // Null or empty input is rejected. Otherwise any one of the 13 listed characters makes
            // the name unusable.
            if (string.IsNullOrEmpty(candidate)) return false;
            return !Regex.IsMatch(candidate, InvalidFileNameCharSearchPattern,
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

        public static string EscapeInvalidFileNameChars(this string candidate)
        {
            if (string.IsNullOrEmpty(candidate)) return string.Empty;
            // Steps run in order: UnityNewLine first, then \r, \n and \t become spaces, then the
            // remaining invalid characters are removed. Example: "a:b\tc" becomes "a:b c" and then
            // "ab c".
            return Regex.Replace(
                Regex.Replace(
                    candidate.UnityNewLine(),
                    InvalidFileNameCharSearchToSpaceSearchPattern, " ",
                    RegexOptions.CultureInvariant | RegexOptions.Singleline),
                InvalidFileNameCharSearchToRemoveSearchPattern, "",
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

        public static string ToUniqueName(this string name, IEnumerable<string> existNames)
        {
            // Each existing name becomes a (base, number) pair, and a name without a numeric
            // suffix counts as number 1. Groups are case-insensitive. The query is lazy and is
            // enumerated only by the FirstOrDefault below.
            var typedExistNames = existNames
                .Select(entry =>
                {
                    string trimedNamePart;
                    int number;
                    return !TrySplitNameNumber(entry, out trimedNamePart, out number)
                        ? new KeyValuePair<string, int>(entry.Trim(), 1)
                        : new KeyValuePair<string, int>(trimedNamePart.Trim(), number);
                })
                .GroupBy(entry => entry.Key, StringComparer.OrdinalIgnoreCase);

            string trimmedName;
            int currentNumber;
            if (TrySplitNameNumber(name, out trimmedName, out currentNumber))
            {
                var namePart = trimmedName.Trim();
                var entry = typedExistNames.FirstOrDefault(item => string.Equals(item.Key, namePart, StringComparison.OrdinalIgnoreCase));
                // A base name not yet in use returns the input unchanged, suffix included.
                if (entry == null)
                    return name;
                var lastNumber = entry.Max(item => item.Value);
                // trimmedName keeps its original spacing. With existing names "Doc" and "doc (3)",
                // the group maximum is 3, so "Doc (2)" becomes "Doc (4)".
                return $"{trimmedName}({lastNumber + 1})";
            }
            else
            {
                var namePart = name.Trim();
                var entry = typedExistNames.FirstOrDefault(item => string.Equals(item.Key, namePart, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return name;
                var lastNumber = entry.Max(item => item.Value);
                // A match on the base name alone is enough: if only "Doc(2)" exists, "Doc" becomes
                // "Doc(3)".
                return $"{name}({lastNumber + 1})";
            }
        }

        #endregion Public Methods

        #region Private Methods

        private static string CreateCharSearchPattern(IEnumerable<char> chars)
        {
            // Builds one bracketed character class. Each char goes through Regex.Escape, so
            // backslash and other metacharacters stay literal inside the class.
            return $"[{string.Join("", chars.Select(c => Regex.Escape(c.ToString())))}]";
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

        private static bool TrySplitNameNumber(this string input, out string name, out int number)
        {
            // The greedy name group takes everything up to the last "(digits)" at the end, so
            // "a(1)(2)" splits into "a(1)" and 2.
            var match = Regex.Match(input, @"(?<name>.*)\((?<number>[0-9]+)\)$",
                RegexOptions.CultureInvariant | RegexOptions.Singleline);
            if (!match.Success)
            {
                name = null;
                number = 0;
                return false;
            }

            name = match.Groups["name"].Value;
            // Digits too large for int make TryParse fail. The caller then treats the whole string
            // as having no suffix.
            return int.TryParse(match.Groups["number"].Value, out number);
        }

        #endregion Private Methods

        #region Public Constant Fields

        public const int MaxFileNameLength = 255;

        #endregion Public Constant Fields

        #region Private Static Fields

        /// <summary>
        /// Static initializers run in textual order. The combined array and the three patterns
        /// below read these arrays, so they must stay declared after them.
        /// </summary>
        private static readonly char[] InvalidFileNameCharsToSpace =
        {
            '\r',
            '\n',
            '\t'
        };

        private static readonly char[] InvalidFileNameCharsToRemove =
        {
            '\\',
            '/',
            ':',
            ';',
            '?',
            '*',
            '<',
            '>',
            '"',
            '|'
        };

        private static readonly char[] InvalidFileNameChars =
            InvalidFileNameCharsToSpace.Concat(InvalidFileNameCharsToRemove).ToArray();

        private static readonly string InvalidFileNameCharSearchToSpaceSearchPattern =
            CreateInvalidFileNameCharToSpaceSearchPattern();

        private static readonly string InvalidFileNameCharSearchToRemoveSearchPattern =
            CreateInvalidFileNameCharToRemoveSearchPattern();

        private static readonly string InvalidFileNameCharSearchPattern = CreateInvalidFileNameCharSearchPattern();

        #endregion Private Static Fields
    }
}
