using System;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// HTTP エンティティ本体および内容ヘッダーを表します。
    /// </summary>
    public sealed class MutableHttpJsonContent : IHttpContent
    {
        /// <summary>
        /// Json内容のデータを扱います。
        /// </summary>
        JsonObject _jsonObject;

        /// <summary>
        /// Jsonオブジェクトそのものの文字列表現。
        /// </summary>
        string _jsonString;


        public HttpContentHeaderCollection Headers { get; }

        /// <summary>
        /// <see cref="MutableHttpJsonContent"/>のインスタンスを初期化します。
        /// </summary>
        /// <param name="jsonObject">関連付けられるJSONオブジェクト。</param>
        public MutableHttpJsonContent(JsonObject jsonObject)
        {
            if (jsonObject == null)
            {
                throw new ArgumentException("jsonObject cannot be null.");
            }

            _jsonObject = jsonObject;
            // The serialized form is cached here, and every read or write method returns this
            // string. Anything that changes the JSON object must refresh it, as Add does.
            _jsonString = _jsonObject.Stringify();

            var headers = new HttpContentHeaderCollection();
            // The declared UTF-8 charset matches DataWriter's default encoding, which every method
            // here uses to produce bytes.
            headers.ContentType = new HttpMediaTypeHeaderValue("application/json") { CharSet = "UTF-8" };
            Headers = headers;

        }

        /// <summary>
        /// 指定したキーに指定した値を持つ名前と値のペアを Json オブジェクトに追加します。
        /// </summary>
        /// <param name="key">追為するペアのキー。</param>
        /// <param name="jsonValue">追為するペアの値。</param>
        public void Add(string key, IJsonValue jsonValue)
        {
            if (_jsonObject == null)
            {
                return;
            }

            _jsonObject.Add(key, jsonValue);
            // Re-serialize so that later reads, lengths and writes include the pair just added.
            _jsonString = _jsonObject.Stringify();
        }


        /// <summary>
        /// コンテンツを非同期にバッファーします。
        /// </summary>
        /// <returns>戻り値は、バッファーされたコンテンツのバイト数です。</returns>
        public Windows.Foundation.IAsyncOperationWithProgress<ulong, ulong> BufferAllAsync()
        {
            // The body already exists in memory as a string, so buffering only computes its byte
            // length.
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run<ulong, ulong>((cancellationToken, progress) => Task.Run(() =>
            {
                var length = GetLength();
                progress.Report(length);
                return length;
            }, cancellationToken));
        }

        /// <summary>
        /// コンテンツの読み取り元であるバッファーを非同期に取得します。
        /// </summary>
        /// <returns>戻り値は、非同期の操作を表す IAsyncOperationWithProgress&lt;TResult,TProgress&gt; です。Result プロパティから返される TResult パラメーターには、IBuffer オブジェクトが含まれます。Progress プロパティから返される TProgress パラメーターは、UInt64 オブジェクトです。</returns>
        /// <remarks>読み取り操作を進める過程では、HTTP サーバーが指定したコンテンツ長を HTTP 応答で返す必要があります。どちらかのメソッドを使用する際、要求コンストラクターを呼び出してコンテンツ ストリームを取得する HTTP サーバーは、HTTP 応答でチャンクされた転送エンコーディングを使用します。</remarks>
        public Windows.Foundation.IAsyncOperationWithProgress<Windows.Storage.Streams.IBuffer, ulong> ReadAsBufferAsync()
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run<Windows.Storage.Streams.IBuffer, ulong>((cancellationToken, progress) => Task.Run(() =>
            {
                // A DataWriter with no stream collects bytes in memory, and DetachBuffer returns
                // them without needing StoreAsync.
                var writer = new DataWriter();
                writer.WriteString(_jsonString);
                var buffer = writer.DetachBuffer();
                progress.Report(buffer.Length);
                return buffer;
            }, cancellationToken));
        }


        /// <summary>
        /// コンテンツを非同期に取得します。
        /// </summary>
        /// <returns>戻り値は、非同期の操作を表す IAsyncOperationWithProgress&lt;TResult,TProgress&gt; です。Result プロパティから返される TResult パラメーターには、InputStream オブジェクトが含まれます。Progress プロパティから返される TProgress パラメーターは、UInt64 オブジェクトです。</returns>
        /// <remarks>読み取り操作を進める過程では、HTTP サーバーが指定したコンテンツ長を HTTP 応答で返す必要があります。どちらかのメソッドを使用する際、要求コンストラクターを呼び出してコンテンツ ストリームを取得する HTTP サーバーは、HTTP 応答でチャンクされた転送エンコーディングを使用します。</remarks>
        public Windows.Foundation.IAsyncOperationWithProgress<IInputStream, ulong> ReadAsInputStreamAsync()
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run<IInputStream, ulong>(async (cancellationToken, progress) =>
            {
                var stream = new InMemoryRandomAccessStream();
                var writer = new DataWriter(stream);
                writer.WriteString(_jsonString);
                // StoreAsync must finish before the stream holds the bytes and its Size is
                // meaningful.
                await writer.StoreAsync().AsTask(cancellationToken);
                // Detach so the memory stream no longer depends on the writer's lifetime.
                writer.DetachStream();
                progress.Report(stream.Size);
                // After writing, the position is at the end, so reading starts from offset 0 to
                // return the whole body.
                return stream.GetInputStreamAt(0);
            });
        }

        /// <summary>
        /// 指定されたコンテンツ情報から受け取ったHTTPコンテンツを、非同期に文字列としてバッファーします。
        /// </summary>
        /// <returns>戻り値は、非同期の操作を表す IAsyncOperationWithProgress&lt;TResult,TProgress&gt; です。Result プロパティから返される TResult パラメーターには、Json オブジェクトを String 表現したものが格納されます。Progress プロパティから返される TProgress パラメーターは、UInt64 オブジェクトです。</returns>
        public Windows.Foundation.IAsyncOperationWithProgress<string, ulong> ReadAsStringAsync()
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run<string, ulong>((cancellationToken, progress) => Task.Run(() =>
            {
                // This reports the string's character count, which differs from the byte count
                // when the JSON has non-ASCII text.
                progress.Report((ulong)_jsonString.Length);
                return _jsonString;
            }, cancellationToken));
        }

        /// <summary>
        /// コンテンツを長さ計算できるかどうかを示す値を返します。
        /// </summary>
        /// <param name="length">関連付けるディレクトリの長さが含まれる UInt64 オブジェクト。</param>
        /// <returns>常に true を返します。</returns>
        /// <remarks>メソッドからは不規則な結果が返される可能性があるため、返されるコンテンツ長は Content-Length ヘッダーの値と一致しない場合があります。いくつかのコンテンツは、渡されるコンテンツ長の値を検出できます。</remarks>
        public bool TryComputeLength(out ulong length)
        {
            // The length is always computable because the body is fixed in memory. It counts UTF-8
            // bytes, so Content-Length matches the bytes written.
            length = GetLength();
            return true;
        }

        /// <summary>
        /// 指定された出力ストリームに HTTP コンテンツを書き込みます。
        /// </summary>
        /// <param name="outputStream">書き込み先である指定された出力ストリーム。</param>
        /// <returns>戻り値は、非同期の操作を表す IAsyncOperationWithProgress&lt;TResult,TProgress&gt; です。Result プロパティから返される TResult パラメーターには、HTTP ペイロードに書き込む最後のストリーム バッファー内のバイト数を UInt64 型として渡します。毎回増やされる TProgress パラメーターは、UInt64 オブジェクトです。</returns>
        public Windows.Foundation.IAsyncOperationWithProgress<ulong, ulong> WriteToStreamAsync(IOutputStream outputStream)
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run<ulong, ulong>(async (cancellationToken, progress) =>
            {
                var writer = new DataWriter(outputStream);
                writer.WriteString(_jsonString);
                var result = await writer.StoreAsync().AsTask(cancellationToken);
                // Detach so that the writer's lifetime never closes the caller's output stream.
                writer.DetachStream();
                progress.Report(result);
                return result;
            });
        }

        /// <summary>
        /// アプリケーションによって使用される、管理対象および非管理対象のアンマネージ リソースを解放します。
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// JSONオブジェクトの全長を取得します。
        /// </summary>
        /// <returns>長さ</returns>
        private ulong GetLength()
        {
            var writer = new DataWriter();
            writer.WriteString(_jsonString);
            // This counts bytes, not characters. For example, {"a":"é"} has 9 characters but 10
            // UTF-8 bytes.
            return writer.DetachBuffer().Length;
        }
    }
}
