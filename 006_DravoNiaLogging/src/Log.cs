/*
 * Static entry point for application logging. Each level method checks whether the shared
 * LogEventSource has that level enabled and converts the message to text. It then packs the text
 * with the current time, managed thread id and compiler-supplied caller file, line and member into
 * one JSON string via LogEntry.Serialize. That string goes to the source's matching level method,
 * and the listeners here read it back from the first event payload with LogEntry.TryParse. The
 * *Format variants do the same from a LogPlacement obtained through Current. JsonExtensionForLog
 * supplies the null-tolerant JSON reads and writes that LogEntry depends on.
 */
using System;
using System.Globalization;
using Windows.Data.Json;
using System.Runtime.CompilerServices;
using System.Diagnostics.Tracing;
using Windows.UI.Xaml;

namespace DravoNia.Logging
{
    /// <summary>
    /// アプリケーションで使うロギングサービスです。
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// One source is shared by every logging call; the static constructor creates it before any
        /// member of Log is used.
        /// </summary>
        static readonly LogEventSource _source;

        /// <summary>
        /// EventSourceを取得します。
        /// </summary>
        public static EventSource Source { get { return _source; } }


        static Log()
        {
            _source = new LogEventSource();
        }


        /// <summary>
        /// Null gives an empty string, and a non-exception gives its ToString. An exception gives
        /// its HResult as eight uppercase hex digits plus its full ToString, so HResult -1 prints
        /// as 0xFFFFFFFF. If that formatting throws, the plain ToString is used instead.
        /// </summary>
        static string ObjectToMessage(object obj)
        {
            if (obj == null)
                return string.Empty;

            var exception = obj as Exception;
            if (exception == null)
                return obj.ToString();

            string message;
            try
            {
                message = string.Format("HRESULT=0x{0,0:X8}, Details={1}", exception.HResult, exception);
            }
            catch
            {
                message = obj.ToString();
            }
            return message;
        }

