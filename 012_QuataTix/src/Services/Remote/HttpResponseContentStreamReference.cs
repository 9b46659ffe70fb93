/*
 * Wraps one HTTP response so that callers can read its headers, content type and attachment file
 * name, and can copy its body into an output stream. Dispose then releases the wrapped response.
 */
namespace QuataTix.Services.Remote
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using DravoNia.Foundation;
	using Windows.Storage.Streams;
	using Windows.Web.Http;
	using Windows.Web.Http.Headers;

	public sealed class HttpResponseContentStreamReference : IHttpResponseContentStreamReference
	{
		private readonly HttpResponseMessage _response;

		public HttpResponseContentStreamReference(HttpResponseMessage response)
		{
			_response = response;
		}

		public HttpResponseHeaderCollection ResponseHeaders => _response.Headers;

		public HttpContentHeaderCollection ContentHeaders => _response.Content.Headers;

		/// <summary>
		/// When the response has no Content-Type header, this returns an empty string instead of
		/// null.
		/// </summary>
		public string ContentType =>
			_response.Content.Headers.ContentType == null
				? string.Empty
				: _response.Content.Headers.ContentType.ToString();

		public string ContentName =>
			_response.Content.Headers.ContentDisposition == null
				? string.Empty
				: _response.Content.Headers.ContentDisposition.FileName;

		/// <summary>
		/// The token is attached when the WinRT operation is converted to a Task, so cancelling it
		/// cancels the copy itself.
		/// </summary>
		public Task WriteContentStreamAsync(IOutputStream outputStream, CancellationToken cancellationToken) =>
			_response.Content.WriteToStreamAsync(outputStream).AsTask(cancellationToken);

		/// <summary>
		/// Disposing the wrapper disposes the wrapped response, so copy the content before calling
		/// this.
		/// </summary>
		public void Dispose()
		{
			_response.Dispose();
		}
	}
}
