/*
 * Appends each event's LogEntry as one line to a log file in the app's local folder, named after
 * the backend with spaces turned into underscores. OnEventWritten parses and formats the line,
 * then starts AppendLog without awaiting it. AppendLog takes a one-slot semaphore, runs
 * PrepareFileAsync (roll over on size, then open or create the file) and appends the line. Errors
 * from these file operations are caught, and that line is dropped.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using System.Diagnostics.Tracing;
using System.Threading;
using Windows.Data.Json;

namespace DravoNia.Logging
{
    /// <summary>
    /// ファイルに書き込むロギングバックエンドです。
    /// </summary>
	public sealed class FileLoggingService : EventListener
	{
        readonly string _name;
        readonly ulong _bytesPerFile;
        /// <summary>
        /// A one-slot semaphore acts as an async lock, so the prepare-and-append steps for one line
        /// never overlap another's; a lock statement cannot contain an await.
        /// </summary>
        readonly SemaphoreSlim _semaphore;
        /// <summary>
        /// Null until the file is opened, after a roll, or when opening failed; PrepareFileAsync
        /// tries again on the next line.
        /// </summary>
        StorageFile _file;

        /// <summary>
        /// ファイルロギングバックエンドの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="name">バックエンドの名称です。</param>
        /// <param name="bytesPerFile">ロギングファイルの最大バイト数です。デフォルトは2MBです。</param>
        public FileLoggingService(string name, ulong bytesPerFile = 2000000uL)
        {
            _semaphore = new SemaphoreSlim(1);
            _name = name;
            _bytesPerFile = bytesPerFile;
        }

        async Task RolligFileAsync()
        {
            if (_file != null)
            {
                var prop = await _file.GetBasicPropertiesAsync();
                // The comparison is strictly greater: with the default limit, a 2000000-byte file
                // keeps growing and a 2000001-byte one rolls.
                if (_bytesPerFile < prop.Size)
                {
                    // Uses the same space-to-underscore rule as the live file, so "My App" pairs
                    // My_App.log with My_App.log.bak; the earlier backup is replaced, so at most
                    // one is kept.
                    var bakFileName = _name.Replace(" ", "_") + ".log.bak";
                    var bakFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(bakFileName, CreationCollisionOption.ReplaceExisting);
                    await _file.MoveAndReplaceAsync(bakFile);
                    _file = null;
                }
            }
        }

        async Task PrepareFileAsync()
        {
            await RolligFileAsync();
            if (_file == null)
            {
                try
                {
                    var fileName = _name.Replace(" ", "_") + ".log";
                    // OpenIfExists keeps appending to a log left by an earlier run; if this
                    // throws, _file stays null and AppendLog skips the line.
                    _file = await ApplicationData.Current.LocalFolder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);
                }
                catch(Exception)
                    // ignore
                {}
            }
        }

        /// <summary>
        /// Started fire-and-forget from OnEventWritten. Errors from preparing the file or appending
        /// are caught here, and the using block returns the semaphore slot when the body ends.
        /// </summary>
        async void AppendLog(string line)
        { 
            using(await ConcurrentRestrictor.WaitAsync(_semaphore))
            {
                try
                {
                    await PrepareFileAsync();
                }
                catch(Exception)
                {}
                if (_file != null)
                {
                    try
                    {
                        await FileIO.AppendLinesAsync(_file, new[] { line });
                    }
                    catch(Exception)
                    {}
                }                
            }            
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            if (eventData.Payload.Count <= 0)
                return;

            var message = eventData.Payload[0].ToString();
            LogEntry entry;
            if (!LogEntry.TryParse(message, out entry))
                return;
            
            var line = string.Format(@"{0:yyyy-MM-dd HH\:mm\:ss\:ffff}({1})[{2}] {3} - {4}",
                entry.Timestamp, entry.ThreadId, eventData.Level, entry.Member, entry.Message);
            AppendLog(line);
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
        }

        /// <summary>
        /// Disposes the listener before the semaphore. A write still in progress that releases its
        /// slot afterwards gets ObjectDisposedException, which ConcurrentRestrictor.Dispose
        /// ignores.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _semaphore.Dispose();
        }

        private sealed class ConcurrentRestrictor : IDisposable
        {
            readonly SemaphoreSlim _semaphore;

            private ConcurrentRestrictor(SemaphoreSlim semaphore)
            {
                _semaphore = semaphore;
            }

            /// <summary>
            /// Awaits one slot, then returns a token whose Dispose releases it; each Dispose call
            /// releases once, so each token must be disposed exactly once.
            /// </summary>
            public static async Task<IDisposable> WaitAsync(SemaphoreSlim semaphore)
            {
                await semaphore.WaitAsync();
                return new ConcurrentRestrictor(semaphore);
            }

            public void Dispose()
            {
                try
                {
                    _semaphore.Release();
                }
                catch (ObjectDisposedException)
                { }
            }
        }
    }

    static class JsonExtensionForLog
    {
        static IJsonValue CreateNullValue()
        {
            return JsonValue.Parse("null");
        }

        /// <summary>
        /// A null string becomes JSON null. Reading it back through SafeGetNamedString yields the
        /// default, because its ValueType is not String, so a null field round-trips as null.
        /// </summary>
        public static IJsonValue SafeCreateStringValue(string value)
        {
            if (value == null)
                return CreateNullValue();

            return JsonValue.CreateStringValue(value);
        }

        static string SafeGetString(this IJsonValue jsonValue, string defaultValue = null)
        {
            if (jsonValue.ValueType != JsonValueType.String)
                return defaultValue;

            return jsonValue.GetString();
        }

        static JsonValue SafeGetNamedValue(this JsonObject jsonObject, string name, JsonValue defaultValue = null)
        {
            if (!jsonObject.ContainsKey(name))
                return defaultValue;

            return jsonObject.GetNamedValue(name, defaultValue);
        }

        public static string SafeGetNamedString(this JsonObject jsonObject, string name, string defaultValue = null)
        {
            var value = jsonObject.SafeGetNamedValue(name);
            if (value == null)
                return defaultValue;

            return value.SafeGetString(defaultValue);
        }

        static double SafeGetNumber(this IJsonValue jsonValue, double defaultValue = 0.0)
        {
            if (jsonValue.ValueType != JsonValueType.Number)
                return defaultValue;

            return jsonValue.GetNumber();
        }

        static double SafeGetNamedNumber(this JsonObject jsonObject, string name, double defaultValue = 0.0)
        {
            var value = jsonObject.SafeGetNamedValue(name);
            if (value == null)
                return defaultValue;

            return value.SafeGetNumber(defaultValue);
        }

        public static int SafeGetNamedInt32(this JsonObject jsonObject, string name, int defaultValue = 0)
        {
            // Casts the double, truncating toward zero: 12.9 becomes 12, and a missing or
            // non-number value gives defaultValue.
            return (int)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }
    }
}