        /// <summary>
        /// デバッグレベルのログを出力します。
        /// </summary>
        /// <param name="message">(optional, have convert) ログメッセージです。</param>
        /// <param name="file">(CallerFilePath) ソースファイルです。</param>
        /// <param name="line">(CallerLineNumber) 行番号です。</param>
        /// <param name="member">(CallerMemberName) メソッド名です。</param>
        public static void Debug(object message,
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            // Checking the level first skips ObjectToMessage and JSON serialization entirely when
            // Debug is not enabled.
            if (!_source.IsDebugEnabled)
                return;

            // Time and thread id are taken here on the calling thread, so they record when the
            // call was made, not when a listener later writes the line; file, line and member are
            // filled in by the compiler at the call site.
            _source.Debug(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, ObjectToMessage(message), file, line, member));
        }

        /// <summary>
        /// インフォメーションレベルのログを出力します。
        /// </summary>
        /// <param name="message">(optional, have convert) ログメッセージです。</param>
        /// <param name="file">(CallerFilePath) ソースファイルです。</param>
        /// <param name="line">(CallerLineNumber) 行番号です。</param>
        /// <param name="member">(CallerMemberName) メソッド名です。</param>
        public static void Info(object message,
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            // Same pattern as Debug: the level check, then one JSON string passed to the matching
            // source method.
            if(!_source.IsInfoEnabled)
                return;

            _source.Info(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, ObjectToMessage(message), file, line, member));
        }

        /// <summary>
        /// ワーンレベルのログを出力します。
        /// </summary>
        /// <param name="message">(optional, have convert) ログメッセージです。</param>
        /// <param name="file">(CallerFilePath) ソースファイルです。</param>
        /// <param name="line">(CallerLineNumber) 行番号です。</param>
        /// <param name="member">(CallerMemberName) メソッド名です。</param>
        public static void Warn(object message,
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            if (!_source.IsWarnEnabled)
                return;

            _source.Warn(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, ObjectToMessage(message), file, line, member));
        }

        /// <summary>
        /// エラーレベルのログを出力します。
        /// </summary>
        /// <param name="message">(optional, have convert) ログメッセージです。</param>
        /// <param name="file">(CallerFilePath) ソースファイルです。</param>
        /// <param name="line">(CallerLineNumber) 行番号です。</param>
        /// <param name="member">(CallerMemberName) メソッド名です。</param>
        public static void Error(object message,
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            if (!_source.IsErrorEnabled)
                return;

            // Listeners decode this string with LogEntry.TryParse, so any change to its keys must
            // change ToString and TryParse together.
            _source.Error(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, ObjectToMessage(message), file, line, member));
        }

        /// <summary>
        /// クリティカルレベルのログを出力します。
        /// </summary>
        /// <param name="message">(optional, have convert) ログメッセージです。</param>
        /// <param name="file">(CallerFilePath) ソースファイルです。</param>
        /// <param name="line">(CallerLineNumber) 行番号です。</param>
        /// <param name="member">(CallerMemberName) メソッド名です。</param>
        public static void Critical(object message,
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            if (!_source.IsCriticalEnabled)
                return;

            _source.Critical(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, ObjectToMessage(message), file, line, member));
        }

        /// <summary>
        /// Captures the caller's file, line and member into a LogPlacement for the *Format methods.
        /// A params array must be the last parameter, so those methods cannot take optional
        /// caller-info parameters themselves. Typical use: Log.Current().InfoFormat("{0} items",
        /// count).
        /// </summary>
        public static LogPlacement Current(
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            return new LogPlacement(file, line, member);
        }

        /// <summary>
        /// デバッグレベルのログを出力します。
        /// </summary>
        /// <param name="placement">情報の発信場所を含むLogPlacement構造体です。</param>
        /// <param name="format">文字列のフォーマットです。</param>
        /// <param name="parameters">フォーマットするパラメータです。</param>
        public static void DebugFormat(this LogPlacement placement, string format, params object[] parameters)
        {
            if (!_source.IsDebugEnabled)
                return;

            // string.Format runs only after the level check; a format that does not match its
            // arguments throws FormatException to the caller instead of logging anything.
            _source.Debug(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, string.Format(format, parameters), placement.File, placement.Line, placement.Member));
        }

        /// <summary>
        /// インフォメーションレベルのログを出力します。
        /// </summary>
        /// <param name="placement">情報の発信場所を含むLogPlacement構造体です。</param>
        /// <param name="format">文字列のフォーマットです。</param>
        /// <param name="parameters">フォーマットするパラメータです。</param>
        public static void InfoFormat(this LogPlacement placement, string format, params object[] parameters)
        {
            if (!_source.IsInfoEnabled)
                return;

            // Same flow as DebugFormat; the Warn, Error and Critical variants below differ only in
            // the level flag and source method.
            _source.Info(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, string.Format(format, parameters), placement.File, placement.Line, placement.Member));
        }

        /// <summary>
        /// ワーンレベルのログを出力します。
        /// </summary>
        /// <param name="placement">情報の発信場所を含むLogPlacement構造体です。</param>
        /// <param name="format">文字列のフォーマットです。</param>
        /// <param name="parameters">フォーマットするパラメータです。</param>
        public static void WarnFormat(this LogPlacement placement, string format, params object[] parameters)
        {
            if (!_source.IsWarnEnabled)
                return;

            _source.Warn(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, string.Format(format, parameters), placement.File, placement.Line, placement.Member));
        }

        /// <summary>
        /// エラーレベルのログを出力します。
        /// </summary>
        /// <param name="placement">情報の発信場所を含むLogPlacement構造体です。</param>
        /// <param name="format">文字列のフォーマットです。</param>
        /// <param name="parameters">フォーマットするパラメータです。</param>
        public static void ErrorFormat(this LogPlacement placement, string format, params object[] parameters)
        {
            if (!_source.IsErrorEnabled)
                return;

            _source.Error(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, string.Format(format, parameters), placement.File, placement.Line, placement.Member));
        }

        /// <summary>
        /// クリティカルレベルのログを出力します。
        /// </summary>
        /// <param name="placement">情報の発信場所を含むLogPlacement構造体です。</param>
        /// <param name="format">文字列のフォーマットです。</param>
        /// <param name="parameters">フォーマットするパラメータです。</param>
        public static void CriticalFormat(this LogPlacement placement, string format, params object[] parameters)
        {
            if (!_source.IsCriticalEnabled)
                return;

            _source.Critical(LogEntry.Serialize(DateTimeOffset.Now, Environment.CurrentManagedThreadId, string.Format(format, parameters), placement.File, placement.Line, placement.Member));
        }
    }

	/// <summary>
	/// Immutable record of one log call that crosses from Log to the listeners as a JSON string:
	/// ToString writes it and TryParse reads it back.
	/// </summary>
	sealed class LogEntry
	{
        readonly string _message;
        readonly string _file;
        readonly int _line;
        readonly string _member;
        readonly DateTimeOffset _timestamp;
        readonly int _threadId;

        LogEntry(DateTimeOffset timestamp, int threadId, string message, string file, int line, string member)
        {
            _message = message;
            _file = file;
            _line = line;
            _member = member;
            _timestamp = timestamp;
            _threadId = threadId;
        }

        public string Message { get { return _message; } }
        public string File { get { return _file; } }
        public int Line { get { return _line; } }
        public string Member { get { return _member; } }
        public DateTimeOffset Timestamp { get { return _timestamp; } }
        public int ThreadId { get { return _threadId; } }

        public override string ToString()
        {
            // Keys here must match the names read in TryParse. The timestamp uses the invariant
            // round-trip "o" format, so it parses back with its offset and full tick precision.
            var json = new JsonObject()
            {
                { "message", JsonExtensionForLog.SafeCreateStringValue(_message)},
                { "file",    JsonExtensionForLog.SafeCreateStringValue(_file)},
                { "line",    JsonValue.CreateNumberValue(_line)},
                { "member",  JsonExtensionForLog.SafeCreateStringValue(_member)},
                { "timestamp", JsonExtensionForLog.SafeCreateStringValue(_timestamp.ToString("o", CultureInfo.InvariantCulture))},
                { "thread_id", JsonValue.CreateNumberValue(_threadId) },
            };
            return json.Stringify();
        }

        public static bool TryParse(string value, out LogEntry entry)
        {
            JsonObject json;
            if (!JsonObject.TryParse(value, out json))
            {
                entry = null;
                return false;
            }

            string message = json.SafeGetNamedString("message");
            string file = json.SafeGetNamedString("file");
            int line = json.SafeGetNamedInt32("line");
            string member = json.SafeGetNamedString("member");
            string timestampStr = json.SafeGetNamedString("timestamp");
            DateTimeOffset timestamp;
            // A missing or unparsable timestamp becomes MinValue instead of failing the whole
            // entry.
            if (!DateTimeOffset.TryParse(timestampStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
                timestamp = DateTimeOffset.MinValue;
            int threadId = json.SafeGetNamedInt32("thread_id");

            entry = new LogEntry(timestamp, threadId, message, file, line, member);
            return true;
        }

        public static string Serialize(DateTimeOffset timestamp, int threadId, string message, string file, int line, string member)
        {
            // Builds a throwaway entry only to reuse ToString, keeping the serialized form in one
            // place. Because the constructor is private, entries come only from here or from
            // TryParse.
            return new LogEntry(timestamp, threadId, message, file, line, member).ToString();
        }
    }
}
