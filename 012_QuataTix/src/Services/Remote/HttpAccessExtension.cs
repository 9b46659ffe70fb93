/*
 * Wraps Windows.Web.Http calls with logging, error wrapping, device-id tagging, retry and
 * resumable download. The public Hook* methods add the device id to the query string or the
 * request body, send the request, and rethrow cancellation unchanged. Other failures go through
 * DumpRequestError, which masks the auth_token value, and are then rethrown through
 * HttpAccessException.Introduce. RunWithAutoRetryAsync and RunWithAutoRetryExclude500Async call a
 * caller-supplied send function repeatedly, using the status-code and HRESULT tables plus
 * CanRetry. HookClientDownloadAsync streams a body into a file, resuming with a Range header after
 * read timeouts.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
	/// <summary>
	/// Stateless extension methods; the only data shared between calls is what callers pass in,
	/// plus the device id read from ClientConstants.
	/// </summary>
	public static class HttpAccessExtension
	{
		/// <summary>
		/// Sends the request through the Windows.Web.Http client; callers cancel it through AsTask.
		/// </summary>
		public static Windows.Foundation.IAsyncOperationWithProgress<HttpResponseMessage, HttpProgress> SendAsync(this HttpClient client, HttpRequestMessage request)
		{
			// Passes the platform operation straight through, with no device id, logging or
			// exception wrapping, unlike the Hook* methods.
			return client.SendRequestAsync(request);
		}

		/// <summary>
		/// Calls func once, then again after a backoff delay while the failure is retryable and
		/// CanRetry allows it. With the default maxRetries of 3, attempts are made at retries 0, 1,
		/// 2 and 3, so func runs at most four times. The last response is returned even if it is an
		/// error status, and the last exception is rethrown.
		/// </summary>
		public static async Task<HttpResponseMessage> RunWithAutoRetryAsync(
			this INetworkStatusMonitor networkStatusMonitor,
			Func<Task<HttpResponseMessage>> func,
			CancellationToken cancellationToken, int maxRetries = 3)
		{
			// The loop has no exit condition of its own; it ends only through the return or throw
			// statements inside the body.
			for (int retries = 0; ; ++retries)
			{
				try
				{
					// The wrapper is disposed at the end of this using block on every path; Detach
					// is how the response is handed to the caller.
					using (var response = Detachable.Attach(await func()))
					{
						// HTTPエラーの場合あとでネットワーク切断状態を判定
						if (!response.Ref.IsSuccessStatusCode)
						{
							// Runs for every non-2xx status, before deciding whether to retry, so
							// the connectivity check happens even when the error response is
							// returned.
							networkStatusMonitor.EnsureOnline();
						}

						// Returns when retries are used up or the status is not in the retryable
						// set; a 2xx status is never retryable, so success always returns on the
						// first pass.
						if (!(HttpAccessExtension.CanRetry(retries, maxRetries) &&
							  HttpAccessExtension.ShoulRetryStatusCode(response.Ref.StatusCode)))
						{
							// Only reached when no retry will follow, so the response leaves the
							// using block for the caller to own.
							return response.Detach();
						}
					}
				}
				catch (OperationCanceledException) { throw; }
				catch (SignedOutException) { throw; }
				catch (Exception e)
				{
					// ネットワーク切断状態を判定
					networkStatusMonitor.EnsureOnline();

					// A thrown exception is retried only when its HResult is in the
					// ShouldRetryHResult list; any other exception, or an exhausted count,
					// rethrows the original exception with its stack.
					if (!(HttpAccessExtension.CanRetry(retries, maxRetries) &&
						  HttpAccessExtension.ShouldRetryHResult(e.HResult)))
					{
						throw;
					}
				}

				// リトライ時の待ち時間取得
				await ExponentialBackoff.DelayAsync(retries, cancellationToken);

				// Logs the number of the attempt about to start. After the first failure retries
				// is 0, so the log shows "Retry 1".
				Log.InfoFormat(Log.Current(), "Retry {0}", retries + 1);
			}
		}

		/// <summary>
		/// Same loop as RunWithAutoRetryAsync, except that status 500 and
		/// HTTP_E_STATUS_SERVER_ERROR are excluded from retry and returned or thrown at once. For
		/// example, a 503 is still retried while a 500 is returned on its first occurrence.
		/// </summary>
		public static async Task<HttpResponseMessage> RunWithAutoRetryExclude500Async(
			this INetworkStatusMonitor networkStatusMonitor,
			Func<Task<HttpResponseMessage>> func,
			CancellationToken cancellationToken, int maxRetries = 3)
		{
			// Retry counter starts at 0 and is compared against maxRetries by CanRetry after each
			// failed attempt.
			for (int retries = 0; ; ++retries)
			{
				try
				{
					using (var response = Detachable.Attach(await func()))
					{
						// HTTPエラーの場合あとでネットワーク切断状態を判定
						if (!response.Ref.IsSuccessStatusCode)
						{
							// Connectivity is checked for every non-2xx status, including the 500
							// that is not retried.
							networkStatusMonitor.EnsureOnline();
						}

						// Passes 500 as an excluded code, so ShoulRetryStatusCode returns false
						// for it before the switch runs.
						if (!(HttpAccessExtension.CanRetry(retries, maxRetries) &&
							  HttpAccessExtension.ShoulRetryStatusCode(response.Ref.StatusCode, (uint)HttpStatusCode.InternalServerError)))
						{
							return response.Detach();
						}
					}
				}
				catch (OperationCanceledException) { throw; }
				catch (QuataTix.Exceptions.SignedOutException) { throw; }
				catch (Exception e)
				{
					// ネットワーク切断状態を判定
					networkStatusMonitor.EnsureOnline();

					// The excluded HRESULT matches the excluded status code, so a server error
					// surfaced as an exception is treated the same way as one surfaced as a
					// status.
					if (!(HttpAccessExtension.CanRetry(retries, maxRetries) &&
						  HttpAccessExtension.ShouldRetryHResult(e.HResult,
						  HResults.HTTP_E_STATUS_SERVER_ERROR)))
					{
						throw;
					}
				}

				// リトライ時の待ち時間取得
				await ExponentialBackoff.DelayAsync(retries, cancellationToken);

				Log.InfoFormat(Log.Current(), "Retry {0}", retries + 1);
			}
		}

		/// <summary>
		/// Inclusive 2xx range: 200 and 299 count as success, 199 and 300 do not.
		/// </summary>
		private static bool IsSuccessStatusCode(uint statusCode)
		{
			return statusCode >= 200 && statusCode <= 299;
		}

		private static bool IsSuccessStatusCode(HttpStatusCode statusCode)
		{
			return IsSuccessStatusCode((uint)statusCode);
		}

		/// <summary>
		/// Maps a status to a download outcome. Any non-2xx is Failed, 200 and 206 are Ok, 202 is
		/// Processing, and other 2xx codes such as 204 are Unknown.
		/// </summary>
		private static DownloadResponseCode ParseDownloadResponseCode(HttpStatusCode statusCode)
		{
			if (!IsSuccessStatusCode(statusCode))
				return DownloadResponseCode.Failed;

			if (statusCode == HttpStatusCode.Ok || statusCode == HttpStatusCode.PartialContent)
				return DownloadResponseCode.Ok;

			if (statusCode == HttpStatusCode.Accepted)
				return DownloadResponseCode.Processing;

			return DownloadResponseCode.Unknown;
		}

		/// <summary>
		/// Returns silently for 2xx or for any code listed in expectedErrorCodes, e.g. 404 with
		/// expectedErrorCodes containing NotFound. Otherwise it throws.
		/// </summary>
		public static void EnsureSuccessStatusCode(this HttpStatusCode statusCode,
			params HttpStatusCode[] expectedErrorCodes)
		{
			if (IsSuccessStatusCode(statusCode)) return;

			if (expectedErrorCodes.Contains(statusCode)) return;

			// throw exception.
			try
			{
				// A throwaway response with the same status is used to obtain the platform's own
				// exception for that code, which is then wrapped by HttpAccessException.Introduce.
				using (var rm = new HttpResponseMessage(statusCode))
				{
					rm.EnsureSuccessStatusCode();
				}
			}
			catch (Exception ex)
			{
				throw HttpAccessException.Introduce(ex);
			}

			// Reached only if the platform call above did not throw for this status.
			throw new HttpAccessException(statusCode.ToString());
		}

		/// <summary>
		/// Casts the raw number to HttpStatusCode, so unnamed codes still reach the same checks.
		/// </summary>
		public static void EnsureSuccessStatusCode(uint statusCode,
			params HttpStatusCode[] expectedErrorCodes)
		{
			EnsureSuccessStatusCode((HttpStatusCode)statusCode, expectedErrorCodes);
		}

		/// <summary>
		/// Non-2xx codes throw inside EnsureSuccessStatusCode, so this never returns Failed; it
		/// returns Ok, Processing or Unknown.
		/// </summary>
		public static DownloadResponseCode EnsureSuccessDownloadResponseCode(this HttpStatusCode statusCode)
		{
			EnsureSuccessStatusCode(statusCode);

			return ParseDownloadResponseCode(statusCode);
		}

		public static DownloadResponseCode EnsureSuccessDownloadResponseCode(uint statusCode)
		{
			return EnsureSuccessDownloadResponseCode((HttpStatusCode)statusCode);
		}

		/// <summary>
		/// Keeps the platform check but rethrows its exception through
		/// HttpAccessException.Introduce, as the Hook* methods do.
		/// </summary>
		public static void WrapEnsureSuccessStatusCode(this HttpResponseMessage response)
		{
			try
			{
				response.EnsureSuccessStatusCode();
			}
			catch (Exception ex)
			{
				throw HttpAccessException.Introduce(ex);
			}
		}

		/// <summary>
		/// The exclusion list is checked first, so an excluded code is never retried even if it
		/// appears in the switch. Retryable codes are 500, 502, 503, 504 and 509; an empty
		/// excludeCodes excludes nothing.
		/// </summary>
		public static bool ShoulRetryStatusCode(uint statusCode, params uint[] excludeCodes)
		{
			if (excludeCodes.Contains(statusCode)) return false;

			switch (statusCode)
			{
				// These cases fall through to the single return true below.
				case (uint)HttpStatusCode.InternalServerError: // 500
				case (uint)HttpStatusCode.BadGateway: // 502
				case (uint)HttpStatusCode.ServiceUnavailable: // 503
				case (uint)HttpStatusCode.GatewayTimeout: // 504
				case 509:
					return true;
			}
			// Every other code, including all 2xx and 4xx, is not retried.
			return false;
		}

		public static bool ShoulRetryStatusCode(HttpStatusCode statusCode, params uint[] excludeCodes)
		{
			return ShoulRetryStatusCode((uint)statusCode, excludeCodes);
		}

		/// <summary>
		/// As with status codes, exclusions win over the list below; the list covers server and
		/// gateway errors, connection failures and the out-of-memory HRESULT.
		/// </summary>
		public static bool ShouldRetryHResult(int hr,
			params int[] excludeHr)
		{
			if (excludeHr.Contains(hr))
				return false;

			return
				hr == HResults.HTTP_E_STATUS_SERVER_ERROR ||            // HTTP_E_STATUS_SERVER_ERROR
				hr == HResults.HTTP_E_STATUS_BAD_GATEWAY ||             // HTTP_E_STATUS_BAD_GATEWAY
				hr == HResults.HTTP_E_STATUS_SERVICE_UNAVAIL ||         // HTTP_E_STATUS_SERVICE_UNAVAIL
				hr == HResults.HTTP_E_STATUS_GATEWAY_TIMEOUT ||         // HTTP_E_STATUS_GATEWAY_TIMEOUT
				hr == HResults.WININET_E_CANNOT_CONNECT ||              // WININET_E_CANNOT_CONNECT
				hr == HResults.WININET_E_CONNECTION_ABORTED ||          // WININET_E_CONNECTION_ABORTED
				hr == HResults.WININET_E_CONNECTION_RESET ||            // WININET_E_CONNECTION_RESET
				hr == HResults.E_NOT_ENOUGH_MEMORY               // E_NOT_ENOUGH_MEMORY
			;
		}

		/// <summary>
		/// Strict comparison: retries 2 with maxRetries 3 allows another attempt, retries 3 does
		/// not; a maxRetries of 0 or less never retries.
		/// </summary>
		public static bool CanRetry(int retries, int maxRetries)
		{
			return retries < maxRetries;
		}

		/// <summary>
		/// A missing Content-Disposition entry yields false with a null extension, without logging.
		/// </summary>
		public static bool TryGetExtensionFromContentDisposition(
			IReadOnlyDictionary<string, string> responseHeaders, out string extension)
		{
			string contentDispositionString;
			if (!responseHeaders.TryGetValue("Content-Disposition",
				out contentDispositionString))
			{
				extension = null;
				return false;
			}

			return TryGetExtensionFromContentDispositionValue(contentDispositionString,
				out extension);
		}

		/// <summary>
		/// Prefers the filename* value over plain filename. Path.GetExtension keeps the leading
		/// dot, so "attachment_1.jpg" gives ".jpg"; a name with no extension gives an empty string,
		/// yet still returns true.
		/// </summary>
		public static bool TryGetExtensionFromContentDispositionValue(
			string contentDispositionString, out string extension)
		{
			// "attachment; filename=attachment_1.jpg; filename*=utf-8''%E3%...%96.jpg"
			HttpContentDispositionHeaderValue contentDisposition;
			// An unparsable header value is logged as a warning and reported as no extension.
			if (!HttpContentDispositionHeaderValue.TryParse(contentDispositionString,
				out contentDisposition))
			{
				Log.Warn("Content-Disposition missing.");
				extension = null;
				return false;
			}

			if (!string.IsNullOrEmpty(contentDisposition.FileNameStar))
			{
				// 拡張子ぬきとり
				extension = System.IO.Path.GetExtension(contentDisposition.FileNameStar);
				return true;
			}
			else if (!string.IsNullOrEmpty(contentDisposition.FileName))
			{
				// 拡張子ぬきとり
				extension = System.IO.Path.GetExtension(contentDisposition.FileName);
				return true;
			}

			// Reached when the header parses but carries neither file name form.
			Log.Warn("FileName and FileNameStar is empty.");
			extension = null;
			return false;
		}

		#region log

		/// <summary>
		/// Replaces the value of one query parameter with mask and keeps the delimiter that
		/// follows. For example, "/p?a=1&amp;auth_token=abc&amp;b=2" with mask "*" becomes
		/// "/p?a=1&amp;auth_token=*&amp;b=2". parameterName is inserted into the pattern as
		/// written, so it is read as regex syntax.
		/// </summary>
		private static string MaskUriParameter(string uriString,
			string parameterName, string mask)
		{
			// 正規表... ([?&]+parameterName=)[^\#&]+([\#&]{0,1})
			// 置換... $1mask$2
			string matchPattern = string.Format(@"([?&]+{0}=)[^\#&]+([\#&]{{0,1}})",
				 parameterName);
			// $1 restores the "?name=" or "&name=" prefix and $2 restores the following '#' or
			// '&', if any.
			string replacementString = string.Format("$1{0}$2", mask);
			return Regex.Replace(uriString, matchPattern, replacementString);
		}

		private static string MaskAuthToken(Uri uri)
		{
			// Every request and error log in this class passes URIs through here, so the token
			// value is not written to the log.
			return MaskUriParameter(uri.ToString(), "auth_token", "*");
		}

		#endregion

		/// <summary>
		/// HTTPエラーの場合はエラーログを出力する
		/// 例外は投げない。
		/// </summary>
		public static void DumpResponseError(this HttpResponseMessage response,
			string file, int line, string member)
		{
			// Success responses produce no log entry at all.
			if (response.IsSuccessStatusCode) return;

			try
			{
				//error log
				string maskedUri = MaskAuthToken(response.RequestMessage.RequestUri);

				Log.ErrorFormat(Log.Current(file, line, member),
					"Method={0}, Uri={1}, HttpStatusCode={2}({3})",
					response.RequestMessage.Method, maskedUri,
					response.StatusCode, (int)response.StatusCode);
			}
			catch (Exception ex)
			{
				// Logging problems are demoted to a warning so that the method never throws, as
				// its summary states.
				Log.Warn(ex);
			}
		}

		/// <summary>
		/// Used by every Hook* method before rethrowing. The caller's file, line and member come
		/// from the public method's caller-info parameters, so the log points at the original call
		/// site.
		/// </summary>
		private static void DumpRequestError(HttpMethod method, Uri uri, Exception error,
			string file, int line, string member)
		{
			try
			{
				//error log
				string maskedUri = MaskAuthToken(uri);

				// Converts the exception's HResult into the platform's WebErrorStatus enum so that
				// both the named status and its number are logged.
				WebErrorStatus webErrorStatus = WebError.GetStatus(error.HResult);
				// X8 prints the HResult as eight hex digits of its 32-bit value, so -1 appears as
				// 0x FFFFFFFF without the space.
				Log.ErrorFormat(Log.Current(file, line, member),
					"Method={0}, Uri={1}, WebErrorStatus={2}({3}), HRESULT=0x{4,0:X8}, Details={5}",
					method, maskedUri, webErrorStatus, (int)webErrorStatus,
					error.HResult, error.Message);
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
			}
		}

		/// <summary>
		/// Appends device_id to the query, keeping any existing parameters. For example, "?x=1"
		/// becomes "?x=1&amp;device_id=&lt;id&gt;", and an empty query becomes
		/// "device_id=&lt;id&gt;".
		/// </summary>
		private static Uri AppendClientId(Uri uri)
		{
			var query = string.Format("device_id={0}", ClientConstants.ServerRequestDeviceId);

			var builder = new UriBuilder(uri);
			if (!string.IsNullOrEmpty(builder.Query))
			{
				// UriBuilder.Query returns the query with its leading '?', so it is trimmed here
				// to avoid a doubled "??" when the query is reassigned.
				string orgQuery = builder.Query.TrimStart('?');
				builder.Query = string.Format("{0}&{1}", orgQuery, query);
			}
			else
			{
				builder.Query = query;
			}
			return builder.Uri;
		}

		/// <summary>
		/// request completes after headers are received
		/// </summary>
		public static async Task<HttpResponseMessage> HookSendAsync(
			this HttpClient clinet, HttpRequestMessage request,
			CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// Returns once headers arrive, leaving the body to be read by the caller. No device id
			// is added here; HookClientDownloadAsync adds it to the URI beforehand.
			try
			{
				var task = await clinet.SendRequestAsync(request,
						   HttpCompletionOption.ResponseHeadersRead).AsTask(cancellationToken);
				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				// Logs the URI and method taken from the request itself, after masking, before
				// wrapping the exception.
				HttpAccessExtension.DumpRequestError(request.Method, request.RequestUri, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		/// <summary>
		/// タイムアウト用にAsyncTimeoutExtensionを使うようにしている。
		/// 無限に戻ってこない状態を防ぐ
		/// </summary>
		private static async Task<IBuffer> ReadResponseAsync(
			IInputStream inputStream, IBuffer buffer,
			CancellationToken cancellationToken, ITimeoutContext timeoutContext)
		{
			// The Partial option lets a read complete as soon as some bytes are available, up to
			// the buffer's capacity. A zero-length result is what the download loop treats as end
			// of stream.
			try
			{
				var ar = inputStream.ReadAsync(buffer, buffer.Capacity,
					InputStreamOptions.Partial);

				// The timeout is applied per read through the shared context passed in by the
				// caller.
				var task = await ar.SetTimeout(timeoutContext)
					.AsTask(cancellationToken);

				return task;
			}
			catch (System.TimeoutException) { throw; }
			catch (OperationCanceledException) { throw; }
			catch (Exception e)
			{
				// Timeout and cancellation are rethrown as they are so that the download loop can
				// match on them; anything else is wrapped.
				throw HttpAccessException.Introduce(e);
			}
		}

		/// <summary>
		/// Downloads into storageFile in 64 KB reads and reports progress against one request id.
		/// After a read timeout it sends a new request with "Range: bytes=N-", where N is the
		/// number of bytes already written, and keeps writing to the same open stream, so the new
		/// bytes land right after the earlier ones. A 202 or any non-2xx response is returned
		/// without reading the body.
		/// </summary>
		public static async Task<HttpResponseMessage> HookClientDownloadAsync(
			this HttpClient clinet, Uri apiUri, IStorageFile storageFile, bool canPartialDownload,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress,
			bool excludeDeviceId = false,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			var requestId = Guid.NewGuid();
			progress.Report(AmountOfDataTransferred.Start(requestId));

			// excludeDeviceId sends apiUri unchanged; otherwise device_id is appended once, and
			// the same URI is used for every resumed request.
			Uri uri = excludeDeviceId ? apiUri : AppendClientId(apiUri);

			// With the check "retries > maxDownloadRetries", three consecutive timeouts without
			// progress are resumed and the fourth is rethrown.
			int maxDownloadRetries = 2;

			using (var outputStream = await
				storageFile.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
			{
				int retries = 0;
				// rangeBegin is both the resume offset and the running byte count reported to
				// progress.
				ulong rangeBegin = 0;
				// Stays 0 unless a 200 response supplies a positive Content-Length; a 206 response
				// leaves the earlier value unchanged.
				ulong contentSize = 0;
				uint unitsToRead = 1024 * 64; // 64 KB
				// One buffer is reused for every read; each result is written out before the next
				// read starts.
				var buffer = new Windows.Storage.Streams.Buffer(unitsToRead);

				while (true)
				{
					try
					{
						var request = new HttpRequestMessage(
							Windows.Web.Http.HttpMethod.Get, uri);

						// The first request carries no Range header; only a request after bytes
						// have been received asks for the remainder.
						if (rangeBegin > 0)
						{
							request.Headers.Append("Range",
								string.Format(CultureInfo.InvariantCulture,
								"bytes={0}-", rangeBegin));
						}

						using (var response = Detachable.Attach(await
							HookSendAsync(clinet, request,
							cancellationToken, file, line, member)))
						{
							try
							{
								switch (response.Ref.StatusCode)
								{
									case HttpStatusCode.Ok:
										// A full 200 body after some bytes are already written
										// would be appended after them, so a server that ignores
										// the Range header fails the download instead.
										if (rangeBegin > 0)
											throw new HttpAccessException(
												"Failed to get partial content.");
										if (response.Ref.Content.Headers.ContentLength.HasValue)
										{
											contentSize = response.Ref.Content.Headers.ContentLength.Value;
											if (contentSize > 0)
											{
												Log.DebugFormat(Log.Current(), "Content-Length : {0}",
													contentSize);
											}
											else
											{
												// Without a usable length, completion can only be
												// detected by a zero-length read, and resuming is
												// switched off so that a timeout is rethrown.
												canPartialDownload = false;
												Log.WarnFormat(Log.Current(), "Content-Length : {0}",
													contentSize);
											}
										}
										else
										{
											canPartialDownload = false;
											Log.Debug("Not contains Content-Length");
										}
										break;
									case HttpStatusCode.PartialContent:
										if (response.Ref.Content.Headers.ContentRange != null)
										{
											Log.DebugFormat(Log.Current(),
												"Content-Range: {0} {1}-{2}/{3}",
												response.Ref.Content.Headers.ContentRange.Unit,
												response.Ref.Content.Headers.ContentRange.FirstBytePosition,
												response.Ref.Content.Headers.ContentRange.LastBytePosition,
												response.Ref.Content.Headers.ContentRange.Length);
										}
										break;
									case HttpStatusCode.Accepted:
										// Accepted is handed back unread; the caller decides what
										// to do with a response that is still being processed.
										return response.Detach();
									default:
										// Other 2xx codes, such as 204, are not handled and raise
										// NotSupportedException; non-2xx responses are returned
										// for the caller to inspect.
										if (response.Ref.IsSuccessStatusCode)
											throw new NotSupportedException();
										return response.Detach();
								} // end of switch
							}
							catch (Exception ex)
							{
								// Logs failures raised by the status handling, including the
								// partial-content failure, and rethrows them unchanged.
								HttpAccessExtension.DumpRequestError(request.Method, request.RequestUri, ex,
									file, line, member);
								throw;
							}

							try
							{
								using (var inputStream = await
									response.Ref.Content.ReadAsInputStreamAsync().AsTask(cancellationToken))
								{
									// A single timeout context covers every read from this
									// response's stream.
									using (var timeoutContext = new TimeoutContext(30 * 1000))
									{
										while (!cancellationToken.IsCancellationRequested)
										{
											var res = await
												ReadResponseAsync(inputStream, buffer, cancellationToken, timeoutContext);

											if (res.Length == 0)
											{
												break;
											}

											// ダウンロード成功した場合は0回目のリトライ状態でリセットする。
											retries = 0;

											rangeBegin += res.Length;

											progress.Report(
												new AmountOfDataTransferred(requestId,
												contentSize, rangeBegin));

											// Checked after the progress report and before the
											// write, so a cancelled download does not write the
											// chunk it just read.
											cancellationToken.ThrowIfCancellationRequested();

											// write
											await outputStream.WriteAsync(res)
												.AsTask(cancellationToken);

											// With a known length, the loop stops as soon as the
											// byte count reaches it, without waiting for a
											// zero-length read.
											if (contentSize > 0 && rangeBegin == contentSize)
											{
												break;
											}
										}

										// A loop that ended because of cancellation throws here
										// instead of returning a partly written file as a success.
										cancellationToken.ThrowIfCancellationRequested();

										await outputStream.FlushAsync().AsTask(cancellationToken);

										return response.Detach();
									} // end of using IDisposable
								} // end of using IDisposable
							}
							catch (OperationCanceledException)
							{
								throw;
							}
							catch (Exception ex)
							{
								// Timeouts pass through this catch as well, so each one is logged
								// before the outer handler decides whether to resume.
								HttpAccessExtension.DumpRequestError(request.Method, request.RequestUri, ex,
									file, line, member);

								throw;
							}
						} // end of using IDisposable
					}
					catch (TimeoutException)
					{
						// The download resumes only when partial download is allowed and the count
						// is still within the limit; otherwise the timeout propagates.
						if (!canPartialDownload || retries > maxDownloadRetries)
						{
							throw;
						}

						// continue the loop
					}

					// A timeout falls through to here and the while loop sends a new ranged
					// request. Every other exit is a return or a throw.
					++retries;
					Log.InfoFormat(Log.Current(), "Retry {0}", retries);
				}
			} // end of using IDisposable
		}

		/// <summary>
		/// URLにてデータ削除を行う
		/// </summary>
		public static async Task<HttpResponseMessage> HookDeleteAsync(
			this HttpClient clinet,
			Uri uri,
			CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// The device id is added to the query, and the URI with that parameter is the one
			// logged on failure.
			var result = AppendClientId(uri);

			try
			{
				var res = await
						clinet.DeleteAsync(result).AsTask(cancellationToken);

				return res;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(HttpMethod.Delete, result, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		public static async Task<HttpResponseMessage> HookGetAsync(
			this HttpClient clinet,
			Uri uri,
			CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// GetAsync without a completion option waits for the whole body before the task
			// completes.
			var result = AppendClientId(uri);

			try
			{
				var res = await
					clinet.GetAsync(result).AsTask(cancellationToken);

				return res;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(HttpMethod.Get, result, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		/// <summary>
		/// Same as the overload without progress, but it forwards receive progress under a new
		/// request id.
		/// </summary>
		public static async Task<HttpResponseMessage> HookGetAsync(
			this HttpClient clinet,
			Uri uri, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			var requestId = Guid.NewGuid();

			var result = AppendClientId(uri);

			try
			{
				var task = await
						clinet.GetAsync(result).AsTask(cancellationToken, new Progress<HttpProgress>((p) =>
						{
							// A missing total is reported as 0. The variable names say send, but
							// they hold receive counts.
							ulong totalToSend = (ulong)(p.TotalBytesToReceive.HasValue ?
									  (long)p.TotalBytesToReceive.Value : 0);

							ulong bytesSent = p.BytesReceived;

							progress.Report(new AmountOfDataTransferred(
								requestId, totalToSend, bytesSent));
						}));

				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(HttpMethod.Get, result, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		public static Task<HttpResponseMessage> HookPostAsync(
			this HttpClient clinet, Uri uri,
			HttpMultipartFormDataContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// Adds device_id as a form part of the caller's content object, so reusing that
			// content for another call adds the part again.
			content.Add(new HttpStringContent(ClientConstants.ServerRequestDeviceId, UnicodeEncoding.Utf8), "device_id");
			return _HookPostAsync(clinet, uri, content, cancellationToken, file, line, member);
		}

		public static Task<HttpResponseMessage> HookPostAsync(
			this HttpClient clinet, Uri uri,
			MutableHttpJsonContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// The device id goes into the JSON body under the "device_id" key; POST requests never
			// call AppendClientId.
			content.Add("device_id", Windows.Data.Json.JsonValue.CreateStringValue(ClientConstants.ServerRequestDeviceId));
			return _HookPostAsync(clinet, uri, content, cancellationToken, file, line, member);
		}

		public static Task<HttpResponseMessage> HookPostAsync(
			this HttpClient clinet, Uri uri,
			ImmutableHttpJsonContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// Immutable JSON content is sent as is, with no device id in either the body or the
			// URI.
			return _HookPostAsync(clinet, uri, content, cancellationToken, file, line, member);
		}

		/// <summary>
		/// Shared POST path for all content kinds; failures are logged with the URI that was
		/// actually posted.
		/// </summary>
		private static async Task<HttpResponseMessage> _HookPostAsync(
			this HttpClient clinet, Uri uri,
			IHttpContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			try
			{
				var task = await
					clinet.PostAsync(uri, content)
						.AsTask(cancellationToken);

				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(HttpMethod.Post, uri, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		public static Task<HttpResponseMessage> HookPostAsync(
			this HttpClient clinet, Uri uri,
			HttpMultipartFormDataContent content, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// Same as the overload without progress, but it routes to the progress-reporting POST
			// path.
			content.Add(new HttpStringContent(ClientConstants.ServerRequestDeviceId, UnicodeEncoding.Utf8), "device_id");
			return _HookPostAsync(clinet, uri, content,
				cancellationToken, progress, file, line, member);
		}

		/// <summary>
		/// Each call gets its own request id, so progress from separate uploads can be told apart.
		/// </summary>
		private static async Task<HttpResponseMessage> _HookPostAsync(
			this HttpClient clinet, Uri uri,
			IHttpContent content, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			var requestId = Guid.NewGuid();

			try
			{
				var task = await
							clinet.PostAsync(uri, content).AsTask(cancellationToken, new Progress<HttpProgress>((p) =>
							{
								// A missing TotalBytesToSend is reported as 0, so consumers cannot
								// tell an unknown total from an empty body.
								ulong totalToSend = (ulong)(p.TotalBytesToSend.HasValue ?
										  (long)p.TotalBytesToSend.Value : 0);

								ulong bytesSent = p.BytesSent;

								progress.Report(new AmountOfDataTransferred(
									requestId, totalToSend, bytesSent));
							}));

				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(HttpMethod.Post, uri, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		public static async Task<HttpResponseMessage> HookHeadAsync(
			this HttpClient clinet, Uri uri,
			CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// HEAD requests get the device id in the query string and complete as soon as headers
			// are read.
			var result = AppendClientId(uri);

			var request = new HttpRequestMessage(Windows.Web.Http.HttpMethod.Head, result);

			try
			{
				var task = await
						clinet.SendRequestAsync(request, HttpCompletionOption.ResponseHeadersRead)
						.AsTask(cancellationToken);

				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(request.Method, request.RequestUri, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		/// <summary>
		/// Builds the PATCH request itself, since the client has no PATCH shortcut. The URI is used
		/// as given; callers add the device id to the body where needed.
		/// </summary>
		private static async Task<HttpResponseMessage> _HookPatchAsync(
			this HttpClient clinet, Uri uri,
			IHttpContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			var request = new HttpRequestMessage(Windows.Web.Http.HttpMethod.Patch, uri);
			request.Content = content;

			try
			{
				var task = await
						clinet.SendRequestAsync(request)
						.AsTask(cancellationToken);

				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(request.Method, request.RequestUri, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		public static Task<HttpResponseMessage> HookPatchAsync(
			this HttpClient clinet, Uri uri,
			HttpMultipartFormDataContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// The multipart overload adds the device_id form part before delegating.
			content.Add(new HttpStringContent(ClientConstants.ServerRequestDeviceId, UnicodeEncoding.Utf8), "device_id");
			return _HookPatchAsync(clinet, uri, content, cancellationToken, file, line, member);
		}

		public static Task<HttpResponseMessage> HookPatchAsync(
			this HttpClient clinet, Uri uri,
			ImmutableHttpJsonContent content, CancellationToken cancellationToken,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			// Like the immutable POST, this sends the content with no device id added.
			return _HookPatchAsync(clinet, uri, content, cancellationToken, file, line, member);
		}

		/// <summary>
		/// Same as the other PATCH path, but it reports upload progress under a new request id.
		/// </summary>
		private static async Task<HttpResponseMessage> _HookPatchAsync(
			this HttpClient clinet, Uri uri,
			IHttpContent content, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			var requestId = Guid.NewGuid();

			var request = new HttpRequestMessage(Windows.Web.Http.HttpMethod.Patch, uri);
			request.Content = content;

			try
			{
				var task = await
						clinet.SendRequestAsync(request)
							.AsTask(cancellationToken, new Progress<HttpProgress>((p) =>
							{
								// Missing totals are reported as 0, as in the POST progress
								// callback.
								ulong totalToSend = (ulong)(p.TotalBytesToSend.HasValue ?
										  (long)p.TotalBytesToSend.Value : 0);

								ulong bytesSent = p.BytesSent;

								progress.Report(new AmountOfDataTransferred(
									requestId, totalToSend, bytesSent));
							}));

				return task;
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception ex)
			{
				HttpAccessExtension.DumpRequestError(request.Method, request.RequestUri, ex,
					file, line, member);

				throw HttpAccessException.Introduce(ex);
			}
		}

		/// <summary>
		/// Only the mutable JSON form has a progress-reporting PATCH overload; it adds device_id to
		/// the body before sending.
		/// </summary>
		public static Task<HttpResponseMessage> HookPatchAsync(
			this HttpClient clinet, Uri uri,
			MutableHttpJsonContent content, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress,
			[CallerFilePath]string file = "", [CallerLineNumber]int line = 0,
			[CallerMemberName]string member = "")
		{
			content.Add("device_id", Windows.Data.Json.JsonValue.CreateStringValue(ClientConstants.ServerRequestDeviceId));
			return _HookPatchAsync(clinet, uri, content, cancellationToken, progress, file, line, member);
		}
	}
}
