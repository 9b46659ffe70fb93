/*
 * Wraps finished JSON text as a Windows.Web.Http request body: the constructor builds one
 * HttpStringContent with UTF-8 and the application/json media type, and every IHttpContent member,
 * Dispose included, forwards to it.
 */
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// JSON の HTTP エンティティ本体です。<see cref="MutableHttpJsonContent"/> と違い、作成後に内容は変わりません。
    /// </summary>
    public sealed class ImmutableHttpJsonContent : IHttpContent
    {
        /// <summary>
        /// Assigned only in the constructor, so the body bytes and the Content-Type header stay as
        /// built for the object's whole lifetime.
        /// </summary>
        readonly HttpStringContent _content;

        /// <summary>
        /// Stringify runs once here, so changes made to jsonObject after construction never reach
        /// the body.
        /// </summary>
        public ImmutableHttpJsonContent(JsonObject jsonObject)
            : this(jsonObject.Stringify())
        {
        }

        // JSON text that the caller has already built goes out unchanged.
        public ImmutableHttpJsonContent(string json)
        {
            _content = new HttpStringContent(json, UnicodeEncoding.Utf8, "application/json");
        }

        public HttpContentHeaderCollection Headers => _content.Headers;

        public IAsyncOperationWithProgress<ulong, ulong> BufferAllAsync() => _content.BufferAllAsync();

        public IAsyncOperationWithProgress<IBuffer, ulong> ReadAsBufferAsync() => _content.ReadAsBufferAsync();

        public IAsyncOperationWithProgress<IInputStream, ulong> ReadAsInputStreamAsync() => _content.ReadAsInputStreamAsync();

        public IAsyncOperationWithProgress<string, ulong> ReadAsStringAsync() => _content.ReadAsStringAsync();

        public bool TryComputeLength(out ulong length) => _content.TryComputeLength(out length);

        public IAsyncOperationWithProgress<ulong, ulong> WriteToStreamAsync(IOutputStream outputStream) => _content.WriteToStreamAsync(outputStream);

        public void Dispose() => _content.Dispose();
    }
}
