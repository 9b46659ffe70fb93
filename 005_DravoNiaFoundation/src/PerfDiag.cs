/*
 * Offers a logging entry point whose calls exist only in DEBUG builds.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Windows.Foundation.Diagnostics;

namespace DravoNia.Foundation
{
    /// <summary>
    /// プロファイラユーティリティ
    /// </summary>
    public static class PerfDiag
    {
        /// <summary>
        /// Conditional removes calls, arguments included, from builds without DEBUG; caller
        /// attributes fill file, line and member.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void LogMessage(string message, LoggingLevel level, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
        }
    }
}
