/*
 * Guards note loading against newer formats: it compares only the major part of a dotted version
 * string with that of CurrentVersion and throws when the given major is higher.
 */
using System;
using DravoNia.Logging;
using QuataTix.Exceptions;

namespace QuataTix.Serializing
{
    public static class NoteFormat
    {
        public const string CurrentVersion = "2.0.0.0";

        private static int TryGetMajorVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return -1;
            }

            var dotPosition = version.IndexOf('.');
            if (dotPosition < 0)
            {
                int major;
                if (!int.TryParse(version, out major))
                {
                    return -1;
                }

                return major;
            }
            else
            {
                int major;
                if (!int.TryParse(version.Substring(0, dotPosition), out major))
                {
                    return -1;
                }

                return major;
            }
        }

        public static void EnsureCompatible(string version)
        {
            var major = TryGetMajorVersion(version);
            if (major < 0)
            {
                return;
            }

            var currentMajor = TryGetMajorVersion(CurrentVersion);
            if (currentMajor < 0)
            {
                return;
            }

            if (major > currentMajor)
            {
                Log.Warn("Incompatible note format. supported version=" + CurrentVersion + ", test version=" + version);
                throw new IncompatibleNoteFormatException("Incompatible note format.");
            }
        }
    }
}
