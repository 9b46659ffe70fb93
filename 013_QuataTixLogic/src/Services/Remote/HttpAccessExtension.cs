/*
 * Wraps Windows.Web.Http calls with logging, error wrapping, retrying and status checks. The Hook
 * extension methods send one request each. Cancellation passes through them unchanged; other
 * failures are logged with the HTTP method, the URI with auth_token masked and the HRESULT, then
 * rethrown through HttpAccessException.Introduce. RunWithAutoRetryAsync and its Exclude500 variant
 * take a delegate that makes such a call and repeat it with exponential backoff while the status
 * code or the exception HRESULT is retryable. HookClientDownloadAsync streams a GET body into a
 * storage file and, after read timeouts, resumes with a Range request that starts from the bytes
 * already written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;

namespace QuataTix.Logic.Services.Remote
{
    public static class HttpAccessExtension
    {
        /// <summary>
        /// Calls func up to maxRetries + 1 times. A non-success response or a thrown exception
        /// first calls networkStatusMonitor.EnsureOnline; the loop then returns or rethrows unless
        /// CanRetry allows another round and the status or HRESULT is retryable. Example with
        /// maxRetries 3: three 503 responses each lead to a delay and a "Retry n" log for n = 1 to
        /// 3, and the fourth attempt's response is returned whatever its status.
        /// </summary>
        public static async Task<HttpResponseMessage> RunWithAutoRetryAsync(INetworkStatusMonitor networkStatusMonitor, Func<Task<HttpResponseMessage>> func, CancellationToken cancellationToken, int maxRetries = 3)
        {
            for (int retries = 0; ; retries++)
            {
                try
                {
                    // A response that leads to a retry leaves this using block without Detach;
                    // only the response handed back to the caller goes through Detach.
                    using (var response = Detachable.Attach(await func()))
                    {
                        // EnsureOnline runs before the retry decision, so it is called for every
                        // failed status, including on the last attempt.
                        if (!response.Ref.IsSuccessStatusCode) networkStatusMonitor.EnsureOnline();
                        // A 2xx status is never in the retry list, so success returns on the first
                        // pass. The counter check comes first, so once retries reaches maxRetries
                        // any status is returned.
                        if (!CanRetry(retries, maxRetries) || !ShoulRetryStatusCode(response.Ref.StatusCode))
                        {
                            return response.Detach();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and sign-out bypass EnsureOnline and the retry decision and
                    // propagate immediately.
                    throw;
                }
                catch (SignedOutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    networkStatusMonitor.EnsureOnline();
                    // The bare throw keeps the original exception and stack trace. The HRESULT
                    // decides whether a server or connection failure gets another try.
                    if (!CanRetry(retries, maxRetries) || !ShouldRetryHResult(ex.HResult))
                    {
                        throw;
                    }
                }
                // The delay is based on the zero-based count of the attempt that just failed and
                // observes cancellationToken. The log shows the number of the attempt about to
                // start.
                await ExponentialBackoff.DelayAsync(retries, cancellationToken);
                Log.InfoFormat(Log.Current(), "Retry {0}", retries + 1);
            }
        }

        /// <summary>
        /// Same loop as RunWithAutoRetryAsync, except that status 500 and
        /// HResults.HTTP_E_STATUS_SERVER_ERROR are excluded from retrying. An internal server error
        /// is therefore returned or thrown after the first attempt, while 502, 503, 504, 509 and
        /// the other listed HRESULTs are still retried.
        /// </summary>
        public static async Task<HttpResponseMessage> RunWithAutoRetryExclude500Async(INetworkStatusMonitor networkStatusMonitor, Func<Task<HttpResponseMessage>> func, CancellationToken cancellationToken, int maxRetries = 3)
        {
            for (int retries = 0; ; retries++)
            {
                try
                {
                    using (var response = Detachable.Attach(await func()))
                    {
                        if (!response.Ref.IsSuccessStatusCode) networkStatusMonitor.EnsureOnline();
                        if (!CanRetry(retries, maxRetries) || !ShoulRetryStatusCode(response.Ref.StatusCode, 500))
                        {
                            return response.Detach();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (SignedOutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    networkStatusMonitor.EnsureOnline();
                    if (!CanRetry(retries, maxRetries) || !ShouldRetryHResult(ex.HResult, HResults.HTTP_E_STATUS_SERVER_ERROR))
                    {
                        throw;
                    }
                }
                await ExponentialBackoff.DelayAsync(retries, cancellationToken);
                Log.InfoFormat(Log.Current(), "Retry {0}", retries + 1);
            }
        }

        /// <summary>
        /// The range is inclusive 2xx: 204 is a success and 300 is not.
        /// </summary>
        private static bool IsSuccessStatusCode(uint statusCode)
        {
            return 200 <= statusCode && statusCode <= 299;
        }

        private static bool IsSuccessStatusCode(HttpStatusCode statusCode)
        {
            return IsSuccessStatusCode((uint)statusCode);
        }

        /// <summary>
        /// Any non-2xx status gives Failed, 200 and 206 give Ok, and 202 gives Processing. Any
        /// other 2xx status, such as 204, gives Unknown.
        /// </summary>
        private static DownloadResponseCode ParseDownloadResponseCode(HttpStatusCode statusCode)
        {
            if (!IsSuccessStatusCode(statusCode)) return DownloadResponseCode.Failed;

            if (statusCode == HttpStatusCode.Ok || statusCode == HttpStatusCode.PartialContent)
            {
                return DownloadResponseCode.Ok;
            }
            if (statusCode == HttpStatusCode.Accepted)
            {
                return DownloadResponseCode.Processing;
            }
            return DownloadResponseCode.Unknown;
        }

        /// <summary>
        /// Returns silently for a 2xx status, or for any status listed in expectedErrorCodes; for
        /// example, 404 passes when NotFound is listed. Any other status throws.
        /// </summary>
        public static void EnsureSuccessStatusCode(HttpStatusCode statusCode, params HttpStatusCode[] expectedErrorCodes)
        {
            if (!IsSuccessStatusCode(statusCode))
            {
                if (expectedErrorCodes.Contains(statusCode))
                {
                    return;
                }
                try
                {
                    // A throwaway response that carries only the status lets the library's
                    // EnsureSuccessStatusCode raise its exception for a non-success code, which is
                    // then passed through HttpAccessException.Introduce.
                    using (var response = new HttpResponseMessage(statusCode))
                    {
                        response.EnsureSuccessStatusCode();
                    }
                }
                catch (Exception ex)
                {
                    throw HttpAccessException.Introduce(ex);
                }
                // Reached only if the library call returns without throwing; the status name
                // becomes the message.
                throw new HttpAccessException(statusCode.ToString());
            }
        }

        /// <summary>
        /// Casts the raw number to HttpStatusCode. A number with no named member still compares by
        /// value, and its ToString gives the digits.
        /// </summary>
        public static void EnsureSuccessStatusCode(uint statusCode, params HttpStatusCode[] expectedErrorCodes)
        {
            EnsureSuccessStatusCode((HttpStatusCode)statusCode, expectedErrorCodes);
        }

        /// <summary>
        /// Non-2xx statuses throw first, so the Failed result of ParseDownloadResponseCode is never
        /// returned from here. Callers see Ok, Processing or Unknown.
        /// </summary>
        public static DownloadResponseCode EnsureSuccessDownloadResponseCode(HttpStatusCode statusCode)
        {
            EnsureSuccessStatusCode(statusCode);
            return ParseDownloadResponseCode(statusCode);
        }

        public static DownloadResponseCode EnsureSuccessDownloadResponseCode(uint statusCode)
        {
            return EnsureSuccessDownloadResponseCode((HttpStatusCode)statusCode);
        }

        /// <summary>
        /// Unlike the status-code overloads, this one has no list of exempt codes. The library
        /// exception is rethrown through HttpAccessException.Introduce, as in the other helpers.
        /// </summary>
        public static void WrapEnsureSuccessStatusCode(HttpResponseMessage response)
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
        /// The exclusion list is checked first, so a listed code is never retried, even if it
        /// appears in the switch. With no exclusions, 500, 502, 503, 504 and 509 are retried and
        /// every other code, including all 4xx, is not.
        /// </summary>
        public static bool ShoulRetryStatusCode(uint statusCode, params uint[] excludeCodes)
        {
            if (excludeCodes.Contains(statusCode))
            {
                return false;
            }

            switch (statusCode)
            {
                case 500: // Internal Server Error
                case 502: // Bad Gateway
                case 503: // Service Unavailable
                case 504: // Gateway Timeout
                case 509:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Casts to uint and delegates, so both overloads share one list.
        /// </summary>
        public static bool ShoulRetryStatusCode(HttpStatusCode statusCode, params uint[] excludeCodes)
        {
            return ShoulRetryStatusCode((uint)statusCode, excludeCodes);
        }

        /// <summary>
        /// Works like ShoulRetryStatusCode, but for exception HRESULTs. Excluded values return
        /// false first; after that, only the listed HResults constants return true.
        /// </summary>
        public static bool ShouldRetryHResult(int hr, params int[] excludeHr)
        {
            if (excludeHr.Contains(hr))
            {
                return false;
            }

            return hr == HResults.HTTP_E_STATUS_SERVER_ERROR
                || hr == HResults.HTTP_E_STATUS_BAD_GATEWAY
                || hr == HResults.HTTP_E_STATUS_SERVICE_UNAVAIL
                || hr == HResults.HTTP_E_STATUS_GATEWAY_TIMEOUT
                || hr == HResults.WININET_E_CANNOT_CONNECT
                || hr == HResults.WININET_E_CONNECTION_ABORTED
                || hr == HResults.WININET_E_CONNECTION_RESET
                || hr == HResults.E_NOT_ENOUGH_MEMORY;
        }

        /// <summary>
        /// retries is the zero-based count of attempts already made. maxRetries 3 therefore allows
        /// retries at counts 0, 1 and 2, and a maxRetries of 0 or less allows none.
        /// </summary>
        public static bool CanRetry(int retries, int maxRetries)
        {
            return retries < maxRetries;
        }

        /// <summary>
        /// Looks up the raw header by the key "Content-Disposition"; whether the match ignores case
        /// depends on the dictionary's comparer. Returns false with a null extension when the
        /// header is absent.
        /// </summary>
        public static bool TryGetExtensionFromContentDisposition(IReadOnlyDictionary<string, string> responseHeaders, out string extension)
        {
            string contentDispositionString;
            if (!responseHeaders.TryGetValue("Content-Disposition", out contentDispositionString))
            {
                extension = null;
                return false;
            }
            return TryGetExtensionFromContentDispositionValue(contentDispositionString, out extension);
        }

        /// <summary>
        /// FileNameStar is preferred over FileName. The result is whatever Path.GetExtension gives,
        /// for example ".pdf" for report.pdf. A name with no dot gives an empty string, and the
        /// method still returns true in that case.
        /// </summary>
        public static bool TryGetExtensionFromContentDispositionValue(string contentDispositionString, out string extension)
        {
            HttpContentDispositionHeaderValue contentDisposition;
            if (!HttpContentDispositionHeaderValue.TryParse(contentDispositionString, out contentDisposition))
            {
                // Reached when the header value does not parse as a content disposition.
                Log.Warn("Content-Disposition missing.");
                extension = null;
                return false;
            }
            if (!string.IsNullOrEmpty(contentDisposition.FileNameStar))
            {
                extension = Path.GetExtension(contentDisposition.FileNameStar);
                return true;
            }
            if (!string.IsNullOrEmpty(contentDisposition.FileName))
            {
                extension = Path.GetExtension(contentDisposition.FileName);
                return true;
            }
            Log.Warn("FileName and FileNameStar is empty.");
            extension = null;
            return false;
        }

        private static string MaskUriParameter(string uriString, string parameterName, string mask)
        {
            // parameterName is inserted unescaped, so it is read as regex syntax. The first group
            // keeps the separator and the name with its equals sign, the value runs up to the next
            // # or &, and the second group keeps that delimiter if present; {{0,1}} becomes {0,1}
            // after formatting. Example: /p?a=1&auth_token=abc&b=2 becomes
            // /p?a=1&auth_token=*&b=2. An empty value is left unchanged, because the value pattern
            // needs at least one character.
            var pattern = string.Format(@"([?&]+{0}=)[^\#&]+([\#&]{{0,1}})", parameterName);
            // $1 and $2 put the captured separator, name and delimiter back around the mask.
            var replacement = string.Format("$1{0}$2", mask);
            return Regex.Replace(uriString, pattern, replacement);
        }

        private static string MaskAuthToken(Uri uri)
        {
            // Regex.Replace replaces every match, so each auth_token preceded by ? or & in the
            // full URI string is masked.
            return MaskUriParameter(uri.ToString(), "auth_token", "*");
        }

        /// <summary>
        /// Logs only non-success responses: the HTTP method, the masked URI and the status as both
        /// name and number, attributed to the caller location passed in.
        /// </summary>
        public static void DumpResponseError(HttpResponseMessage response,
            string file, int line, string member)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            // Any exception while reading the request details or writing the entry is logged as a
            // warning instead of reaching the caller.
            try
            {
                var maskedUriString = MaskAuthToken(response.RequestMessage.RequestUri);
                Log.ErrorFormat(Log.Current(file, line, member), "Method={0}, Uri={1}, HttpStatusCode={2}({3})",
                    response.RequestMessage.Method, maskedUriString, response.StatusCode, (int)response.StatusCode);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        /// <summary>
        /// Records a failed send. WebError.GetStatus turns the exception's HRESULT into a
        /// WebErrorStatus, which is logged by name and number next to the HRESULT as eight hex
        /// digits and the exception message.
        /// </summary>
        private static void DumpRequestError(HttpMethod method, Uri uri, Exception error,
            string file, int line, string member)
        {
            try
            {
                var maskedUriString = MaskAuthToken(uri);
                var status = WebError.GetStatus(error.HResult);
                Log.ErrorFormat(Log.Current(file, line, member), "Method={0}, Uri={1}, WebErrorStatus={2}({3}), HRESULT=0x{4,0:X8}, Details={5}",
                    method, maskedUriString, status, (int)status, error.HResult, error.Message);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        /// <summary>
        /// Sends a prepared request and completes once the headers arrive (ResponseHeadersRead),
        /// leaving the body for the caller to read. Cancellation passes through unchanged. Any
        /// other failure is logged with the caller's file, line and member, filled in by the Caller
        /// attributes, and rethrown through HttpAccessException.Introduce.
        /// </summary>
        public static async Task<HttpResponseMessage> HookSendAsync(this HttpClient clinet, HttpRequestMessage request,
            CancellationToken cancellationToken, [CallerFilePath] string file="", [CallerLineNumber] int line=0, [CallerMemberName] string member = "")
        {
            try
            {
                var response = await clinet.SendRequestAsync(request, HttpCompletionOption.ResponseHeadersRead).AsTask(cancellationToken);
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(request.Method, request.RequestUri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Reads up to the buffer's capacity with InputStreamOptions.Partial, so a read completes
        /// as soon as some data is available, and an empty result marks the end of the stream.
        /// TimeoutException and cancellation escape unwrapped, so the download loop can tell a
        /// stalled read from other failures, which are wrapped.
        /// </summary>
        private static async Task<IBuffer> ReadResponseAsync(IInputStream inputStream, IBuffer buffer, CancellationToken cancellationToken, 
            ITimeoutContext timeoutContext)
        {
            try
            {
                var response = await inputStream.ReadAsync(buffer, buffer.Capacity, InputStreamOptions.Partial)
                    .SetTimeout(timeoutContext)
                    .AsTask(cancellationToken);
                return response;
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Streams a GET body into storageFile and returns the response once the body is written
        /// and flushed. A 202 or non-success response returns without touching the file. If a read
        /// times out while canPartialDownload is still true, the request is sent again with a Range
        /// header that starts at the bytes already written. Progress for all attempts is reported
        /// under one requestId.
        /// </summary>
        public static async Task<HttpResponseMessage> HookClientDownloadAsync(this HttpClient clinet, Uri apiUri, IStorageFile storageFile,
            bool canPartialDownload, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress,
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            var requestId = Guid.NewGuid();
            progress.Report(AmountOfDataTransferred.Start(requestId));
            // progressed counts bytes written across all attempts and drives both the Range offset
            // and the progress reports. contentLength stays 0 unless a 200 response gives a
            // length.
            ulong progressed = 0;
            ulong contentLength = 0;
            // The file stream is opened once, outside the retry loop, so a resumed attempt writes
            // on from the current position instead of starting again at offset 0.
            using (var stream = await storageFile.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
            {
                // One 64 KiB buffer is reused for every read.
                IBuffer readBuffer = new Windows.Storage.Streams.Buffer(64 * 1024);

                // There is no delay between download retries, unlike in RunWithAutoRetryAsync.
                for (int retries = 0; ; retries++)
                {
                    try
                    {
                        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, apiUri);
                        // Example: a timeout after 200000 bytes makes the next attempt send
                        // "Range: bytes=200000-"; the first attempt sends no Range header.
                        if (progressed > 0)
                        {
                            request.Headers.Append("Range", string.Format(System.Globalization.CultureInfo.InvariantCulture, "bytes={0}-", progressed));
                        }
                        using (var response = Detachable.Attach(await HookSendAsync(clinet, request, cancellationToken, file, line, member)))
                        {
                            try
                            {
                                switch (response.Ref.StatusCode)
                                {
                                    case HttpStatusCode.Ok:
                                        // A full 200 body on a resumed attempt would repeat bytes
                                        // already in the file, so it is rejected.
                                        if (progressed > 0)
                                        {
                                            throw new HttpAccessException("Failed to get partial content.");
                                        }
                                        if (response.Ref.Content.Headers.ContentLength.HasValue)
                                        {
                                            contentLength = response.Ref.Content.Headers.ContentLength.Value;
                                            // Without a positive length, canPartialDownload is
                                            // turned off. A later timeout is then rethrown rather
                                            // than resumed, and the read loop ends only at the end
                                            // of the stream.
                                            if (contentLength > 0)
                                            {
                                                Log.DebugFormat(Log.Current(), "Content-Length : {0}", contentLength);
                                            }
                                            else
                                            {
                                                canPartialDownload = false;
                                                Log.WarnFormat(Log.Current(), "Content-Length : {0}", contentLength);
                                            }
                                        }
                                        else
                                        {
                                            canPartialDownload = false;
                                            Log.Debug("Not contains Content-Length");
                                        }
                                        break;
                                    // A 206 is accepted on any attempt. Its Content-Range is only
                                    // logged, not checked against progressed.
                                    case HttpStatusCode.PartialContent:
                                        if (response.Ref.Content.Headers.ContentRange != null)
                                        {
                                            Log.DebugFormat(Log.Current(), "Content-Range: {0} {1}-{2}/{3}", 
                                                response.Ref.Content.Headers.ContentRange.Unit,
                                                response.Ref.Content.Headers.ContentRange.FirstBytePosition,
                                                response.Ref.Content.Headers.ContentRange.LastBytePosition,
                                                response.Ref.Content.Headers.ContentRange.Length);
                                        }
                                        break;
                                    case HttpStatusCode.Accepted:
                                        // A 202 returns before any body is read, leaving the file
                                        // unchanged.
                                        return response.Detach();
                                    default:
                                        // Any other 2xx status, such as 204, is unsupported and
                                        // throws. Error statuses are returned for the caller to
                                        // inspect.
                                        if (response.Ref.IsSuccessStatusCode)
                                        {
                                            throw new NotSupportedException();
                                        }
                                        return response.Detach();
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exceptions thrown in this switch are HttpAccessException or
                                // NotSupportedException, so after being logged here they pass
                                // through the TimeoutException handler below without a retry.
                                DumpRequestError(request.Method, request.RequestUri, ex, file, line, member);
                                throw;
                            }

                            try
                            {
                                // One TimeoutContext is created per response and handed to every
                                // read of that response.
                                using (var inputStream = await response.Ref.Content.ReadAsInputStreamAsync().AsTask(cancellationToken))
                                using(var timeoutContext = new TimeoutContext(30 * 1000)) // 30secs
                                {
                                    // If cancellation is requested, the loop exits and the check
                                    // after it throws, so a cancelled download throws instead of
                                    // returning.
                                    while (!cancellationToken.IsCancellationRequested)
                                    {
                                        var readResult = await ReadResponseAsync(inputStream, readBuffer, cancellationToken, timeoutContext);

                                        if (readResult.Length == 0) break;

                                        // Each chunk received resets the counter. The retry limit
                                        // therefore counts consecutive timeouts without progress,
                                        // not timeouts over the whole download.
                                        retries = 0;
                                        progressed += readResult.Length;
                                        // contentLength keeps the value from the first 200
                                        // response across resumed attempts. It is 0 when no
                                        // positive length was given.
                                        progress.Report(new AmountOfDataTransferred(requestId, contentLength, progressed));

                                        // Checked before writing, so a chunk read just as
                                        // cancellation arrives is not written.
                                        cancellationToken.ThrowIfCancellationRequested();
                                        await stream.WriteAsync(readResult).AsTask(cancellationToken);

                                        // progressed includes bytes from earlier attempts, so with
                                        // a known length this stops at the full size instead of
                                        // waiting for one more read.
                                        if (contentLength > 0 && progressed == contentLength) break;
                                    }

                                    cancellationToken.ThrowIfCancellationRequested();
                                    // Flushes the written data to the file before the response is
                                    // returned.
                                    await ((IOutputStream)stream).FlushAsync().AsTask(cancellationToken);

                                    // The body of the returned response has already been consumed.
                                    return response.Detach();
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // Read and write errors, including a TimeoutException from
                                // ReadResponseAsync, are logged here and rethrown. Only a timeout
                                // is handled by the retry catch below.
                                DumpRequestError(request.Method, request.RequestUri, ex, file, line, member);
                                throw;
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                        // A timeout is rethrown if resuming is disabled or retries has passed 2.
                        // After a stall, timeouts at counts 0, 1 and 2 log Retry 1 to 3, and a
                        // fourth consecutive timeout throws.
                        if (!canPartialDownload || retries > 2) throw;
                    }
                    Log.InfoFormat(Log.Current(), "Retry {0}", retries + 1);
                }
            }
        }

        /// <summary>
        /// Handles errors like HookSendAsync: cancellation passes through, and any other failure is
        /// logged against DELETE and the URI, then rethrown through HttpAccessException.Introduce.
        /// </summary>
        public static async Task<HttpResponseMessage> HookDeleteAsync(this HttpClient clinet, Uri uri,
            CancellationToken cancellationToken, [CallerFilePath] string file="", [CallerLineNumber] int line=0, [CallerMemberName] string member = "")
        {
            try
            {
                var response = await clinet.DeleteAsync(uri).AsTask(cancellationToken);
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(HttpMethod.Delete, uri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Uses GetAsync's default completion option rather than ResponseHeadersRead, which
        /// HookSendAsync passes.
        /// </summary>
        public static async Task<HttpResponseMessage> HookGetAsync(this HttpClient clinet, Uri uri,
            CancellationToken cancellationToken, [CallerFilePath] string file="", [CallerLineNumber] int line=0, [CallerMemberName] string member = "")
        {
            try
            {
                var response = await clinet.GetAsync(uri).AsTask(cancellationToken);
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(HttpMethod.Get, uri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Reports bytes received so far against TotalBytesToReceive, with 0 standing for an
        /// unknown total. Each call gets its own requestId for its reports.
        /// </summary>
        public static async Task<HttpResponseMessage> HookGetAsync(this HttpClient clinet, Uri uri,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            try
            {
                var requestId = Guid.NewGuid();
                var response = await clinet.GetAsync(uri)
                    .AsTask(cancellationToken,
                        new Progress<HttpProgress>(httpProgress => {
                                var total = (ulong?)httpProgress.TotalBytesToReceive ?? 0;
                                var now= httpProgress.BytesReceived;
                                progress.Report(new AmountOfDataTransferred(requestId, total, now));
                        }));
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(HttpMethod.Get, uri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Same error handling as HookGetAsync, with the failure logged against POST.
        /// </summary>
        public static async Task<HttpResponseMessage> HookPostAsync(this HttpClient clinet, Uri uri, IHttpContent content,
            CancellationToken cancellationToken, [CallerFilePath] string file="", [CallerLineNumber] int line=0, [CallerMemberName] string member = "")
        {
            try
            {
                var response = await clinet.PostAsync(uri, content).AsTask(cancellationToken);
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(HttpMethod.Post, uri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Reports upload progress from BytesSent against TotalBytesToSend, with 0 when the total
        /// is unknown.
        /// </summary>
        public static async Task<HttpResponseMessage> HookPostAsync(this HttpClient clinet, Uri uri, IHttpContent content,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            try
            {
                var requestId = Guid.NewGuid();
                var response = await clinet.PostAsync(uri, content)
                    .AsTask(cancellationToken,
                        new Progress<HttpProgress>(httpProgress => {
                                var total = (ulong?)httpProgress.TotalBytesToSend ?? 0;
                                var now= httpProgress.BytesSent;
                                progress.Report(new AmountOfDataTransferred(requestId, total, now));
                        }));
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(HttpMethod.Post, uri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// The request is built before the try, so its method and URI are available to the error
        /// log. Like HookSendAsync, it completes once the headers arrive.
        /// </summary>
        public static async Task<HttpResponseMessage> HookHeadAsync(this HttpClient clinet, Uri uri,
            CancellationToken cancellationToken, [CallerFilePath] string file="", [CallerLineNumber] int line=0, [CallerMemberName] string member = "")
        {
            var request = new HttpRequestMessage(HttpMethod.Head, uri);
            try
            {
                var response = await clinet.SendRequestAsync(request, HttpCompletionOption.ResponseHeadersRead).AsTask(cancellationToken);
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(request.Method, request.RequestUri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }

        /// <summary>
        /// Builds the PATCH request directly and sends it without passing ResponseHeadersRead,
        /// unlike HookHeadAsync.
        /// </summary>
        public static async Task<HttpResponseMessage> HookPatchAsync(this HttpClient clinet, Uri uri, IHttpContent content,
            CancellationToken cancellationToken, [CallerFilePath] string file="", [CallerLineNumber] int line=0, [CallerMemberName] string member = "")
        {
            var request = new HttpRequestMessage(HttpMethod.Patch, uri);
            request.Content = content;
            try
            {
                var response = await clinet.SendRequestAsync(request).AsTask(cancellationToken);
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(request.Method, request.RequestUri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }
        /// <summary>
        /// Same as the plain PATCH overload, plus upload progress from BytesSent against
        /// TotalBytesToSend, with 0 when the total is unknown.
        /// </summary>
        public static async Task<HttpResponseMessage> HookPatchAsync(this HttpClient clinet, Uri uri, IHttpContent content,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            var request = new HttpRequestMessage(HttpMethod.Patch, uri);
            request.Content = content;
            try
            {
                var requestId = Guid.NewGuid();
                var response = await clinet.SendRequestAsync(request)
                    .AsTask(cancellationToken,
                        new Progress<HttpProgress>(httpProgress =>
                        {
                            var total = (ulong?)httpProgress.TotalBytesToSend ?? 0;
                            var now = httpProgress.BytesSent;
                            progress.Report(new AmountOfDataTransferred(requestId, total, now));
                        }));
                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                DumpRequestError(request.Method, request.RequestUri, ex, file, line, member);
                throw HttpAccessException.Introduce(ex);
            }
        }
    }
}
