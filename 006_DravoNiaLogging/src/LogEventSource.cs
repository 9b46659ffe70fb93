/*
 * Declares the event source behind the log, with five methods that each write one event, from
 * Verbose through Critical. The Is*Enabled properties let callers skip building a message when no
 * listener takes that level. LogPlacement only holds a caller's file, line and member.
 */
using System.Diagnostics.Tracing;

namespace DravoNia.Logging
{
    /// <summary>
    /// The EventSource behind Log.Source: one event a level, each carrying the serialized LogEntry.
    /// </summary>
    sealed class LogEventSource : EventSource
    {
        /// <summary>
        /// Each property checks its level with no keyword filter, so callers can test it before
        /// formatting a message.
        /// </summary>
        public bool IsDebugEnabled { get { return IsEnabled(EventLevel.Verbose, EventKeywords.None); } }
        public bool IsInfoEnabled { get { return IsEnabled(EventLevel.Informational, EventKeywords.None); } }
        public bool IsWarnEnabled { get { return IsEnabled(EventLevel.Warning, EventKeywords.None); } }
        public bool IsErrorEnabled { get { return IsEnabled(EventLevel.Error, EventKeywords.None); } }
        public bool IsCriticalEnabled { get { return IsEnabled(EventLevel.Critical, EventKeywords.None); } }

        /// <summary>
        /// An Event attribute's id must match the id the method passes to WriteEvent, or
        /// EventSource cannot map the call to its declared level.
        /// </summary>
        [Event(1, Level = EventLevel.Verbose)]
        public void Debug(string message) { WriteEvent(1, message); }

        [Event(2, Level = EventLevel.Informational)]
        public void Info(string message) { WriteEvent(2, message); }

        [Event(3, Level = EventLevel.Warning)]
        public void Warn(string message) { WriteEvent(3, message); }

        [Event(4, Level = EventLevel.Error)]
        public void Error(string message) { WriteEvent(4, message); }

        [Event(5, Level = EventLevel.Critical)]
        public void Critical(string message) { WriteEvent(5, message); }
    }

    /// <summary>
    /// The caller's file, line and member, captured by Log.Current for the *Format extensions.
    /// </summary>
    public struct LogPlacement
    {
        public LogPlacement(string file, int line, string member)
        {
            File = file;
            Line = line;
            Member = member;
        }

        public string File { get; }
        public int Line { get; }
        public string Member { get; }
    }
}
