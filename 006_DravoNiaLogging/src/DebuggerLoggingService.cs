/*
 * Receives events as an EventListener, reads the first payload item as a LogEntry JSON string, and
 * writes one formatted line per event to the debug output. Events without a payload, or whose text
 * does not parse, are dropped.
 */
using System;
using System.Linq;
using Windows.Storage;
using System.Diagnostics.Tracing;
using Windows.Data.Json;

namespace DravoNia.Logging
{
    /// <summary>
    /// デバッガーに送るロギングバックエンドです。
    /// </summary>
    public sealed class DebuggerLoggingService : EventListener
    {
        readonly string _name;

        /// <summary>
        /// デバッガーロギングバックエンドの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="name">バックエンドの名称です。</param>
        public DebuggerLoggingService(string name)
        {
            _name = name;
        }

        void AppendLog(string line)
        {
            System.Diagnostics.Debug.WriteLine(line);
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            if (eventData.Payload.Count <= 0)
                return;

            var message = eventData.Payload[0].ToString();
            LogEntry entry;
            if (!LogEntry.TryParse(message, out entry))
                return;
            
            // Produces file(line,0): followed by the time as
            // hours:minutes:seconds:ten-thousandths, the thread id in parentheses, the EventLevel
            // name in brackets, then member and message; the backslashes keep the colons literal
            // in the custom format.
            var line = string.Format(@"{0}({1},0):{2:yyyy-MM-dd HH\:mm\:ss\:ffff}({3})[{4}] {5} - {6}",
                entry.File, entry.Line, entry.Timestamp, entry.ThreadId, eventData.Level, entry.Member, entry.Message);
            AppendLog(line);
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
        }
    }
}
