/*
 * Checks a note's format version by comparing only the part before the first dot with the same
 * part of CurrentVersion, and rejects notes from a newer major version. Versions that cannot be
 * parsed are let through unchecked.
 */
using QuataTix.Logic.Exceptions;
using DravoNia.Logging;
using System;

namespace QuataTix.Logic.Serializing
{
    public static class NoteFormat
    {
        public const string CurrentVersion = "2.0.0.0";

        private static int TryGetMajorVersion(string version)
        {
            if (string.IsNullOrEmpty(version)) { return (-1); }

            var dot = version.IndexOf('.');
            if (dot < 0)
            {
                int major;
                return (int.TryParse(version, out major))
                    ? (major) : (-1);
            }
            else
            {
                int major;
                return (int.TryParse(version.Substring(0, dot), out major))
                    ? (major) : (-1);
            }
        }

        /// <summary>
        /// フォーマットのバージョンチェックを行ない、非互換なフォーマットであった場合は例外。
        /// </summary>
        public static void EnsureCompatible(string version)
        {
            var testMajor = TryGetMajorVersion(version);
            // An unreadable version, including null, is accepted rather than rejected.
            if (testMajor < 0) { return; }

            var currentMajor = TryGetMajorVersion(CurrentVersion);
            if (currentMajor < 0) { return; }

            if (testMajor > currentMajor)
            {
                DravoNia.Logging.Log.Warn($"Incompatible note format. supported version={CurrentVersion}, test version={version}");
                throw new IncompatibleNoteFormatException("Incompatible note format.");
            }
        }
    }
}
